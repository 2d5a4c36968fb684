/*
 * Base contract for per-growth-stage mushroom behaviours stored as assets. A single asset is
 * shared by every mushroom that uses it, so implementations keep per-instance state keyed by the
 * GameObject and clean it up on release.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class IMushroomInteract : ScriptableObject
{
    /// <summary>
    /// Hashed once and shared by all subclasses for triggering the "interact" animator parameter.
    /// </summary>
    protected static readonly int Interact = Animator.StringToHash("interact");
    public InteractEnum interactEnum;
    /// <summary>
    /// 蘑菇加载 初始化每个蘑菇不同的数据
    /// </summary>
    /// <param name="mushroomInstance"></param>
    public abstract void OnLoadInteract(GameObject mushroomInstance);
    /// <summary>
    /// 执行交互效果
    /// </summary>
    /// <param name="mushroomInstance"></param>
    public abstract void ExecuteEffect(GameObject mushroomInstance);
    
    /// <summary>
    /// Counterpart to OnLoadInteract: undoes whatever that instance set up.
    /// </summary>
    public abstract void OnMushroomRelease(GameObject mushroomInstance);
}
