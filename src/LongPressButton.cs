/*
 * Turns left-button pointer events into click and long-press events. A press starts a timer, and
 * Update reports progress each frame until pressDuration is reached, then raises
 * onLongPressFinished once. A release raises onClick only if the hold never completed. Leaving the
 * button or disabling it resets the press state, and interactable gates Update and every pointer
 * handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class LongPressButton
    : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    [Header("长按设定")]
    [Tooltip("长按所需时间（秒）")]
    public float pressDuration = 1.0f;

    public bool interactable = true;

    [Header("事件绑定")]
    public UnityEvent<float> onLongPress = new UnityEvent<float>(); //长按中
    public UnityEvent onClick = new UnityEvent(); //短按
    public UnityEvent onLongPressStart = new UnityEvent(); //开始长按
    public UnityEvent onLongPressFinished = new UnityEvent(); //完成长按
    public UnityEvent onLongPressEnd = new UnityEvent(); //结束长按
    public UnityEvent onPointerEnter = new UnityEvent(); //进入范围
    public UnityEvent onPointerExit = new UnityEvent(); //退出范围

    private bool isPointerDown = false; // 鼠标是否按下
    private bool longPressTriggered = false; // 长按事件是否触发
    private float pointerDownTime;
    private float _eclipsedTime;

    private void Update()
    {
        if (!interactable)
        {
            return;
        }

        // 长按逻辑
        if (isPointerDown && !longPressTriggered)
        {
            _eclipsedTime = Time.time - pointerDownTime;
            // Reports hold progress each frame as a fraction of pressDuration: with a 1 s
            // duration, 0.5 s held gives 0.5. On the finishing frame the value can pass slightly
            // above 1.
            onLongPress?.Invoke(_eclipsedTime / pressDuration);
            if (_eclipsedTime >= pressDuration)
            {
                longPressTriggered = true;
                onLongPressFinished?.Invoke();
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!interactable)
        {
            return;
        }

        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        isPointerDown = true;
        longPressTriggered = false;
        pointerDownTime = Time.time;

        onLongPressStart?.Invoke();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!interactable)
        {
            return;
        }

        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        // 如果长按未触发，则判定为短按
        if (!longPressTriggered && isPointerDown)
        {
            // A release counts as a click only if the press started on this button, was not
            // cleared by an exit, and never reached pressDuration.
            onClick?.Invoke(); // 短触发事件
        }

        // onLongPressEnd fires on every left release that gets this far, even when no press is
        // active.
        onLongPressEnd?.Invoke();
        // 重置状态
        isPointerDown = false;
        longPressTriggered = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!interactable)
        {
            return;
        }

        // 鼠标移出按钮时重置状态
        isPointerDown = false;
        longPressTriggered = false;
        onPointerExit?.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!interactable)
        {
            return;
        }

        onPointerEnter?.Invoke();
    }

    private void OnDisable()
    {
        // Disabling the object mid-press is treated as a short release, and this runs regardless
        // of interactable.
        if (!longPressTriggered && isPointerDown)
        {
            onClick?.Invoke(); // 短触发事件
            onLongPressEnd?.Invoke();
        }

        // 物体禁用时重置状态
        isPointerDown = false;
        longPressTriggered = false;
    }
}
