/*
 * Defines a selection choice that carries a second ExpressionParser, luckyExp, next to the usual
 * condition exp, and a manager that adds such choices to the inherited Selections list. Both
 * constructors pass everything except luckyExp to the matching AdvSelection base constructor.
 */
using Utage;

public class AdvLuckySelection : AdvSelection
{
	private ExpressionParser luckyExp;

	public AdvLuckySelection(string jumpLabel, string text, ExpressionParser luckyExp, ExpressionParser exp, string prefabName, float? x, float? y, StringGridRow row)
		: base(jumpLabel, text, exp, prefabName, x, y, row)
	{
		this.luckyExp = luckyExp;
	}

	public AdvLuckySelection(string jumpLabel, string spriteName, bool isPolygon, ExpressionParser luckyExp, ExpressionParser exp, StringGridRow row)
		: base(jumpLabel, spriteName, isPolygon, exp, row)
	{
		this.luckyExp = luckyExp;
	}

	public ExpressionParser LuckyExp
	{
		get
		{
			return luckyExp;
		}
	}

}

public class AdvSelectionManagerEx : AdvSelectionManager
{
	public AdvSelectionManagerEx() : base() { }

	public void AddLuckySelection(string label, string text, ExpressionParser luckyExp,ExpressionParser exp, string prefabName, float? x, float? y, StringGridRow row)
	{
		// The entry is stored as an AdvLuckySelection, so code reading Selections can type-check
		// an entry to reach LuckyExp.
		Selections.Add(new AdvLuckySelection(label, text, luckyExp, exp, prefabName, x, y, row));
	}
}
