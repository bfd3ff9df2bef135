/*
 * Selection item for the chat window. Tapping it copies its text into the window's input field and
 * reports it as the pending choice. The window's shared send button then confirms the choice
 * through the send callback and clears the input.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Utage;

public class AdvUguiSelectionChat : AdvUguiSelection
{
    public Button selectionButton;

    public Text inputText;
    
    public void Init(AdvEngine engine, AdvSelection data, Action<AdvUguiSelectionChat> buttonClickedEvent, Action sendButtonClickedEvent)
    {
        this.data = data;
        text.text = data.Text;

        IAdvMessageWindow chatMessageWindow = null;
        IAdvMessageWindow[] messageWindows = engine.MessageWindowManager.GetComponentsInChildren<IAdvMessageWindow>(true);
        foreach (var messageWindow in messageWindows)
        {
            if (messageWindow.gameObject.name.Equals("ChatMessageWindow"))
            {
                chatMessageWindow = messageWindow;
            }
        }
        if (chatMessageWindow != null)
        {
            if (chatMessageWindow is AdvChatMessageWindow)
            {
                var window = chatMessageWindow as AdvChatMessageWindow;
                selectionButton = window.sendButton;
                // The send button is shared by all chat items, so each Init removes earlier
                // listeners and the last item initialised owns the button.
                selectionButton.onClick.RemoveAllListeners();
                selectionButton.onClick.AddListener(() => { sendButtonClickedEvent(); inputText.text = null;});

                inputText = window.inputText;
                Button button = GetComponent<Button>();
                button.onClick.AddListener(() => { inputText.text = text.text; buttonClickedEvent(this); });
            }
        }
    }
}
