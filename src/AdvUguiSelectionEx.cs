/*
 * Standard selection item that shows its text, disables its button when a lucky selection's
 * expression is false, and recolours its text when it is marked as already selected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Utage;

[AddComponentMenu("Utage/ADV/UiSelectionEx")]
public class AdvUguiSelectionEx : AdvUguiSelection
{
    public void Init(AdvEngine engine, AdvSelection data, Action<AdvUguiSelection> ButtonClickedEvent)
    {
        this.data = data;
        text.text = data.Text;

        Button button = GetComponent<Button>();
        AdvLuckySelection luckySelection = data as AdvLuckySelection;
        if (luckySelection != null)
        {
            // A lucky selection with no expression stays clickable.
            button.interactable = luckySelection.LuckyExp == null || engine.Param.CalcExpressionBoolean(luckySelection.LuckyExp);
        }
        button.onClick.AddListener(() => ButtonClickedEvent(this));
    }

    public override void OnInitSelected(Color color)
    {
        text.color = color;
    }
}
