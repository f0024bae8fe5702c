/*
 * Wraps an EnhancedScroller. The LoadData and LoadDataGrid overloads convert ArrayList input to a
 * List<Hashtable>, register ListItemSelected as the scroller's selection callback, and reload the
 * scroller with prefab sizes, explicit sizes or a grid layout. Unless looping, they then set the
 * scrollbar display mode. Selections reach listeners as an ON_ITEM_CLICK message carrying the
 * FGListItem. With outlineOptimization on, Start finds the FGScrollListContent on the item
 * container, and Update hides its outlines while the list scrolls fast; Update depends on the
 * content Start found.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using EnhancedUI;
using System;

public class FGScrollList : MonoBehaviour
{
    public EnhancedScroller listScroller;
    /// <summary>
    /// Message name broadcast by ListItemSelected; subscribers receive the selected FGListItem.
    /// </summary>
    public static string ON_ITEM_CLICK = "ON_ITEM_CLICK";

    public enum direction
    {
        vertical,
        horizontal,
    };

    public direction directionScrollerList;

    [Header("Optimizations")]
    public bool outlineOptimization = false;
    private FGScrollListContent content = null;
    private List<object> data = null;

    /// <summary>
    /// Vertical scroll speed below which outlines stay on. With 10, a velocity.y of -25 hides them
    /// and -4 shows them.
    /// </summary>
    public float velocityThreshold = 10.0f;

    // Use this for initialization
    void Start()
    {
        if (outlineOptimization)
        {
            content = listScroller.listItemContainer.GetComponent<FGScrollListContent>();
        }
    }

    void Update()
    {
        if (outlineOptimization)
        {
            content.enableOutline(Mathf.Abs(listScroller.scrollRect.velocity.y) < velocityThreshold);
        }
    }

    /// <summary>
    /// Reloads with one size per item taken from sizes instead of the prefab size. Elements that
    /// are not Hashtable become null entries because of the as cast.
    /// </summary>
    public void LoadData(ArrayList dataList, List<float> sizes)
    {
        listScroller.itemSelected = ListItemSelected;

        List<Hashtable> dataListLoad = new List<Hashtable>();
        for (int i = 0; i < dataList.Count; i++)
        {
            dataListLoad.Add(dataList[i] as Hashtable);
        }

        listScroller.Reload(dataListLoad, sizes);
        // ListLoop sets the display mode from loop. When looping is off, the next line replaces
        // it: AlwaysDisplay when showScrollBar is set, BasedOnScrollSize otherwise.
        ListLoop();
        if (!listScroller.loop)
            listScroller.SetScrollBarDisplayMode((!listScroller.showScrollBar) ? EnhancedScroller.ScrollbarDisplayMode.BasedOnScrollSize : EnhancedScroller.ScrollbarDisplayMode.AlwaysDisplay);
    }

    public void OnScrolled(Vector2 position)
    {
        // Passes the x component for horizontal lists and y for vertical ones.
        listScroller.ScrollbarScrolled((directionScrollerList == direction.horizontal) ? position.x : position.y);
    }

    /// <summary>
    /// Converts to List&lt;Hashtable&gt; and delegates, so this path also starts the loop and sets
    /// the scrollbar mode.
    /// </summary>
    public void LoadData(ArrayList dataList)
    {
        listScroller.itemSelected = ListItemSelected;

        List<Hashtable> dataListLoad = new List<Hashtable>();
        for (int i = 0; i < dataList.Count; i++)
        {
            dataListLoad.Add(dataList[i] as Hashtable);
        }

        LoadData(dataListLoad);
    }

    public void LoadData(List<Hashtable> data)
    {
        listScroller.itemSelected = ListItemSelected;

        // Each item is sized by the prefab's RectTransform height for vertical lists or width for
        // horizontal ones.
        if (directionScrollerList == direction.vertical)
            listScroller.Reload(data, listScroller.listItemPrefab.GetComponent<RectTransform>().rect.height);
        else
            listScroller.Reload(data, listScroller.listItemPrefab.GetComponent<RectTransform>().rect.width);
        ListLoop();
        if (!listScroller.loop)
            listScroller.SetScrollBarDisplayMode((!listScroller.showScrollBar) ? EnhancedScroller.ScrollbarDisplayMode.BasedOnScrollSize : EnhancedScroller.ScrollbarDisplayMode.AlwaysDisplay);
    }

    /// <summary>
    /// Grid loading does not call ListLoop. An index of -1 (the default) keeps the scroller's
    /// current index.
    /// </summary>
    public void LoadDataGrid(ArrayList dataList, float index = -1.0f)
    {
        List<Hashtable> dataListLoad = new List<Hashtable>();
        for (int i = 0; i < dataList.Count; i++)
        {
            dataListLoad.Add(dataList[i] as Hashtable);
        }

        LoadDataGrid(dataListLoad, index);
    }

    public void LoadDataGrid(List<Hashtable> data, float index = -1.0f)
    {
        listScroller.itemSelected = ListItemSelected;

        // The grid item count is computed before ReloadInGrid lays out the data.
        listScroller.CalculateNbDataForGrid(data.Count);

        // This is an exact match on the -1 sentinel; any other value, including other negatives,
        // is passed as the target index.
        if (index == -1.0f)
            listScroller.ReloadInGrid(data, listScroller.listItemPrefab.GetComponent<RectTransform>().rect, listScroller.GetCurrentIndex());
        else
            listScroller.ReloadInGrid(data, listScroller.listItemPrefab.GetComponent<RectTransform>().rect, index);

        if (!listScroller.loop)
            listScroller.SetScrollBarDisplayMode((!listScroller.showScrollBar) ? EnhancedScroller.ScrollbarDisplayMode.BasedOnScrollSize : EnhancedScroller.ScrollbarDisplayMode.AlwaysDisplay);
    }

    public void JumpToIndex(InputField jumpToInput)
    {
        float index;
        // Text that does not parse as a float is ignored and the list stays where it is.
        if (float.TryParse(jumpToInput.text, out index))
            listScroller.JumpToIndex(index);
    }

    public float GetCurrentIndex()
    {
        return listScroller.GetCurrentIndex();
    }

    public void ListLoop()
    {
        // Outside play mode, e.g. in the editor, nothing is changed.
        if (!Application.isPlaying)
            return;
        listScroller.SetScrollBarDisplayMode((listScroller.loop) ? EnhancedScroller.ScrollbarDisplayMode.BasedOnScrollSize : EnhancedScroller.ScrollbarDisplayMode.AlwaysDisplay);
        listScroller.StartLoop();
    }

    private void ListItemSelected(ListItemBase listItemBase)
    {
        // Items that are not FGListItem are broadcast as null.
        FGListItem item = listItemBase as FGListItem;
        Messenger.Broadcast<FGListItem>(ON_ITEM_CLICK, item);
    }
}
