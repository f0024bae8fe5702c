// Stand-in for Unity's UI containers: CanvasGroup (its interactable and blocksRaycasts flags are honoured by
// buttons and the host's pointer), RectTransformUtility, and Canvas, GraphicRaycaster and the layout groups as
// plain components (nothing is laid out).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }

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
            Vector3 position = rect.position, scale = rect.lossyScale;
            Rect r = rect.rect;
            Vector2 min = (Vector2)position + new Vector2(r.xMin * scale.x, r.yMin * scale.y);
            Vector2 max = (Vector2)position + new Vector2(r.xMax * scale.x, r.yMax * scale.y);
            return screenPoint.x >= Mathf.Min(min.x, max.x) && screenPoint.x <= Mathf.Max(min.x, max.x)
                && screenPoint.y >= Mathf.Min(min.y, max.y) && screenPoint.y <= Mathf.Max(min.y, max.y);
        }
    }
}

namespace UnityEngine.UI
{
    public class GraphicRaycaster : BaseRaycaster { }

    public abstract class LayoutGroup : UIBehaviour { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
