// Stand-in for the Unity UI package (UnityEngine.EventSystems): Physics2DRaycaster. On the main
// camera it lets the event system's pointer reach world objects with 2D colliders: a left click on
// a collider (press and release on it) goes to its nearest click handler (PointerInput.WorldClick).
namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(Camera))]
    public class Physics2DRaycaster : MonoBehaviour
    {
    }
}
