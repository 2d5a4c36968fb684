// Stand-in for Unity's Universal Render Pipeline package (2D renderer): Light2D, keeping its colour,
// intensity and outer radius; `ls` shows its intensity, and "(off)" while it is disabled.
using System.Globalization;

namespace UnityEngine.Rendering.Universal
{
    public sealed partial class Light2D : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private float m_Intensity = 1f;
        [SerializeField] private float m_PointLightOuterRadius = 1f;

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public float intensity
        {
            get => m_Intensity;
            set => m_Intensity = value;
        }

        public float pointLightOuterRadius
        {
            get => m_PointLightOuterRadius;
            set => m_PointLightOuterRadius = value;
        }

        internal override string Describe() =>
            "light=" + m_Intensity.ToString("0.##", CultureInfo.InvariantCulture) + (enabled ? "" : " (off)");
    }
}
