// Stand-in for the Unity UI package: Canvas, CanvasScaler, the RectTransform members the scripts
// use and RectTransformUtility. Every canvas is a Screen Space Overlay canvas: a root canvas sits
// at the centre of the screen with the scale factor as its scale, so a UI element's world
// position is its position in screen pixels (as the scripts assume when they pass a null camera).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        private float _scaleFactor = 1f;

        internal float scaleFactor
        {
            get => _scaleFactor;
            set
            {
                _scaleFactor = value;
                Place();
            }
        }

        internal override void OnEnabledChanged(bool enabled)
        {
            if (enabled) Place();
        }

        /// <summary>A root canvas covers the screen, as Unity drives an overlay canvas's RectTransform.</summary>
        private void Place()
        {
            var rt = transform as RectTransform;
            if (rt == null || (rt.parent != null && rt.parent.GetComponentInParent<Canvas>(true) != null)) return;
            var parentScale = rt.parent == null ? Vector3.one : rt.parent.lossyScale;
            rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            rt.localScale = new Vector3(_scaleFactor / parentScale.x, _scaleFactor / parentScale.y, _scaleFactor / parentScale.z);
            rt.sizeDelta = new Vector2(Screen.width / _scaleFactor, Screen.height / _scaleFactor);
        }
    }

    public partial class RectTransform
    {
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        /// <summary>The pivot's position relative to the anchors (both at the parent's centre here).</summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set => m_SizeDelta = value;
        }

        /// <summary>Setting the pivot moves the rectangle around the pivot's position, as in Unity.</summary>
        public Vector2 pivot
        {
            get => m_Pivot;
            set => m_Pivot = value;
        }

        /// <summary>The rectangle in local space, around the pivot.</summary>
        public Rect rect => new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y);
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The point where the ray through a screen point meets the rectangle's plane. The null camera of
        /// an overlay canvas looks along +z from the screen pixels.
        /// </summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam,
            out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            var origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
            var normal = rect.rotation * Vector3.forward;
            float denominator = Vector3.Dot(normal, Vector3.forward);
            if (System.Math.Abs(denominator) < 1e-6f) return false;
            float distance = Vector3.Dot(normal, rect.position - origin) / denominator;
            worldPoint = origin + Vector3.forward * distance;
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : EventSystems.UIBehaviour
    {
        [SerializeField] private float m_ScaleFactor = 1f;

        /// <summary>The scale of the canvas on this object (Constant Pixel Size mode).</summary>
        public float scaleFactor
        {
            get => m_ScaleFactor;
            set
            {
                m_ScaleFactor = value;
                Apply();
            }
        }

        protected override void OnEnable() => Apply();

        private void Apply()
        {
            var canvas = GetComponent<Canvas>();
            if (canvas != null) canvas.scaleFactor = m_ScaleFactor;
        }
    }
}
