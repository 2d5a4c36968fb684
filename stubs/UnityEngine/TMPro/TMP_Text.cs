// Stand-in for the TextMeshPro package (TMPro): TMP_Text with its text and measured width, the UI
// text TextMeshProUGUI and the world-space text TextMeshPro. No font is loaded: a character is
// measured as half the font size wide, a wide (CJK) character as the full font size, and rich-text
// tags take no room.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private static readonly Regex Tag = new Regex("<[^<>]*>");

        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        /// <summary>The width the text needs on one line per paragraph.</summary>
        public float preferredWidth => Measure();

        /// <summary>The width of the drawn text.</summary>
        public float renderedWidth => Measure();

        private float Measure()
        {
            float widest = 0f;
            foreach (var line in Tag.Replace(m_text, "").Replace("\\n", "\n").Split('\n'))
            {
                float width = 0f;
                foreach (char c in line) width += c >= '\u2E80' ? m_fontSize : m_fontSize / 2f;
                if (width > widest) widest = width;
            }
            return widest;
        }

        internal override string Describe() => "text=" + TextLine.Describe(m_text) + Off;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
