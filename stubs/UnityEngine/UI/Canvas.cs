// Stand-in for UnityEngine's UI containers (Unity's UI): Canvas, CanvasGroup, GraphicRaycaster (the UI raycast
// of a screen point), the layout groups (plain components, nothing is laid out) and RectTransformUtility.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        // False when an enabled CanvasGroup on t or above it (up to one that ignores its parents) says no.
        internal static bool Allows(Transform t, Func<CanvasGroup, bool> flag)
        {
            for (; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled)
                    {
                        continue;
                    }
                    if (!flag(group))
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        return true;
                    }
                }
            }
            return true;
        }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, null);
        }

        // Inside the rect transform's screen box: its world position plus its rect scaled by its lossy scale.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (rect == null)
            {
                return false;
            }
            Vector2 local;
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local);
            return rect.rect.Contains(local);
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 position = rect.position, scale = rect.lossyScale;
            localPoint = new Vector2(scale.x == 0f ? 0f : (screenPoint.x - position.x) / scale.x, scale.y == 0f ? 0f : (screenPoint.y - position.y) / scale.y);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class GraphicRaycaster : BaseRaycaster
    {
        // The graphics under this raycaster's object that are hit: active, raycast targets, containing the point
        // and not under a CanvasGroup that lets raycasts through. Later in the hierarchy is deeper (drawn on top).
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas canvas = GetComponent<Canvas>();
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            for (int i = 0; i < graphics.Length; i++)
            {
                Graphic graphic = graphics[i];
                if (graphic.raycastTarget && graphic.isActiveAndEnabled
                    && RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, eventData.position)
                    && CanvasGroup.Allows(graphic.transform, g => g.blocksRaycasts))
                {
                    resultAppendList.Add(new RaycastResult
                    {
                        gameObject = graphic.gameObject,
                        module = this,
                        depth = i,
                        sortingOrder = canvas != null ? canvas.sortingOrder : 0,
                        screenPosition = eventData.position,
                    });
                }
            }
        }
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] float m_Spacing;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] Vector2 m_Spacing;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
    }
}
