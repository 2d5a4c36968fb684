using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Tells what the mouse is over: the UI (through the EventSystem) or a 2D collider in the world.
/// </summary>
public class GameObjectCheck : MonoBehaviour
{
    public bool isPointerOverUI => EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();

    public bool IsPointerOver2DObject()
    {
        Vector2 mouseWorldPosition =
            MonoSingleton<GameManager>.Instance.mainCamera.ScreenToWorldPoint(Input.mousePosition);
        return Physics2D.OverlapPoint(mouseWorldPosition) != null;
    }
}
