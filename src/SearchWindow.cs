/*
 * Shows search results in a window. When its opening tween completes, it reads keywords and a
 * result list from UIAsset.paramJson, makes a SearchData for each result and displays them in an
 * EnhancedScroller, with this window acting as the scroller's delegate. Awake finds child
 * components by name. OnEnable and OnDisable add and remove the close listener, and OnDisable also
 * empties the scroller and the list so the next opening starts with no old results.
 */
using System;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using MiniJSON;
using Utage;
using UnityEngine;
using UnityEngine.UI;
using GarmeVio.Core;

public class SearchWindow : UIWindowBase, IEnhancedScrollerDelegate
{
	private SearchView searchItem;
	private UguiNovelText keyword;
	private UguiNovelText count;
	private Button closeButton;
	private EnhancedScroller scrollRect;
	private List<SearchData> list = new List<SearchData>();

    void Awake()
    {
        searchItem = GetUIComponent<SearchView>("SeachItem");
        keyword = GetUIComponent<UguiNovelText>("Keyword");
        count = GetUIComponent<UguiNovelText>("Count");
        closeButton = GetUIComponent<Button>("CloseButton");
        scrollRect = GetUIComponent<EnhancedScroller>("ScrollView");
        scrollRect.Delegate = this;
    }

    void OnEnable()
    {
        closeButton.onClick.AddListener(OnClickClose);
        keyword.text = string.Empty;
        count.text = "找到0条结果";
    }

    public override void StartTweenComplete()
    {
        scrollRect.ClearAll();
        scrollRect.ScrollPosition = 0;
        if (!string.IsNullOrEmpty(UIAsset.paramJson))
        {
            // Json.Deserialize gives null here when the JSON is not an object. A "keywords" value
            // that is not a string, a "list" value that is not an array, or an item without
            // "title" or "preview" makes the casts or lookups below throw.
            Dictionary<string, object> dic = Json.Deserialize(UIAsset.paramJson) as Dictionary<string, object>;
            if (dic != null)
            {
                if (dic.ContainsKey("keywords"))
                {
                    keyword.text = (string)dic["keywords"];
                }
                if (dic.ContainsKey("list"))
                {
                    List<object> searchList = (List<object>)dic["list"];
                    // For example, three items produce the count text with 3 filled in.
                    count.text = string.Format("找到{0}条结果", searchList.Count);
                    for (int i = 0; i < searchList.Count; i++)
                    {
                        Dictionary<string, object> item = (Dictionary<string, object>)searchList[i];
                        var searchData = new SearchData
                        {
                            id = i,
                            title = (string)item["title"],
                            preview = (string)item["preview"],
                            cellSize = 0f
                        };
                        list.Add(searchData);
                    }
                }
            }
        }
        ResizeScroller();
    }

    void Start()
    {
    }

    void OnDisable()
    {
        closeButton.onClick.RemoveListener(OnClickClose);
        scrollRect.ClearAll();
        list.Clear();
    }

    private void ResizeScroller()
    {
        RectTransform rectTransform = scrollRect.GetComponent<RectTransform>();
        var sizeDelta = rectTransform.sizeDelta;
        // The first reload runs with a height of float.MaxValue. The size is then put back and the
        // scroller reloads again at its real size.
        rectTransform.sizeDelta = new Vector2(sizeDelta.x, float.MaxValue);
        scrollRect.ReloadData();
        rectTransform.sizeDelta = sizeDelta;
        scrollRect.ReloadData();
    }

    private void OnClickClose()
    {
        // The input trigger flag on the Utage UI manager is set before the window closes.
        ResourceModule.engine.UiManager.IsInputTrigCustom = true;
        Close();
    }

    #region IEnhancedScrollerDelegate implementation

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // Cell views are taken from the scroller's pool, using the searchItem view as the
        // template.
        SearchView cellView = scroller.GetCellView(searchItem) as SearchView;
        cellView.name = "searchView" + list[cellIndex].id;
        cellView.SetData(list[dataIndex]);

        return cellView;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // StartTweenComplete sets cellSize to 0 for every item.
        return list[dataIndex].cellSize;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return list.Count;
    }

    #endregion
}
