/*
 * Keeps a Slider and a ScrollRect in step in both directions, with the slider value inverted
 * relative to the normalized scroll position. Two flags stop each update from bouncing back
 * through the other component's change event.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollViewSliderLink : MonoBehaviour
{
    [Header("关联的UI组件")]
    [Tooltip("需要联动的滚动条Slider")]
    public Slider scrollSlider;
    [Tooltip("需要联动的滚动视图（默认取当前物体的ScrollRect）")]
    public ScrollRect targetScrollView;

    [Header("滚动设置")]
    [Tooltip("是否为水平滚动（false=垂直滚动）")]
    public bool isHorizontalScroll;

    /// <summary>
    /// Set while one side is being written, so the change event that write raises on the other side
    /// is ignored.
    /// </summary>
    private bool isUpdatingFromScrollView = false;
    private bool isUpdatingFromSlider = false;

    void Awake()
    {
        // 自动获取ScrollRect（无需手动赋值）
        if (targetScrollView == null)
        {
            targetScrollView = GetComponent<ScrollRect>();
        }

        // 检查关键组件是否赋值
        if (scrollSlider == null || targetScrollView == null)
        {
            Debug.LogError("请为脚本正确赋值ScrollSlider和TargetScrollView组件！", this);
            // Returning here also skips RegisterEvents, so neither component gets linked.
            enabled = false;
            return;
        }

        RegisterEvents(); // 注册事件
    }

    private void RegisterEvents()
    {
        targetScrollView.onValueChanged.AddListener(OnScrollViewValueChanged);
        scrollSlider.onValueChanged.AddListener(OnSliderValueChanged);
    }

    private void OnScrollViewValueChanged(Vector2 scrollPos)
    {
        if (isUpdatingFromSlider) return;
        isUpdatingFromScrollView = true;

        // 垂直方向：Y轴normalizedPosition（0~1，0是底部，1是顶部）
        // 反转为0~1的Slider值（0是顶部，1是底部）
        float scrollValue = isHorizontalScroll ? scrollPos.x : scrollPos.y;
        // For example, a vertical position of 0.25 gives a slider value of 0.75; horizontal
        // positions are inverted the same way, so the left edge maps to 1.
        scrollSlider.value = 1 - scrollValue;

        isUpdatingFromScrollView = false;
    }

    private void OnSliderValueChanged(float sliderValue)
    {
        if (isUpdatingFromScrollView) return;
        isUpdatingFromSlider = true;

        // 将反转后的值转换为ScrollRect需要的0~1范围
        float normalizedPos = 1 - sliderValue;

        if (isHorizontalScroll)
        {
            targetScrollView.horizontalNormalizedPosition = normalizedPos;
        }
        else
        {
            targetScrollView.verticalNormalizedPosition = normalizedPos;
        }

        isUpdatingFromSlider = false;
    }

    /// <summary>
    /// Pushes the current scroll position to the slider without waiting for a scroll event.
    /// </summary>
    public void RefreshLinkState()
    {
        OnScrollViewValueChanged(targetScrollView.normalizedPosition);
    }

    private void OnDestroy()
    {
        // 避免内存泄漏
        if (targetScrollView != null)
        {
            // The null checks cover components that were never assigned or have already been
            // destroyed.
            targetScrollView.onValueChanged.RemoveListener(OnScrollViewValueChanged);
        }
        if (scrollSlider != null)
        {
            scrollSlider.onValueChanged.RemoveListener(OnSliderValueChanged);
        }
    }
}
