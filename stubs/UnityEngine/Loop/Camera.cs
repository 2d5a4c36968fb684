// Stand-in for the Unity engine (UnityEngine.CoreModule): Camera, an orthographic 2D camera over
// the whole screen. Camera.main is the first enabled camera tagged MainCamera; the point
// conversions map screen pixels (Screen.width x Screen.height) and viewport [0,1] onto the
// camera's view of 2*orthographicSize world units high.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        SolidColor = 2,
    }

    public sealed partial class Camera : Behaviour
    {
        private static readonly List<Camera> Enabled = new List<Camera>();

        [SerializeField] private float _orthographicSize = 5f;
        [SerializeField] private CameraClearFlags _clearFlags;
        [SerializeField] private Color _backgroundColor;
        [SerializeField] private int _cullingMask = -1;
        [SerializeField] private float _nearClipPlane = 0.3f;

        static Camera() => Engine.Resetting += Enabled.Clear;

        public static Camera main
        {
            get
            {
                foreach (var cam in Enabled)
                    if (!cam.isDestroyed && cam.CompareTag("MainCamera")) return cam;
                return null;
            }
        }

        public float orthographicSize
        {
            get => _orthographicSize;
            set => _orthographicSize = value;
        }

        /// <summary>
        /// Always the screen's ratio in this stub; in Unity aspect can also be set, and it keeps
        /// the set value until ResetAspect is called.
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;

        public CameraClearFlags clearFlags
        {
            get => _clearFlags;
            set => _clearFlags = value;
        }

        public Color backgroundColor
        {
            get => _backgroundColor;
            set => _backgroundColor = value;
        }

        public int cullingMask
        {
            get => _cullingMask;
            set => _cullingMask = value;
        }

        /// <summary>
        /// Read-only in this stub; Unity's Camera.nearClipPlane can also be set.
        /// </summary>
        public float nearClipPlane => _nearClipPlane;

        public Vector3 ViewportToWorldPoint(Vector3 position) =>
            transform.position + transform.rotation *
            new Vector3((position.x * 2f - 1f) * _orthographicSize * aspect, (position.y * 2f - 1f) * _orthographicSize, position.z);

        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / (_orthographicSize * aspect) + 1f) * 0.5f * Screen.width,
                (local.y / _orthographicSize + 1f) * 0.5f * Screen.height, local.z);
        }

        internal override void OnEnabledChanged(bool enabled)
        {
            if (enabled) Enabled.Add(this);
            else Enabled.Remove(this);
        }

        internal override string Describe() => $"camera size {_orthographicSize:0.##}";
    }
}
