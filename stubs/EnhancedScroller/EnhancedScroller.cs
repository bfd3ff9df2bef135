// Stand-in for EnhancedScroller (EnhancedUI.EnhancedScroller): a headless list that builds, through its delegate, the cell views of the rows its height shows.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        [NonSerialized]
        public int dataIndex;
        [NonSerialized]
        public bool active;

        public virtual void RefreshCellView()
        {
        }
    }

    public class EnhancedScroller : MonoBehaviour
    {
        public IEnhancedScrollerDelegate Delegate { get; set; }

        private readonly List<float> cellSizes = new List<float>();
        private readonly List<EnhancedScrollerCellView> activeCellViews = new List<EnhancedScrollerCellView>();
        private readonly List<EnhancedScrollerCellView> recycledCellViews = new List<EnhancedScrollerCellView>();
        // Every view built so far and the prefab it was copied from.
        private readonly Dictionary<EnhancedScrollerCellView, EnhancedScrollerCellView> prefabs = new Dictionary<EnhancedScrollerCellView, EnhancedScrollerCellView>();
        private float scrollPosition;

        // Pixels scrolled from the top, kept between 0 and the content height less the view height.
        public float ScrollPosition
        {
            get { return scrollPosition; }
            set
            {
                scrollPosition = Math.Max(0f, Math.Min(value, ScrollSize));
                if (cellSizes.Count > 0)
                {
                    ShowVisibleCellViews();
                }
            }
        }

        private float ViewHeight
        {
            get
            {
                RectTransform rectTransform = transform as RectTransform;
                return rectTransform != null ? rectTransform.rect.height : 0f;
            }
        }

        private float ScrollSize
        {
            get
            {
                float total = 0f;
                foreach (float size in cellSizes)
                {
                    total += size;
                }
                return Math.Max(0f, total - ViewHeight);
            }
        }

        // 0 shows the top, 1 the bottom.
        public void ReloadData(float scrollPositionFactor = 0)
        {
            cellSizes.Clear();
            if (Delegate != null)
            {
                int count = Delegate.GetNumberOfCells(this);
                for (int i = 0; i < count; i++)
                {
                    cellSizes.Add(Delegate.GetCellViewSize(this, i));
                }
            }
            scrollPosition = scrollPositionFactor * ScrollSize;
            ShowVisibleCellViews();
        }

        public void JumpToDataIndex(int dataIndex)
        {
            float offset = 0f;
            for (int i = 0; i < dataIndex && i < cellSizes.Count; i++)
            {
                offset += cellSizes[i];
            }
            ScrollPosition = offset;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            EnhancedScrollerCellView cellView = null;
            // Recycled views are matched by the prefab they were copied from; EnhancedScroller
            // matches them by the prefab's cellIdentifier string instead.
            for (int i = 0; i < recycledCellViews.Count; i++)
            {
                if (prefabs[recycledCellViews[i]] == cellPrefab)
                {
                    cellView = recycledCellViews[i];
                    recycledCellViews.RemoveAt(i);
                    break;
                }
            }
            if (cellView == null)
            {
                cellView = Instantiate(cellPrefab, transform);
                prefabs[cellView] = cellPrefab;
            }
            cellView.gameObject.SetActive(true);
            return cellView;
        }

        public void ClearAll()
        {
            foreach (EnhancedScrollerCellView cellView in prefabs.Keys)
            {
                if (cellView != null)
                {
                    Destroy(cellView.gameObject);
                }
            }
            prefabs.Clear();
            activeCellViews.Clear();
            recycledCellViews.Clear();
            cellSizes.Clear();
            scrollPosition = 0f;
        }

        public void RefreshActiveCellViews()
        {
            foreach (EnhancedScrollerCellView cellView in activeCellViews)
            {
                cellView.RefreshCellView();
            }
        }

        private void ShowVisibleCellViews()
        {
            foreach (EnhancedScrollerCellView cellView in activeCellViews)
            {
                cellView.active = false;
                cellView.gameObject.SetActive(false);
                recycledCellViews.Add(cellView);
            }
            activeCellViews.Clear();
            if (Delegate == null)
            {
                return;
            }

            // A row shows when it overlaps the view; rows of size 0 at its top edge show too.
            float bottom = scrollPosition + ViewHeight;
            float start = 0f;
            for (int i = 0; i < cellSizes.Count; i++)
            {
                float end = start + cellSizes[i];
                if (end >= scrollPosition && start < bottom)
                {
                    // Spacing, padding and looping, which EnhancedScroller has, are not applied
                    // here, and cellIndex is simply the data index.
                    EnhancedScrollerCellView cellView = Delegate.GetCellView(this, i, i);
                    cellView.transform.SetParent(transform, false);
                    cellView.transform.SetAsLastSibling();
                    cellView.dataIndex = i;
                    cellView.active = true;
                    activeCellViews.Add(cellView);
                }
                start = end;
            }
        }
    }
}
