// Stand-in for UnityEngine.UI (Unity's UI): Graphic, MaskableGraphic, Text and Image. Nothing is drawn; they
// keep what they show (text, sprite, colour, material, fill) and are the targets of the UI raycast.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public static Material defaultGraphicMaterial
        {
            get { return s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" }); }
        }

        public virtual Material defaultMaterial
        {
            get { return defaultGraphicMaterial; }
        }

        // The material set on this graphic, else its default one.
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { m_Material = value; }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] bool m_Maskable = true;

        public bool maskable
        {
            get { return m_Maskable; }
            set { m_Maskable = value; }
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = String.Empty;
        [SerializeField] int m_FontSize = 14;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? String.Empty; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        // The shown part of a filled image, clamped to 0..1.
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }
}
