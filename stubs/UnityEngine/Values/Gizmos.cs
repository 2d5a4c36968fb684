// Stand-in for the Unity engine (UnityEngine.CoreModule): Gizmos. Gizmos are drawn only in the
// editor's scene view; in a player, as here, OnDrawGizmos is never called and they draw nothing.
namespace UnityEngine
{
    public static partial class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
