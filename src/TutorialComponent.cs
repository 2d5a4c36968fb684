using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 附加到教程目标对象上的组件，用于检测指定动作完成并通知TutorialManager。
/// 该组件会在需要时动态添加到目标对象上（根据TutorialStep.targetType）。
/// </summary>
public class TutorialComponent : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Lives on the target object and reports that the step's required action happened.
    /// </summary>
    private TutorialStep currentStep;
    private System.Action onComplete;
    private bool isActive;

    /// <summary>
    /// 初始化教程组件监听，仅绑定配置的目标动作
    /// </summary>
    /// <param name="step">当前教程步骤</param>
    /// <param name="completeCallback">完成时调用的回调</param>
    public void Setup(TutorialStep step, System.Action completeCallback)
    {
        currentStep = step;
        onComplete = completeCallback;
        isActive = true;
    }

    public void TriggerCustomComplete()
    {
        // Fires the step's custom event, whose handler in the manager moves to the next step.
        if (isActive && currentStep.requiredAction == TutorialAction.Custom)
        {
            isActive = false;
            currentStep.InvokeCustomComplete();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Only LeftClick is detected here; RightClick and MouseOver are never checked.
        if (isActive && currentStep.requiredAction == TutorialAction.LeftClick)
        {
            Complete();
        }
    }

    /// <summary>
    /// 触发完成回调
    /// </summary>
    public void Complete()
    {
        // Cleared before the callback, which may set this component up for the next step.
        isActive = false;
        onComplete?.Invoke();
    }

    /// <summary>
    /// 手动触发完成（用于自定义动作）
    /// </summary>
    public void ManualComplete()
    {
        Complete();
    }

    private void OnDisable()
    {
        // 清理回调引用
        onComplete = null;
        isActive = false;
    }
}
