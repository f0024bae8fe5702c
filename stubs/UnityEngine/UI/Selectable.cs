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

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color(1f, 1f, 1f, 1f),
                    highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
                };
            }
        }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public bool interactable { get; set; } = true;

        // Interactable itself and within every CanvasGroup above it.
        public virtual bool IsInteractable()
        {
            return interactable && CanvasGroup.Allows(transform, g => g.interactable);
        }

        // No pressed state is kept; as a pointer down handler, a selectable is the object the host's pointer presses.
        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }
}
