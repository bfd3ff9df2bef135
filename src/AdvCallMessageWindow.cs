/*
 * Call-style message window for the Utage engine that rebuilds a MultipleScroll list from the
 * engine's CallDataManager.CallList. Becoming current or active clears the scroll and re-adds
 * every call entry through AddRow. Refresh runs the same rebuild later, in a coroutine on the
 * engine. LateUpdate shows or hides the root with the engine's message-window visibility while the
 * UI is in Show status.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Utage;
using DG.Tweening;
public class AdvCallMessageWindow : MonoBehaviour, IAdvMessageWindow
{
    [SerializeField]
    protected AdvEngine engine;
    public AdvEngine Engine
    {
        // Finds the engine by the "UtageEngine" tag on first access and caches it in the
        // serialized field.
        get { return engine ?? (engine = GameObject.FindWithTag("UtageEngine").GetComponent<AdvEngine>()); }
    }

    GameObject IAdvMessageWindow.gameObject
    {
        get { return base.gameObject; }
    }
    public bool IsCurrent { get; protected set; }

    public GameObject rootChildren;

    public MultipleScroll multipleScroll;

    public UnityEvent onTextChanged;

    public Text caller;

    public Text calling;

    public bool isFirst = false;

    Coroutine coroutine;

    public void OnInit(AdvMessageWindowManager windowManager)
    {
        // Init and reset both empty the caller name and the scroll and hide the calling label, so
        // the next AddRow sets the caller again.
        caller.text = string.Empty;
        multipleScroll.Clear();
        calling.gameObject.SetActive(false);
    }

    public void OnReset()
    {
        caller.text = string.Empty;
        multipleScroll.Clear();
        calling.gameObject.SetActive(false);
    }

    protected virtual void LateUpdate()
    {
        if (Engine != null && Engine.UiManager.Status == AdvUiManager.StatusType.Show)
        {
            rootChildren.SetActive(Engine.UiManager.IsShowingMessageWindow);
        }
    }

    public void OnChangeCurrent(bool isCurrent)
    {
        IsCurrent = isCurrent;
        if (IsCurrent)
        {
            rootChildren.SetActive(true);
            multipleScroll.Clear();
            foreach (ChatData data in Engine.CallDataManager.CallList)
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
			foreach (ChatData data in Engine.CallDataManager.CallList)
			{
				AddRow(data);
			}
        }
    }

    public void Refresh()
    {
        if (IsCurrent && rootChildren.activeSelf && Engine.MessageWindowManager.CurrentWindow.Name.Equals("CallMessageWindow"))
        {
            // Only one pending rebuild is kept, because a newer Refresh stops the earlier
            // coroutine, so several quick calls end in a single rebuild.
            if (coroutine != null)
            {
                engine.StopCoroutine(coroutine);
            }
            coroutine = engine.StartCoroutine(DoRefresh());
        }
    }

    private IEnumerator DoRefresh()
    {
        // Skips at least one frame, then keeps waiting while either the root or this object is
        // inactive.
        yield return null;
        while (!rootChildren.activeSelf || !gameObject.activeSelf)
        {
            yield return null;
        }

        multipleScroll.Clear();
        foreach (ChatData chatData in engine.CallDataManager.CallList)
        {
            AddRow(chatData);
        }
    }

    public void OnTextChanged(AdvMessageWindow window)
    {
        if (IsCurrent && onTextChanged != null)
        {
            onTextChanged.Invoke();
        }
    }

	public void AddRow(ChatData chatData, bool isShow = true)
    {
        if (!calling.gameObject.activeSelf)
        {
            calling.gameObject.SetActive(true);
        }

        // The caller name is taken only while it is empty, so it comes from the first row added
        // after a clear or reset.
        if (string.IsNullOrEmpty(caller.text))
        {
            caller.text = chatData.MainCharacterNameText;
        }

        // The kind is the text before the first ':', compared in lower case. For example
        // "Mine:hello" gives MineChatMessageData, and a text with no ':' is matched as a whole and
        // usually falls to ContentData.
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

            default :
            cellData = new ContentData();
            break;
        }

        cellData.chatData = chatData;

        // When isFirst is set, a FirstData cell is added ahead of the first row of an empty
        // scroll.
        if (multipleScroll.GetNumberOfCells() <= 0 && isFirst)
        {
            multipleScroll.AddRow(new FirstData());
        }

		multipleScroll.AddRow(cellData);
	}
}
