// Stand-in for EnhancedUI's EnhancedScroller (the list scroller behind FGScrollList): one clone of
// listItemPrefab per data row under listItemContainer (the ScrollRect's content), laid out in a list
// (one line along the scrolling axis, by the given sizes) or a grid (as many columns as the container's
// width holds); keeps the current index, jumps to an index by moving the ScrollRect, and reports a
// clicked item through itemSelected. There is no loop scroller here: StartLoop does nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedUI
{
    public class EnhancedScroller : MonoBehaviour
    {
        public enum ScrollbarDisplayMode { BasedOnScrollSize, AlwaysDisplay }

        public ScrollRect scrollRect;
        public RectTransform listItemContainer;
        public GameObject listItemPrefab;
        public bool loop;
        public bool showScrollBar;

        public Action<ListItemBase> itemSelected;

        private List<ListItemBase> items = new List<ListItemBase>();
        private List<float> offsets = new List<float>();   // each line's start along the scrolling axis
        private int columns = 1;
        private int rows;
        private float currentIndex;

        private bool Vertical { get { return scrollRect == null || scrollRect.vertical || !scrollRect.horizontal; } }

        public void Reload(List<Hashtable> data, float size)
        {
            List<float> sizes = new List<float>();
            for (int i = 0; i < data.Count; i++)
            {
                sizes.Add(size);
            }
            Reload(data, sizes);
        }

        public void Reload(List<Hashtable> data, List<float> sizes)
        {
            columns = 1;
            rows = data.Count;
            Layout(data, sizes, 0f);
            JumpToIndex(0);
        }

        // Works out the grid's columns (from the container's width and the prefab's width) and rows.
        public int CalculateNbDataForGrid(int count)
        {
            ComputeGrid(count, listItemPrefab.GetComponent<RectTransform>().rect);
            return rows;
        }

        public void ReloadInGrid(List<Hashtable> data, Rect itemRect, float index)
        {
            ComputeGrid(data.Count, itemRect);
            List<float> sizes = new List<float>();
            for (int row = 0; row < rows; row++)
            {
                sizes.Add(Vertical ? itemRect.height : itemRect.width);
            }
            Layout(data, sizes, Vertical ? itemRect.width : itemRect.height);
            JumpToIndex(index);
        }

        public float GetCurrentIndex()
        {
            return currentIndex;
        }

        public void JumpToIndex(float index)
        {
            if (items.Count == 0)
            {
                currentIndex = 0;
                return;
            }
            int last = items.Count - 1;
            index = Mathf.Clamp(index, 0, last);
            float hidden = HiddenSize();
            if (scrollRect != null && hidden > 0f)
            {
                float position = Mathf.Clamp01(offsets[Mathf.FloorToInt(index) / columns] / hidden);
                // Only a vertical scroll rect is moved: nothing here turns ScrollRect.vertical off
                if (Vertical)
                {
                    scrollRect.verticalNormalizedPosition = 1f - position;
                }
            }
            currentIndex = index;
        }

        // Called with the ScrollRect's normalized position: the current index becomes the first item in view.
        public void ScrollbarScrolled(float value)
        {
            if (items.Count == 0)
            {
                return;
            }
            float shown = (Vertical ? 1f - value : value) * Mathf.Max(0f, HiddenSize());
            int line = 0;
            while (line + 1 < offsets.Count && offsets[line + 1] <= shown + 0.5f)
            {
                line++;
            }
            currentIndex = Mathf.Min(line * columns, items.Count - 1);
        }

        public void SetScrollBarDisplayMode(ScrollbarDisplayMode mode)
        {
        }

        public void StartLoop()
        {
        }

        private void ComputeGrid(int count, Rect itemRect)
        {
            Rect box = listItemContainer.rect;
            float across = Vertical ? box.width : box.height;
            float itemAcross = Vertical ? itemRect.width : itemRect.height;
            columns = itemAcross > 0f ? Mathf.Max(1, Mathf.FloorToInt(across / itemAcross)) : 1;
            rows = (count + columns - 1) / columns;
        }

        // Replaces the items by one clone of the prefab per row of data, line by line from the container's start edge.
        private void Layout(List<Hashtable> data, List<float> lineSizes, float columnSize)
        {
            foreach (ListItemBase old in items)
            {
                if (old != null)
                {
                    Destroy(old.gameObject);
                }
            }
            items.Clear();
            offsets.Clear();

            float total = 0f;
            for (int line = 0; line < rows; line++)
            {
                offsets.Add(total);
                total += line < lineSizes.Count ? lineSizes[line] : 0f;
            }

            // Resize the container along the scrolling axis, keeping its start edge (top or left) in place.
            Rect before = listItemContainer.rect;
            Vector2 size = listItemContainer.sizeDelta;
            listItemContainer.sizeDelta = Vertical ? new Vector2(size.x, total) : new Vector2(total, size.y);
            Rect after = listItemContainer.rect;
            listItemContainer.localPosition += Vertical ? new Vector3(0f, before.yMax - after.yMax, 0f) : new Vector3(before.xMin - after.xMin, 0f, 0f);
            Rect box = listItemContainer.rect;

            for (int i = 0; i < data.Count; i++)
            {
                GameObject clone = Instantiate(listItemPrefab, listItemContainer, false);
                clone.SetActive(true);
                RectTransform rt = clone.GetComponent<RectTransform>();
                int line = i / columns;
                float along = offsets[line];
                float across = (i % columns) * columnSize;
                if (rt != null)
                {
                    Rect r = rt.rect;
                    float x = Vertical ? box.xMin + across - r.xMin : box.xMin + along - r.xMin;
                    float y = Vertical ? box.yMax - along - r.yMax : box.yMax - across - r.yMax;
                    rt.localPosition = new Vector3(x, y, 0f);
                }
                ListItemBase item = clone.GetComponent<ListItemBase>();
                item.scroller = this;
                item.SetData(i, data[i]);
                items.Add(item);
            }
        }

        // How far the content can scroll: its length less the viewport's along the scrolling axis.
        private float HiddenSize()
        {
            if (scrollRect == null)
            {
                return 0f;
            }
            RectTransform view = scrollRect.viewport != null ? scrollRect.viewport : scrollRect.transform as RectTransform;
            Rect content = listItemContainer.rect;
            return Vertical ? content.height - view.rect.height : content.width - view.rect.width;
        }
    }
}
