// Stand-in for Unity's Universal Render Pipeline package (2D renderer): PixelPerfectCamera, keeping
// its reference resolution and sizing its camera from it at the end of each frame (a whole-number
// zoom of the screen over the reference resolution, 100 pixels per unit), as the package does when
// it renders.
// It lives in UnityEngine.Rendering.Universal only (as in URP), so files that also import
// UnityEngine.U2D see one PixelPerfectCamera.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.Universal
{
    public sealed partial class PixelPerfectCamera : MonoBehaviour
    {
        [SerializeField] private int m_RefResolutionX = 320;
        [SerializeField] private int m_RefResolutionY = 180;
        [SerializeField] private int m_AssetsPPU = 100;

        public int refResolutionX
        {
            get => m_RefResolutionX;
            set => m_RefResolutionX = value;
        }

        public int refResolutionY
        {
            get => m_RefResolutionY;
            set => m_RefResolutionY = value;
        }

        private static readonly List<PixelPerfectCamera> Enabled = new List<PixelPerfectCamera>();

        static PixelPerfectCamera()
        {
            Engine.EndOfFrame += Render;
            Engine.Resetting += Enabled.Clear;
        }

        private void OnEnable() => Enabled.Add(this);

        private void OnDisable() => Enabled.Remove(this);

        /// <summary>After every LateUpdate, as the package sizes its camera when the frame is drawn.</summary>
        private static void Render()
        {
            foreach (var pixelPerfect in Enabled)
            {
                var cam = pixelPerfect.GetComponent<Camera>();
                if (cam == null || pixelPerfect.m_RefResolutionX <= 0 || pixelPerfect.m_RefResolutionY <= 0) continue;
                int zoom = Math.Max(1, Math.Min(Screen.height / pixelPerfect.m_RefResolutionY,
                    Screen.width / pixelPerfect.m_RefResolutionX));
                cam.orthographicSize = Screen.height * 0.5f / (zoom * pixelPerfect.m_AssetsPPU);
            }
        }
    }
}
