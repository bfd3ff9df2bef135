/*
 * Scroller cell that shows a search result's title and preview, then measures its laid-out height
 * and stores it in the data's cellSize.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using Utage;

public class SearchView : EnhancedScrollerCellView {
    public UguiNovelText title;
    public UguiNovelText preview;

    public void SetData(SearchData data) {
        title.text = data.title;
        preview.text = data.preview;
        
        // 强制重置
        var rect = transform as RectTransform;
        LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        // 实际带缩放的大小
        data.cellSize = rect.rect.height;
    }
}
