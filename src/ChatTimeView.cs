using System;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

public class ChatTimeView : CellView
{
    public override void SetData(CellData data)
    {
        this.data = data;

        // Shows the text after the kind prefix (for example "time:12:30" shows "12:30"); with no ':'
        // it shows the whole text.
        string[] strInfoList = data.chatData.Text.Split(new char[] {':'}, 2);
        if (strInfoList.Length > 1)
        {
            content.text = strInfoList[1];
        }else{
            content.text = strInfoList[0];
        }
        // Layout is rebuilt at once so the text height is current before the cell size is
        // measured.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);

        // Cell height is text height plus top and bottom padding, e.g. 40 + 8 + 8 = 56.
        data.cellSize = textRectTransform.rect.height + textBuffer.top + textBuffer.bottom;
    }
}
