// Stand-in for UnityEngine.UI (Unity's UI): Selectable (interactable, colours), ColorBlock and Button, whose
// click invokes onClick when the button is active, enabled and interactable.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color selectedColor;
        public Color disabledColor;
        public float colorMultiplier;
        public float fadeDuration;

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color(1f, 1f, 1f, 1f),
                    highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
                    selectedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f,
                };
            }
        }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        [NonSerialized] bool m_PointerDown;

        public ColorBlock colors
        {
            get { return m_Colors; }
            set { m_Colors = value; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public Graphic targetGraphic
        {
            get { return m_TargetGraphic; }
            set { m_TargetGraphic = value; }
        }

        public Image image
        {
            get { return m_TargetGraphic as Image; }
            set { m_TargetGraphic = value; }
        }

        protected bool isPointerDown
        {
            get { return m_PointerDown; }
        }

        // Interactable itself and within every CanvasGroup above it that allows interaction.
        public virtual bool IsInteractable()
        {
            return m_Interactable && CanvasGroup.Allows(transform, g => g.interactable);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable())
            {
                m_PointerDown = true;
            }
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                m_PointerDown = false;
            }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
            {
                return;
            }
            m_OnClick.Invoke();
        }
    }
}
