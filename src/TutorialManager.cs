/*
 * Runs a list of TutorialSteps in order, with currentStep -1 meaning no tutorial is active. Setup
 * ends any running tutorial and stores the new list, and StartTutorial shows a step. Showing a
 * step spawns a fresh arrow under the tutorial canvas and attaches or reuses a TutorialComponent
 * on the step's target, whose completion callback calls NextStep. NextStep fires the step's
 * finished action, shows the OK animation at the arrow, skips later steps whose customCondition
 * already holds, then shows the next step or calls End. Update keeps the arrow on its target and
 * advances Custom steps once their condition becomes true.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class TutorialManager : MonoSingleton<TutorialManager>
{
    public GameObject arrowPrefab; // 箭头预制体
    [FormerlySerializedAs("finishedAnimationPrefab")]
    public RectTransform finishedOKAnimation;
    public Canvas tutorialCanvas;
    
    /// <summary>
    /// Replaced with a new instance on every step and set to null by End.
    /// </summary>
    public TutorialArrow arrow;
    private List<TutorialStep> steps = new List<TutorialStep>();
    /// <summary>
    /// -1 means no step is active; NextStep can push it to steps.Count just before End resets it.
    /// </summary>
    public int currentStep = -1;
    /// <summary>
    /// Receives the index after advancing and skipping, which equals steps.Count once the last step
    /// is done.
    /// </summary>
    public System.Action<int> onPerTutorialFinished;
    
    /// <summary>
    /// One component per target object, so a target shared by several steps is set up again rather
    /// than given a second component.
    /// </summary>
    private Dictionary<GameObject, TutorialComponent> targetComponents = new Dictionary<GameObject, TutorialComponent>();
    private void Start()
    {
        finishedOKAnimation.gameObject.SetActive(false);
        
    }

    /// <summary>
    /// 初始化教程系统
    /// </summary>
    /// <param name="tutorialSteps">教程步骤列表</param>
    public void Setup(List<TutorialStep> tutorialSteps)
    {
        // A running tutorial is ended first, so its arrow, target components and step events do
        // not act on the new list.
        End();
        steps = tutorialSteps;
        currentStep = -1;
    }

    /// <summary>
    /// 开始教程流程
    /// </summary>
    /// <param name="startStep">起始步骤（默认为0）</param>
    public void StartTutorial(int startStep = 0)
    {
        // An empty list starts nothing. An out-of-range startStep is stored, but ShowCurrentStep
        // then shows nothing.
        if (steps.Count > 0)
        {
            currentStep = startStep;
            ShowCurrentStep();
        }
    }
    
    private void ShowCurrentStep()
    {
        if (currentStep >= 0 && currentStep < steps.Count)
        {
            TutorialStep step = steps[currentStep];
            
            // 创建或更新引导箭头
            CreateArrow(step);
            
            // 附加目标组件检测动作
            AttachComponent(step);
        }
    }
    
    private void CreateArrow(TutorialStep step)
    {
        // 销毁旧箭头（如果有）
        if (arrow != null)
        {
            // Destroy takes effect at the end of the frame; the reference is overwritten just
            // below with the new arrow.
            Destroy(arrow.gameObject);
        }
        
        // 创建新箭头
        if (arrowPrefab != null)
        {
            GameObject arrowObj = Instantiate(arrowPrefab, tutorialCanvas.transform);
            arrow = arrowObj.GetComponent<TutorialArrow>();
            if (arrow != null)
            {
                arrow.SetTarget(step);
            }
        }
    }
    
    private void AttachComponent(TutorialStep step)
    {
        // 获取目标GameObject
        GameObject target = (step.targetType == TutorialTargetType.GameObject)
            ? step.targetGameObject
            : step.targetUIElement.gameObject;
            
        // Unity's null check also treats a destroyed target as null, so no component is attached
        // for it.
        if (target != null)
        {
            // 添加或获取教程组件
            TutorialComponent comp;
            
            // Reuses the component left on this target by an earlier step; End destroys them all.
            if (!targetComponents.TryGetValue(target, out comp))
            {
                comp = target.AddComponent<TutorialComponent>();
                targetComponents.Add(target, comp);
            }
            
            // 设置完成回调
            comp.Setup(step, () => NextStep());
            // Custom steps finish through the step's event, raised by
            // TutorialComponent.TriggerCustomComplete, as well as through the condition polled in
            // Update.
            if (step.requiredAction == TutorialAction.Custom)
            {
                // Added once however often the step is shown, and removed when the step ends
                // (NextStep, End).
                step.onCustomComplete -= NextStep;
                step.onCustomComplete += NextStep;
            }
            
        }
    }
    
    private void NextStep()
    {
        // Unsubscribed before currentStep changes, since afterwards the index points at a
        // different step.
        steps[currentStep].onCustomComplete -= NextStep;
        steps[currentStep].onTutorialFinished?.Invoke();
        finishedOKAnimation.gameObject.SetActive(true);
        // Uses the arrow's current position, so NextStep expects an arrow to exist.
        finishedOKAnimation.position = arrow.transform.position;
        currentStep++;

        // Steps whose condition already holds are skipped. Example: finishing step 0, step 1's
        // condition returns true and step 2 has none, so currentStep ends at 2.
        while (currentStep < steps.Count && steps[currentStep].customCondition != null &&
               steps[currentStep].customCondition.Invoke())
        {
            currentStep++; // 条件满足则跳过该步骤
        }
        
        onPerTutorialFinished?.Invoke(currentStep);
        // Past the last step the tutorial ends; otherwise the next step gets a new arrow and
        // component setup.
        if (currentStep < steps.Count)
        {
            ShowCurrentStep();
        }
        else
        {
            End();
        }
    }
    
    public void End()
    {
        // 销毁箭头
        if (arrow != null)
        {
            Destroy(arrow.gameObject);
            arrow = null;
        }
        
        // 清理目标组件
        foreach (var comp in targetComponents.Values)
        {
            if (comp != null)
            {
                // Destroying the components removes them from the targets, and clearing the map
                // below keeps the next tutorial from reusing destroyed entries.
                Destroy(comp);
            }
        }
        targetComponents.Clear();
        
        // Unhooks the active step's custom event before resetting the index, so a later raise of
        // that event cannot call NextStep.
        if (currentStep >= 0 && currentStep < steps.Count) steps[currentStep].onCustomComplete -= NextStep;
        currentStep = -1;
    }

    /// <summary>
    /// 每帧更新箭头位置（跟随目标）
    /// </summary>
    private void Update()
    {
        // 更新箭头位置
        if (arrow != null && currentStep >= 0 && currentStep < steps.Count)
        {
            arrow.UpdatePosition();
        }

        // 检查自定义动作条件
        if (currentStep >= 0 && currentStep < steps.Count)
        {
            TutorialStep step = steps[currentStep];
            // A Custom step with a condition completes on the first frame the condition returns
            // true.
            if (step.requiredAction == TutorialAction.Custom && step.customCondition != null)
            {
                if (step.customCondition.Invoke())
                {
                    NextStep();
                }
            }
        }
    }
}
