/*
 * Chat-style message window for the Utage engine that lists the engine's ChatDataManager.ChatList
 * in a MultipleScroll and slides a selection panel in and out. The list is rebuilt from the whole
 * chat list when the window becomes current or active, or later through a Refresh coroutine run on
 * the engine. Each frame LateUpdate polls the stored selection manager to open or close the panel.
 * It also reveals the last scroll cell once the page text is fully shown, and enables the send
 * button only while the input text is non-empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Utage;
using DG.Tweening;
public class AdvChatMessageWindow : MonoBehaviour, IAdvMessageWindow
{
    [SerializeField]
    protected AdvEngine engine;
    public AdvEngine Engine
    {
        get { return engine ?? (engine = GameObject.FindWithTag("UtageEngine").GetComponent<AdvEngine>()); }
    }

    GameObject IAdvMessageWindow.gameObject
    {
        get { return base.gameObject; }
    }
    public bool IsCurrent { get; protected set; }

    public GameObject rootChildren;

    public MultipleScroll multipleScroll;

    public bool isSubtract = false;

    public UnityEvent onTextChanged;

    public GameObject input;

    public Button inputButton;

    public Text inputText;

    public GameObject send;

    public Button sendButton;

    public RectTransform window;
    
    public RectTransform selection;

    public bool isFirst = false;

    /// <summary>
    /// True while the selection panel is slid open; LateUpdate uses it to choose which of the two
    /// input-button checks to run.
    /// </summary>
    private bool isShowSelection = false;
    /// <summary>
    /// Number of characters shown so far on the current page, set from text-change events and,
    /// while the window is visible, from the page.
    /// </summary>
    private int lengthOfView;
    private AdvSelectionManager selectionManager;

    Coroutine coroutine;

    // 选项激活
    public void ActiveInputButton(AdvSelectionManager selectionManager)
    {
        // Only the first manager passed in is stored; after that, LateUpdate repeats this check
        // every frame.
        if (this.selectionManager == null)
        {
            this.selectionManager = selectionManager;
        }

        // Opens only when the chat window is current and the selections are text only; any sprite
        // selection keeps the panel closed.
        if (Engine.MessageWindowManager.CurrentWindow.Name.Equals("ChatMessageWindow") && selectionManager.Selections.Count > 0 && selectionManager.SpriteSelections.Count <= 0)
        {
            inputButton.interactable = true;
            isShowSelection = true;
            Open();
        }
    }

    // 选项失活
    public void InactiveInputButton(AdvSelectionManager selectionManager)
    {
        if (this.selectionManager == null)
        {
            this.selectionManager = selectionManager;
        }

        // Closes once the manager has no selections left.
        if (Engine.MessageWindowManager.CurrentWindow.Name.Equals("ChatMessageWindow") && selectionManager.Selections.Count <= 0)
        {
            inputButton.interactable = false;
            isShowSelection = false;
            Close();
        }
    }

    // 打开
    public void Open()
    {
        float height;
        height = selection.rect.height;

        // With isSubtract, the slide distance is the panel height minus the input bar height; for
        // example a 300 panel and an 80 bar give 220.
        if (isSubtract)
        {
            height -= ((RectTransform)input.transform).rect.height;
        }

        // Killing running tweens first stops an unfinished Close from moving the window against
        // this Open.
        window.DOKill();
        // The input bar hides and the send bar shows as the slide starts, and the scroll jumps to
        // its last row.
        window.DOAnchorPos(new Vector2(0, height), 0.5f).OnStart(() =>
        {
            if (input != null)
            {
                input.SetActive(false);
            }

            if (send != null)
            {
                send.SetActive(true);
            }

            multipleScroll.JumpToBottom();
        });
    }

    // 关闭
    public void Close()
    {
        window.DOKill();
        // Unlike Open, the input and send bars swap back only when the slide down has finished.
        window.DOAnchorPos(Vector2.zero, 0.5f).OnComplete(() =>
        {
            if (input != null)
            {
                input.SetActive(true);
            }

            if (send != null)
            {
                send.SetActive(false);
            }
        });
    }

    public void OnInit(AdvMessageWindowManager windowManager)
    {
        multipleScroll.Clear();
        if (input != null)
        {
            if (inputButton != null)
            {
                // The input button starts disabled and opens the panel only after
                // ActiveInputButton has enabled it.
                inputButton.onClick.AddListener(Open);
                inputButton.interactable = false;
            }

            input.SetActive(true);
        }
        if (send != null)
        {
            send.SetActive(false);
        }
    }

    public void OnReset()
    {
        multipleScroll.Clear();
    }

    protected virtual void LateUpdate()
    {
        if (selectionManager != null)
        {
            if (isShowSelection)
            {
                InactiveInputButton(selectionManager);
            }
            else
            {
                ActiveInputButton(selectionManager);
            }
        }
        if (Engine != null && Engine.UiManager.Status == AdvUiManager.StatusType.Show)
        {
            // The root stays visible while a selection is showing, even when the engine hides the
            // message window.
            bool isActive = Engine.UiManager.IsShowingMessageWindow || isShowSelection;
            if (isActive)
            {
                // The shown length follows the page only while visible, and keeps its last value
                // while hidden.
                lengthOfView = engine.Page.CurrentTextLength;
            }

            // When the shown length reaches the page maximum, the last scroll cell, if still
            // hidden, is marked shown and the visible cells are redrawn once.
            if (lengthOfView >= engine.Page.CurrentTextLengthMax)
            {
                if (multipleScroll.Data != null)
                {
                    if (multipleScroll.Data.Count > 0)
                    {
                        if (multipleScroll.Data[multipleScroll.Data.Count - 1].isShow == false)
                        {
                            multipleScroll.Data[multipleScroll.Data.Count - 1].isShow = true;
                            multipleScroll.RefreshActiveCellViews();
                        }
                    }
                }
            }

            rootChildren.SetActive(isActive);
        }

        // The send button is enabled only while the input text has content, and its flag is
        // written only when it has to change.
        if (inputText != null && string.IsNullOrEmpty(inputText.text))
        {
            if (sendButton != null && sendButton.interactable)
            {
                sendButton.interactable = false;
            }
        }else if (sendButton != null && !sendButton.interactable)
        {
            sendButton.interactable = true;
        }
    }

    public void OnChangeCurrent(bool isCurrent)
    {
        IsCurrent = isCurrent;
        if (IsCurrent)
        {
            rootChildren.SetActive(true);
            multipleScroll.Clear();
            foreach (ChatData data in Engine.ChatDataManager.ChatList)
			{
				AddRow(data);
			}
        }
    }

    public void OnChangeActive(bool isActive)
    {
        gameObject.SetActive(isActive);
        if (isActive)
        {
            rootChildren.SetActive(true);
            multipleScroll.Clear();
			foreach (ChatData data in Engine.ChatDataManager.ChatList)
			{
				AddRow(data);
			}
        }
    }

    public void Refresh()
    {
        if (IsCurrent && rootChildren.activeSelf && Engine.MessageWindowManager.CurrentWindow.Name.Equals("ChatMessageWindow"))
        {
            if (coroutine != null)
            {
                engine.StopCoroutine(coroutine);
            }
            coroutine = engine.StartCoroutine(DoRefresh());
        }
    }

    private IEnumerator DoRefresh()
    {
        yield return null;
        while (!gameObject.activeSelf || !rootChildren.activeSelf)
        {
            yield return null;
        }

        multipleScroll.Clear();
        foreach (ChatData chatData in engine.ChatDataManager.ChatList)
        {
            AddRow(chatData);
        }
    }

    public void OnTextChanged(AdvMessageWindow window)
    {
        if (IsCurrent)
        {
            // Takes the length reported by the message window, which LateUpdate compares with the
            // page maximum.
            lengthOfView = window.TextLength;
            if (onTextChanged != null)
            {
                onTextChanged.Invoke();
            }
        }
    }

	public void AddRow(ChatData chatData, bool isShow = true)
    {
        if (!rootChildren.activeSelf)
        {
            rootChildren.SetActive(true);
        }

        string[] strInfoList = chatData.Text.Split(new char[] {':'});
        CellData cellData;
        switch(strInfoList[0].ToLower())
        {
            case "theirs" :
            cellData = new TheirsChatMessageData();
            break;

            case "mine" :
            cellData = new MineChatMessageData();
            break;

            case "time" :
            cellData = new ChatTimeData();
            break;

            // Unlike the call window, this window maps the "end" kind, to an EndData cell built
            // with the engine.
            case "end" :
            cellData = new EndData(engine);
            break;

            default :
            cellData = new ContentData();
            break;
        }

        cellData.chatData = chatData;

        // A row added with isShow false stays hidden until LateUpdate reveals it as the last cell.
        cellData.isShow = isShow;

        if (multipleScroll.GetNumberOfCells() <= 0 && isFirst)
        {
            multipleScroll.AddRow(new FirstData());
        }

		multipleScroll.AddRow(cellData);
	}
}
