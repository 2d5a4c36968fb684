/*
 * Shows a target GameObject while the pointer is over this UI element and hides it when the
 * pointer leaves. Start first hides it if startHidden is set, and each step skips a null target.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class UIHoverShowHide : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("要控制的物体")]
    public GameObject targetObject;

    [Header("初始状态")]
    public bool startHidden = true;

    private void Start()
    {
        // 初始化时根据设置隐藏物体
        if (targetObject != null && startHidden)
        {
            targetObject.SetActive(false);
        }
    }

    // 鼠标进入时调用
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (targetObject != null)
        {
            targetObject.SetActive(true); // 显示物体
        }
    }

    // 鼠标离开时调用
    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving always deactivates the target, whatever startHidden says.
        if (targetObject != null)
        {
            targetObject.SetActive(false); // 隐藏物体
        }
    }
}
