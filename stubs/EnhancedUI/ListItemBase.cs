// Stand-in for EnhancedUI's list item base: a row of an EnhancedScroller, holding its data,
// and reporting a click to its scroller's itemSelected.
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EnhancedUI
{
    public class ListItemBase : MonoBehaviour, IPointerClickHandler
    {
        public Hashtable data;
        public EnhancedScroller scroller;

        public virtual void SetData(int index, Hashtable data)
        {
            this.data = data;
        }

        public void OnClick()
        {
            if (scroller != null && scroller.itemSelected != null)
            {
                scroller.itemSelected(this);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            OnClick();
        }
    }
}
