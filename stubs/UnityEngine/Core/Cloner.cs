// Stand-in for the Unity engine: Instantiate's deep copy of an object and its hierarchy.
namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace,
            Vector3? position = null, Quaternion? rotation = null) =>
            throw new System.NotImplementedException();
    }
}
