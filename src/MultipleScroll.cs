using System.Collections.Generic;
using UnityEngine;
using EnhancedUI.EnhancedScroller;

/// <summary>
/// The chat and call list: keeps the rows and shows each through the cell view prefab of its kind.
/// </summary>
public class MultipleScroll : MonoBehaviour, IEnhancedScrollerDelegate
{
    public EnhancedScroller scroller;

    public CellView theirsCellViewPrefab;
    public CellView mineCellViewPrefab;
    public CellView theirsAudioCellViewPrefab;
    public ChatTimeView timeCellViewPrefab;
    public CellView firstCellViewPrefab;
    public CellView contentCellViewPrefab;
    public CellView endCellViewPrefab;

    private List<CellData> data = new List<CellData>();

    // Views handed to the scroller, so a row shown later can show its view again.
    private List<CellView> cellViews = new List<CellView>();

    public List<CellData> Data
    {
        get { return data; }
    }

    void Awake()
    {
        scroller.Delegate = this;
    }

    /// <summary>
    /// Adds a row and scrolls to the bottom so the newest row is in view.
    /// </summary>
    public void AddRow(CellData row)
    {
        data.Add(row);
        scroller.ReloadData(1f);
    }

    public void Clear()
    {
        data.Clear();
        cellViews.Clear();
        scroller.ClearAll();
    }

    public int GetNumberOfCells()
    {
        return data.Count;
    }

    public void RefreshActiveCellViews()
    {
        foreach (CellView cellView in cellViews)
        {
            if (cellView.active)
            {
                cellView.gameObject.SetActive(data[cellView.dataIndex].isShow);
            }
        }
        scroller.RefreshActiveCellViews();
    }

    public void JumpToBottom()
    {
        if (data.Count > 0)
        {
            scroller.JumpToDataIndex(data.Count - 1);
        }
    }

    private CellView GetPrefab(CellData row)
    {
        if (row is TheirsChatMessageData)
        {
            return theirsCellViewPrefab;
        }
        if (row is MineChatMessageData)
        {
            return mineCellViewPrefab;
        }
        if (row is TheirsAudioMassageData)
        {
            return theirsAudioCellViewPrefab;
        }
        if (row is ChatTimeData)
        {
            return timeCellViewPrefab;
        }
        if (row is FirstData)
        {
            return firstCellViewPrefab;
        }
        if (row is EndData)
        {
            return endCellViewPrefab;
        }
        return contentCellViewPrefab;
    }

    #region IEnhancedScrollerDelegate implementation

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return data.Count;
    }

    /// <summary>
    /// A measured row (cellSize above 0) keeps its size; otherwise the prefab's height is used.
    /// </summary>
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        CellData row = data[dataIndex];
        if (row.cellSize > 0)
        {
            return row.cellSize;
        }
        return ((RectTransform)GetPrefab(row).transform).rect.height;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        CellData row = data[dataIndex];
        CellView cellView = scroller.GetCellView(GetPrefab(row)) as CellView;
        if (!cellViews.Contains(cellView))
        {
            cellViews.Add(cellView);
        }

        // The first row is a header with no message, so there is no text to set.
        if (row.chatData != null)
        {
            cellView.SetData(row);
        }
        cellView.gameObject.SetActive(row.isShow);
        return cellView;
    }

    #endregion
}
