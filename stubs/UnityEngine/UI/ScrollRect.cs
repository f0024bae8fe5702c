// Stand-in for UnityEngine.UI.ScrollRect (Unity's scroll view): the content moved inside the viewport by drags,
// with inertia (velocity slowing down each frame) and clamped to the viewport; normalized positions read and set.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        /// <summary>
        /// This rate is fixed and inertia is always on in this stub, whereas Unity's ScrollRect
        /// exposes a settable decelerationRate (default 0.135) and an inertia switch.
        /// </summary>
        const float DecelerationRate = 0.135f;     // the share of velocity kept after one second

        [NonSerialized] Vector2 m_Velocity;
        [NonSerialized] bool m_Dragging;
        [NonSerialized] Vector2 m_PrevPosition;

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        protected RectTransform viewRect
        {
            get { return viewport != null ? viewport : transform as RectTransform; }
        }

        /// <summary>
        /// Only the vertical position is exposed here; Unity's ScrollRect also has
        /// horizontalNormalizedPosition and normalizedPosition.
        /// </summary>
        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        // The content's box in the viewport's space, and how much of it the viewport hides on that axis.
        bool ContentSpan(int axis, out float contentMin, out float hidden)
        {
            contentMin = hidden = 0f;
            RectTransform view = viewRect;
            if (content == null || view == null)
            {
                return false;
            }
            Rect r = content.rect;
            Vector3 min = view.InverseTransformPoint(content.TransformPoint(new Vector3(r.xMin, r.yMin)));
            Vector3 max = view.InverseTransformPoint(content.TransformPoint(new Vector3(r.xMax, r.yMax)));
            contentMin = Mathf.Min(min[axis], max[axis]);
            hidden = Mathf.Abs(max[axis] - min[axis]) - view.rect.size[axis];
            return true;
        }

        // 0: the content's start (left, bottom) shown, 1: its end (right, top) shown.
        float GetNormalizedPosition(int axis)
        {
            float contentMin, hidden;
            if (!ContentSpan(axis, out contentMin, out hidden))
            {
                return 0f;
            }
            float viewMin = viewRect.rect.min[axis];
            if (hidden <= 0f)
            {
                return viewMin > contentMin ? 1f : 0f;
            }
            return (viewMin - contentMin) / hidden;
        }

        void SetNormalizedPosition(float value, int axis)
        {
            float contentMin, hidden;
            if (!ContentSpan(axis, out contentMin, out hidden))
            {
                return;
            }
            float offset = viewRect.rect.min[axis] - value * Mathf.Max(0f, hidden) - contentMin;
            if (Mathf.Abs(offset) < 1e-4f)
            {
                return;
            }
            Vector3 delta = Vector3.zero;
            delta[axis] = offset;
            content.position += viewRect.TransformVector(delta);
            onValueChanged.Invoke(new Vector2(GetNormalizedPosition(0), GetNormalizedPosition(1)));
        }

        // Moves the content by a local offset on the scrolling axes, kept within the viewport.
        void Scroll(Vector2 offset)
        {
            for (int axis = 0; axis < 2; axis++)
            {
                float contentMin, hidden;
                if (offset[axis] == 0f || !(axis == 0 ? horizontal : vertical) || !ContentSpan(axis, out contentMin, out hidden) || hidden <= 0f)
                {
                    continue;
                }
                float before = GetNormalizedPosition(axis);
                float after = before - offset[axis] / hidden;
                // The content is always clamped here and that axis's velocity dropped; Unity's
                // default Elastic movement lets it overshoot and spring back.
                if (after < 0f || after > 1f)
                {
                    Vector2 v = m_Velocity;
                    v[axis] = 0f;
                    m_Velocity = v;
                }
                SetNormalizedPosition(Mathf.Clamp01(after), axis);
            }
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive())
            {
                m_Dragging = true;
            }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || !IsActive())
            {
                return;
            }
            Vector3 scale = viewRect.lossyScale;
            Scroll(new Vector2(eventData.delta.x / scale.x, eventData.delta.y / scale.y));
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            m_Dragging = false;
        }

        protected virtual void LateUpdate()
        {
            if (content == null)
            {
                return;
            }
            float dt = Time.unscaledDeltaTime;
            Vector2 position = content.localPosition;
            if (m_Dragging && dt > 0f)
            {
                m_Velocity = Vector2.Lerp(m_Velocity, (position - m_PrevPosition) / dt, dt * 10f);
            }
            else if (!m_Dragging && m_Velocity != Vector2.zero)
            {
                m_Velocity *= Mathf.Pow(DecelerationRate, dt);
                // Unity zeroes each axis separately once it falls below 1; this stub zeroes both
                // together by magnitude.
                if (m_Velocity.magnitude < 1f)
                {
                    m_Velocity = Vector2.zero;
                }
                Scroll(m_Velocity * dt);
            }
            m_PrevPosition = content.localPosition;
        }
    }
}
