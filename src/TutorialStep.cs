/*
 * Declares the tutorial's target kinds and action kinds, and the serializable step data configured
 * in the Inspector. The NonSerialized delegates and event are assigned from code at runtime and
 * read by TutorialManager.
 */
using System;
using UnityEngine;

public enum TutorialTargetType
{
    [Header("游戏对象")]
    GameObject,
    [Header("UI元素")]
    UIElement
}

public enum TutorialAction
{
    [Header("鼠标左键点击")]
    LeftClick,
    [Header("鼠标右键点击")]
    RightClick,
    [Header("鼠标移动到对象上")]
    MouseOver,
    [Header("自定义操作")]
    Custom
}


[Serializable]
public class TutorialStep
{
    
    [Header("基础配置")]
    public string animateName; // 教程动画名，对应箭头动画器中的状态
    public TutorialTargetType targetType;
    public GameObject targetGameObject;
    public RectTransform targetUIElement;
    
    [Header("交互设置")]
    public TutorialAction requiredAction; // 需要的动作
    public Vector2 arrowOffset;          // 箭头偏移
    
    [Header("文本配置")]
    public string hintText;              // 提示文本
    public Vector2 hintTextOffset;       // 文本位置偏移
    
    /// <summary>
    /// Read by TutorialManager in two ways: polled each frame to complete an active Custom step,
    /// and checked while advancing to skip any step it already reports done.
    /// </summary>
    [NonSerialized] public Func<bool> customCondition;  // 自定义动作条件
    [NonSerialized] public Action onTutorialFinished;           // 教程完成步骤时调用
    
    /// <summary>
    /// The field: target applies NonSerialized to the event's compiler-generated backing field,
    /// which holds the subscribers.
    /// </summary>
    [field: NonSerialized] public event Action onCustomComplete;
    [NonSerialized]public object customData;
    
    /// <summary>
    /// Raises the event, to which TutorialManager subscribes NextStep for Custom steps.
    /// </summary>
    public void InvokeCustomComplete() => onCustomComplete?.Invoke();
}
