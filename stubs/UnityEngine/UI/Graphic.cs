// Stand-in for UnityEngine.UI (Unity's UI): Graphic, MaskableGraphic, Text and Image. Nothing is drawn; they
// keep what they show (text, sprite, colour, material, fill).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;

        [SerializeField] protected Material m_Material;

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

        public virtual Color color { get; set; } = Color.white;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        string m_Text = String.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? String.Empty; }
        }

        public int fontSize { get; set; } = 14;
    }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        // The shown part of a filled image, clamped to 0..1.
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }
}
