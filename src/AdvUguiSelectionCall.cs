/*
 * Selection item for the call window. On Init it writes its selection text into the call window's
 * caller label rather than its own text, and passes clicks on its button to the given callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Utage;

public class AdvUguiSelectionCall : AdvUguiSelection
{
    public void Init(AdvEngine engine, AdvSelection data, Action<AdvUguiSelection> ButtonClickedEvent)
    {
		this.data = data;

        IAdvMessageWindow callMessageWindow = null;
        // Inactive children are searched too; if several windows share the name, the last one
        // found is used.
        IAdvMessageWindow[] messageWindows = engine.MessageWindowManager.GetComponentsInChildren<IAdvMessageWindow>(true);
        foreach(var messageWindow in messageWindows)
        {
            if (messageWindow.gameObject.name.Equals("CallMessageWindow"))
            {
                callMessageWindow = messageWindow;
            }
        }
        if (callMessageWindow != null)
        {
            if (callMessageWindow is AdvCallMessageWindow)
            {
                var window = callMessageWindow as AdvCallMessageWindow;
                window.caller.text = data.Text;
            }
        }

        Button button = GetComponent<Button>();
        button.onClick.AddListener(() => ButtonClickedEvent(this));
    }
    public override void OnInitSelected(Color color)
    {
    }
}
