// Stand-in for the Unity engine's 2D namespace UnityEngine.U2D. src imports it (Garden.cs) but uses
// none of its types, so it holds only this internal marker, which keeps the namespace importable.
// PixelPerfectCamera is in UnityEngine.Rendering.Universal, where URP has it.
namespace UnityEngine.U2D
{
    internal static class NamespaceMarker
    {
    }
}
