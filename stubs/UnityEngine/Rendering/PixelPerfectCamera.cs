// Stand-in for Unity's Universal Render Pipeline package (2D renderer): PixelPerfectCamera, keeping
// its reference resolution. It lives in UnityEngine.Rendering.Universal only (as in URP), so files
// that also import UnityEngine.U2D see one PixelPerfectCamera.
namespace UnityEngine.Rendering.Universal
{
    public sealed partial class PixelPerfectCamera : MonoBehaviour
    {
        [SerializeField] private int m_RefResolutionX = 320;
        [SerializeField] private int m_RefResolutionY = 180;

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
    }
}
