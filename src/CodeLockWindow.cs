/*
 * Drives a six-digit keypad lock window. Digit buttons build a space-separated entry that is shown
 * with a trailing underscore cursor. The return button deletes the last digit, and confirm
 * compares the entry with the expected code. The window's parameter string is split on commas: its
 * first field names an engine parameter holding the remaining tries, and its second is the
 * expected code. Each wrong guess decrements that count and stores it back, and the window closes
 * on a correct code or once the tries run out.
 */
using UnityEngine;
using UnityEngine.UI;
using GarmeVio.Core;
using DG.Tweening;

public class CodeLockWindow : UIWindowBase
{
	private Text code;
	private Button btn0;
	private Button btn1;
	private Button btn2;
	private Button btn3;
	private Button btn4;
	private Button btn5;
	private Button btn6;
	private Button btn7;
	private Button btn8;
	private Button btn9;

	private Button returnBtn;
	private Button confirmBtn;

	private DOTweenAnimation tweenAnimation;

	/// <summary>
	/// Entered digits joined by single spaces, so six digits take exactly 11 characters, e.g. "1 2
	/// 3 4 5 6"; that length caps the input and is the condition for enabling confirm.
	/// </summary>
	private string numText;
	private long number = 0;
	private long rightNumber = 0;
	/// <summary>
	/// Remaining attempts, overwritten in OnEnable from the engine parameter named by the first
	/// comma-separated field of the parameter string.
	/// </summary>
	private int tryNum = 6;

	#region 生命周期函数

	void Awake ()
	{
		code = GetUIComponent<Text>("code");
		btn0 = GetUIComponent<Button>("0");
		btn1 = GetUIComponent<Button>("1");
		btn2 = GetUIComponent<Button>("2");
		btn3 = GetUIComponent<Button>("3");
		btn4 = GetUIComponent<Button>("4");
		btn5 = GetUIComponent<Button>("5");
		btn6 = GetUIComponent<Button>("6");
		btn7 = GetUIComponent<Button>("7");
		btn8 = GetUIComponent<Button>("8");
		btn9 = GetUIComponent<Button>("9");
		returnBtn = GetUIComponent<Button>("return");
		confirmBtn = GetUIComponent<Button>("confirm");
		tweenAnimation = GetUIComponent<DOTweenAnimation>("error");
	}

	void OnEnable ()
	{
		code.text = "_";
		numText = "";
		// The try count is reloaded each time the window opens, because wrong guesses write the
		// decremented value back to this same parameter.
		tryNum = ResourceModule.engine.Param.GetParameterInt (UIAsset.paramJson.Split(',')[0]);

		// Listeners are added on every enable and cleared in OnDisable, so reopening the window
		// does not stack duplicate handlers.
		btn0.onClick.AddListener(delegate { OnClickNumBtn(0); });
		btn1.onClick.AddListener(delegate { OnClickNumBtn(1); });
		btn2.onClick.AddListener(delegate { OnClickNumBtn(2); });
		btn3.onClick.AddListener(delegate { OnClickNumBtn(3); });
		btn4.onClick.AddListener(delegate { OnClickNumBtn(4); });
		btn5.onClick.AddListener(delegate { OnClickNumBtn(5); });
		btn6.onClick.AddListener(delegate { OnClickNumBtn(6); });
		btn7.onClick.AddListener(delegate { OnClickNumBtn(7); });
		btn8.onClick.AddListener(delegate { OnClickNumBtn(8); });
		btn9.onClick.AddListener(delegate { OnClickNumBtn(9); });
		returnBtn.onClick.AddListener(OnClickReturn);
		confirmBtn.onClick.AddListener(OnClickConfirm);

		// Confirm stays disabled until a full six-digit code has been entered.
		confirmBtn.interactable = false;
		tweenAnimation.gameObject.SetActive(false);
	}

	void Start ()
	{
		if (!string.IsNullOrEmpty (UIAsset.paramJson))
		{
			// The second field is the expected code; Start runs only once, so it is read on the
			// first enable only.
			rightNumber = int.Parse(UIAsset.paramJson.Split(',')[1]);
		}
	}

	void OnDisable ()
	{
		btn0.onClick.RemoveAllListeners();
		btn1.onClick.RemoveAllListeners();
		btn2.onClick.RemoveAllListeners();
		btn3.onClick.RemoveAllListeners();
		btn4.onClick.RemoveAllListeners();
		btn5.onClick.RemoveAllListeners();
		btn6.onClick.RemoveAllListeners();
		btn7.onClick.RemoveAllListeners();
		btn8.onClick.RemoveAllListeners();
		btn9.onClick.RemoveAllListeners();
		returnBtn.onClick.RemoveAllListeners();
		confirmBtn.onClick.RemoveAllListeners();
	}

	#endregion


	private void OnClickNumBtn(int num)
	{
		if (numText.Length >= 11)
		{
			return;
		}

		// The first digit is added bare and later ones with a leading space, e.g. "1" then "1 2"
		// then "1 2 3".
		numText += !string.IsNullOrEmpty(numText) ? " " + num : num.ToString();
		// A trailing cursor is shown while fewer than six digits have been entered.
		code.text = numText.Length < 11 ? numText + " _" : numText;

		if (numText.Length >= 11)
		{
			confirmBtn.interactable = true;
		}
	}

	private void OnClickConfirm()
	{
		// Removing the separators lets "1 2 3 4 5 6" parse as 123456.
		string newNum = numText.Replace(" ", "");

		if(long.TryParse(newNum, out number))
		{
			if(number == rightNumber)
			{
				ResourceModule.engine.UiManager.IsInputTrigCustom = true;
				Close();
			}
			else
			{
				// A failed try is counted, the entry is cleared, the error tweens play, and the
				// new count is saved so it persists across openings.
				tryNum--;
				numText = "";
				code.text = "_";
				tweenAnimation.gameObject.SetActive(true);
				tweenAnimation.DORestart(false);
				tweenAnimation.DOPlayById("return");
				tweenAnimation.DOPlayById("error");
				confirmBtn.interactable = false;
				ResourceModule.engine.Param.SetParameterInt (UIAsset.paramJson.Split(',')[0], tryNum);
			}

			// The window closes once the tries are used up.
			if (tryNum <= 0)
			{
				ResourceModule.engine.UiManager.IsInputTrigCustom = true;
				Close();
			}
		}
	}

	private void OnClickReturn()
	{
		if(numText.Length > 0)
		{
			// Removes the last digit and the space before it; a lone digit is removed by itself,
			// leaving an empty string.
			numText = numText.Substring(0, numText.Length <= 1 ? numText.Length - 1 : numText.Length - 2);
		}

		code.text = numText.Length == 0 ? "_" : numText + " _";
		// Any deletion leaves fewer than six digits, so confirm is disabled again.
		confirmBtn.interactable = false;
	}
}
