/*
 * Selection manager that builds choice items in one of three lists, chosen by the current message
 * window: the chat window, the call window, or a default list. Awake hooks the selection manager's
 * clear, show and wait-input events and empties every list. OnBeginShow then creates items and
 * shows them non-interactive, OnBeginWaitInput makes them interactive, and OnClear destroys them
 * and hides the panel with the canvas group alpha. Standard and call items select on tap, while
 * chat items select in two steps: OnInput remembers the tapped item and OnSend commits it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utage;
using UtageExtensions;

/// <summary>
/// スクリプトによる選択肢管理クラス
/// </summary>
[AddComponentMenu("Utage/ADV/UiSelectionManagerEx")]
public class AdvUguiSelectionManagerEx : AdvUguiSelectionManager
{
    //!< 選択肢の項目を保持する親
    public GameObject selectionObject;

    //!< 項目のリストビュー
    private UguiListView listViewEx;

    //!< 選択肢ロック管理用
    private CanvasGroup canvasGroupEx;

    /// <summary>
    /// Parent of the chat-window choice list; ChatListView looks up its UguiListView on first use.
    /// </summary>
    public GameObject chatSelectionObject;

    private UguiListView chatListView;

    /// <summary>
    /// Chat item last tapped and waiting for the send button; it is cleared once sent.
    /// </summary>
    private AdvUguiSelectionChat currentSelection;
    
    public GameObject callSelectionObject;

    private UguiListView callListView;
    
    public UguiListView ListViewEx
    {
        get { return listViewEx ?? (listViewEx = this.selectionObject.GetComponent<UguiListView>()); }
    }

    /// <summary>
    /// Objects created for the chat and call lists, kept so that ClearAll can destroy them.
    /// </summary>
    List<GameObject> chatItems = new List<GameObject>();

    List<GameObject> callItems = new List<GameObject>();

    //選択肢ロック管理用
    CanvasGroup CanvasGroupEx{ get { return this.gameObject.GetComponentCacheCreateIfMissing(ref canvasGroupEx);} }

    public UguiListView ChatListView
    {
        get { return chatListView ?? (chatListView = this.chatSelectionObject.GetComponent<UguiListView>()); }
    }
    public List<GameObject> ChatItems { get { return chatItems; } }
    public UguiListView CallListView
    {
        get { return callListView ?? (callListView = this.callSelectionObject.GetComponent<UguiListView>()); }
    }
    public List<GameObject> CallItems { get { return callItems; } }

    public override void Open()
    {
        if (Engine.MessageWindowManager.CurrentWindow != null && Engine.MessageWindowManager.CurrentWindow.Name.Equals("ChatMessageWindow"))
        {
        }
        gameObject.SetActive(true);
    }

    public override void Close()
    {
        if (Engine.MessageWindowManager.CurrentWindow != null && Engine.MessageWindowManager.CurrentWindow.Name.Equals("ChatMessageWindow"))
        {
        }
        gameObject.SetActive(false);
    }

    protected override void Awake()
    {
        // Subscribes to the selection manager so its clear, show and wait-input phases reach this
        // class; ClearAll then starts every list empty.
        SelectionManager.OnClear.AddListener(OnClear);
        SelectionManager.OnBeginShow.AddListener(OnBeginShow);
        SelectionManager.OnBeginWaitInput.AddListener(OnBeginWaitInput);
        ClearAll();
    }

    protected override void ClearAll()
    {
        // All three lists are emptied each time, whatever window is current, so no list keeps
        // items from an earlier window.
        ChatListView.ClearItems();
        foreach (var item in this.chatItems)
        {
            GameObject.Destroy(item);
        }
        ChatItems.Clear();

		CallListView.ClearItems();
        foreach (var it in this.callItems)
        {
            GameObject.Destroy(it);
        }
        CallItems.Clear();

        ListViewEx.ClearItems();
        foreach (var item in Items)
        {
            GameObject.Destroy(item);
        }
        Items.Clear();
    }

    protected override void CreateItems()
    {
        // Clears first so that repeated show events do not add a second set of items.
        ClearAll();
        List<GameObject> fixPosItems = new List<GameObject>();
        // The branch is chosen by the current window's name. Selections with both X and Y set go
        // directly under this object at that position; the rest go into the list view and are laid
        // out by Reposition.
        if (Engine.MessageWindowManager.CurrentWindow != null && Engine.MessageWindowManager.CurrentWindow.Name.Equals("ChatMessageWindow"))
        {
            foreach (AdvSelection data in SelectionManager.Selections)
            {
                GameObject go = GameObject.Instantiate(GetPrefab(data)) as GameObject;
                AdvUguiSelectionChat item = go.GetComponentInChildren<AdvUguiSelectionChat>();
                if (item)
                {
                    // Chat items get both the input and the send callbacks; a prefab without a
                    // chat item falls back to a standard item that selects on tap.
                    item.Init(engine, data, OnInput, OnSend);
                }
                else
                {
                    AdvUguiSelectionEx itemEx = go.GetComponentInChildren<AdvUguiSelectionEx>();
                    if (itemEx)
                    {
                        itemEx.Init(engine, data, OnTap);
                    }
                }
                // In Change mode, choices already recorded in the system save data get
                // OnInitSelected, which standard items apply to their text and call items ignore.
                switch (selectedColorMode)
                {
                    case AdvUguiSelectionManager.SelectedColorMode.Change:
                        {
                            if (Engine.SystemSaveData.SelectionData.Check(data))
                            {
                                go.SendMessage("OnInitSelected", selectedColor);
                            }
                        }
                        break;
                    default:
                        break;
                }
                ChatItems.Add(go);
                // For example X=100 with Y unset still counts as unpositioned and goes into the
                // list.
                if (data.X == null || data.Y == null)
                {
                    fixPosItems.Add(go);
                }
                else
                {
                    transform.AddChild(go, new Vector3(data.X.Value, data.Y.Value));
                }
            }
            ChatListView.AddItems(fixPosItems);
            ChatListView.Reposition();
        }
        else if (Engine.MessageWindowManager.CurrentWindow != null && Engine.MessageWindowManager.CurrentWindow.Name.Equals("CallMessageWindow"))
        {
            foreach (AdvSelection data in SelectionManager.Selections)
            {
                GameObject go = GameObject.Instantiate(GetPrefab(data)) as GameObject;
                // Call items select on tap; a prefab without a call item gets no click handler.
                AdvUguiSelectionCall item = go.GetComponentInChildren<AdvUguiSelectionCall>();
                if (item)
                {
                    item.Init(engine, data, OnTap);
                }
                switch (selectedColorMode)
                {
                    case AdvUguiSelectionManager.SelectedColorMode.Change:
                        {
                            if (Engine.SystemSaveData.SelectionData.Check(data))
                            {
                                go.SendMessage("OnInitSelected", selectedColor);
                            }
                        }
                        break;
                    default:
                        break;
                }
                CallItems.Add(go);
                if (data.X == null || data.Y == null)
                {
                    fixPosItems.Add(go);
                }
                else
                {
                    transform.AddChild(go, new Vector3(data.X.Value, data.Y.Value));
                }
            }
            CallListView.AddItems(fixPosItems);
            CallListView.Reposition();
        }
        else
        {
            // Any other current window, or none, uses the default list with standard items.
            foreach (AdvSelection data in SelectionManager.Selections)
            {
                GameObject go = GameObject.Instantiate(GetPrefab(data)) as GameObject;
                AdvUguiSelectionEx item = go.GetComponentInChildren<AdvUguiSelectionEx>();
                if (item)
                {
                    item.Init(engine, data, OnTap);
                }
                switch (selectedColorMode)
                {
                    case AdvUguiSelectionManager.SelectedColorMode.Change:
                        {
                            if (Engine.SystemSaveData.SelectionData.Check(data))
                            {
                                go.SendMessage("OnInitSelected", selectedColor);
                            }
                        }
                        break;
                    default:
                        break;
                }
                Items.Add(go);
                if (data.X == null || data.Y == null)
                {
                    fixPosItems.Add(go);
                }
                else
                {
                    transform.AddChild(go, new Vector3(data.X.Value, data.Y.Value));
                }
            }
            ListViewEx.AddItems(fixPosItems);
            ListViewEx.Reposition();
        }
    }

    //データから選択肢に使うオブジェクトを取得
    protected override GameObject GetPrefab(AdvSelection selectionData)
    {
        GameObject prefab = null;
        // A named prefab missing from PrefabList logs an error and falls through to the default
        // choice below.
        if (!string.IsNullOrEmpty(selectionData.PrefabName))
        {
            prefab = PrefabList.Find(x => x.name == selectionData.PrefabName);
            if (prefab != null)
            {
                return prefab;
            }
            Debug.LogError("Not found Selection Prefab : " + selectionData.PrefabName);
        }

        // With an empty PrefabList the default list view's item prefab is used; otherwise the
        // first listed prefab is used, for chat and call items too.
        if (PrefabList.Count <= 0)
        {
            prefab = ListViewEx.ItemPrefab;
        }
        else
        {
            prefab = PrefabList[0];
        }
        return prefab;
        
    }

    //バックログ用に生成
    protected override void CallbackCreateItem(GameObject go, int index)
    {
        // Expects a valid index into the current selections and a standard item on the object,
        // since the item is initialised without a null check.
        AdvSelection data = SelectionManager.Selections[index];
        AdvUguiSelectionEx item = go.GetComponentInChildren<AdvUguiSelectionEx>();
        item.Init(engine, data, OnTap);
    }
    
    //選択肢の項目がタップされた
    protected override void OnTap(AdvUguiSelection item)
    {
        // Selects at once, then destroys all items.
        SelectionManager.Select(item.Data);
        ClearAll();
    }

    private void OnInput(AdvUguiSelectionChat item)
    {
        currentSelection = item;
    }

    private void OnSend()
    {
        // A send with no tapped item does nothing; after sending, the pending item is forgotten.
        if (currentSelection != null)
        {
            SelectionManager.Select(currentSelection.Data);
            ClearAll();
            currentSelection = null;
        }
    }

    public override void OnClear(AdvSelectionManager manager)
    {
        ClearAll();
        // Alpha 0 hides the panel; OnBeginShow sets alpha back to 1 but leaves it non-interactive
        // until OnBeginWaitInput.
        CanvasGroupEx.alpha = 0;
    }

    public override void OnBeginShow(AdvSelectionManager manager)
    {
        CreateItems();
        CanvasGroupEx.alpha = 1;
        CanvasGroupEx.interactable = false;
    }
    public override void OnBeginWaitInput(AdvSelectionManager manager)
    {
        CanvasGroupEx.interactable = true;
    }
}
