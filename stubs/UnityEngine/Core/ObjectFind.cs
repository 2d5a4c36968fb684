// Stand-in for the Unity engine (UnityEngine.CoreModule): Object.FindObjectOfType, the first live
// component of a type on an active GameObject of the loaded scene (inactive objects are skipped).
namespace UnityEngine
{
    public partial class Object
    {
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components)
                {
                    if (!c.isDestroyed && c is T found) return found;
                }
            }

            return null;
        }
    }
}
