/*
 * Base scroller cell that keeps its row data and shows the entry's full text; subclasses may
 * override SetData to reformat or measure it.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using Utage;

public class CellView : EnhancedScrollerCellView
{
    protected CellData data;
    public UguiNovelText content;

    //内容文本块
    public RectTransform textRectTransform;

    public RectOffset textBuffer;

    public virtual void SetData(CellData data)
    {
        this.data = data;
        content.text = data.chatData.Text;
    }
}
