// Stand-in for the Unity UI package (UnityEngine.UI): Graphic, MaskableGraphic, Image and Text,
// holding what they would draw (sprite, colour, fill, text) for the scripts and for `ls`.
namespace UnityEngine.UI
{
    public abstract class Graphic : EventSystems.UIBehaviour
    {
        private static Material _defaultMaterial;

        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        /// <summary>The material set, else the canvas's shared default UI material.</summary>
        public virtual Material material
        {
            get => m_Material != null ? m_Material : _defaultMaterial ?? (_defaultMaterial = new Material("Default UI Material"));
            set => m_Material = value;
        }

        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>What `ls` adds when the graphic is not drawn.</summary>
        internal string Off => enabled ? "" : " (off)";
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }

        /// <summary>Sizes the rectangle to the sprite's pixel size.</summary>
        public void SetNativeSize()
        {
            if (m_Sprite == null) return;
            rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }

        internal override string Describe()
        {
            if (m_Sprite == null) return null;
            string fill = m_FillAmount < 1f ? $" fill={m_FillAmount:0.##}" : "";
            return $"image={m_Sprite.name}{fill}{Off}";
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }

        internal override string Describe() => "text=" + TextLine.Describe(m_Text) + Off;
    }

    /// <summary>How `ls` shows a text: quoted, on one line, cut short.</summary>
    internal static class TextLine
    {
        internal static string Describe(string text)
        {
            string line = (text ?? "").Replace("\r", "").Replace('\n', '|');
            if (line.Length > 40) line = line.Substring(0, 37) + "...";
            return "\"" + line + "\"";
        }
    }
}
