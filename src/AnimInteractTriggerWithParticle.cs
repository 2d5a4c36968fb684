/*
 * At load, wraps the controller in a per-mushroom override and spawns a particle copy parented to
 * the mushroom, placed at the offset scaled by the current scale. When isApplySceneColor is set,
 * the copy is also registered with Garden and tinted with the garden mask color. A click sets
 * Interact, forces Update(0) so the transition can begin this frame, then plays the particles only
 * if layer 0's current clip, or its next clip during a transition, is named targetAnimClipName.
 * Release undoes this: it unregisters under the same flag, restores the controller, destroys the
 * particle object and removes the entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 触发器控制动画交互类
[CreateAssetMenu(menuName = "ScriptObject/MushRoomInteracts/AnimInteractTriggerWithParticle")]
public class AnimInteractTriggerWithParticle : IMushroomInteract
{
    // 是否让特效跟随场景遮罩颜色的标记
    public bool isApplySceneColor;
    // 创建用于播放动画蘑菇上特效的位置坐标
    public Vector3 offsetPos;
    // 包含重定向后 Animator 后动画控制器的引用
    public RuntimeAnimatorController controller;
    // 保存需要创建的特效实例的引用
    public ParticleSystem particleSystem;
    // 配置目标动画剪辑名称
    public string targetAnimClipName = "targetClipName";
    // 用于存储每个蘑菇实例运行时数据的字典
    private readonly Dictionary<GameObject, MushroomRuntimeData> runtimeDataMap = new();
    // 存储蘑菇运行时数据的类
    private class MushroomRuntimeData
    {
        // 蘑菇的动画器引用
        public Animator animator;
        // 蘑菇原始的动画器控制器
        public RuntimeAnimatorController originalController;
        // 动画器运行时覆盖控制器
        public AnimatorOverrideController overrideController;
        // 创建后的非全局化局部变化粒子特效
        public ParticleSystem particleSystem;
    }

    // 加载蘑菇时执行，初始化蘑菇的动画器、动画控制器和粒子特效
    public override void OnLoadInteract(GameObject mushroomInstance)
    {
        // 创建蘑菇运行时数据对象
        var data = new MushroomRuntimeData();
        // 获取蘑菇实例上的动画器组件，用于后续控制动画播放
        data.animator = mushroomInstance.GetComponent<Animator>();
        // 保存蘑菇实例原始的动画控制器
        data.originalController = data.animator.runtimeAnimatorController;
        // 将之前定义的组件先创建为之后特效效果可用的临时组件，
        // 目的是因为之前的组件是公共组件，若该组件当前环境一旦关闭，前后动画器的状态就会被重置
        // 因为动画器里的所有数据都会因为只引用公共组件，被不停地重置
        data.overrideController = new AnimatorOverrideController(controller);
        // 将蘑菇实例的动画器运行时控制器替换为覆盖控制器，已包含公共的动画控制器，
        // 而不会反复读取公共覆盖控制器自己特有的参数
        data.animator.runtimeAnimatorController = data.overrideController;
        // 启用蘑菇动画器，使动画可以正常播放
        data.animator.enabled = true;

        // 实例化特效预制体，使其位置与蘑菇位置相符并叠加偏移
        var tempParticle = UnityEngine.Object.Instantiate(particleSystem.gameObject,
            mushroomInstance.transform.position + offsetPos * GameObjectScaleControl.CurrentScale, Quaternion.identity,
            mushroomInstance.transform);
        // 获取实例化后对象的粒子特效组件
        data.particleSystem = tempParticle.GetComponent<ParticleSystem>();
        // 如果开放一键联动日夜的参数配置，则添加更换主题的特效组件，否则不添加
        if (isApplySceneColor)
        {
            // Registered only under isApplySceneColor, and OnMushroomRelease removes it under the
            // same flag.
            MonoSingleton<Garden>.Instance.otherParticleSystemsInScene.Add(data.particleSystem);
            // 并设置特效颜色和当前园子的遮罩颜色一致
            ParticleSystem.MainModule main = data.particleSystem.main;
            // Assigning through the local MainModule copy still changes the particle system,
            // because Unity's modules forward to the underlying system.
            main.startColor = MonoSingleton<Garden>.Instance.gardenMaskColor;
        }


        // 将蘑菇实例与它的运行时数据关联起来
        runtimeDataMap[mushroomInstance] = data;
    }

    // 蘑菇被点击时执行的操作
    public override void ExecuteEffect(GameObject mushroomInstance)
    {
        // 尝试从字典中获取该蘑菇实例对应的运行时数据
        if (runtimeDataMap.TryGetValue(mushroomInstance, out var data))
        {
            // 通过动画器播放动画器传递的触发参数，安全地避免硬编码
            data.animator.SetTrigger(Interact);
            // 在本帧立即更新 Animator，避免 SetTrigger 还没进入过渡状态
            data.animator.Update(0f);
            // 安全播放特效（空引用则不做），当目标动画播放时开始播放粒子特效
            if (IsTargetClip(data.animator, targetAnimClipName))
            {
                // Reached only when the click has put layer 0 in, or on its way to, the target
                // clip; other states leave the particles idle.
                data.particleSystem?.Play();
            }
        }
    }

    /// <summary>
    /// Returns true when a clip named clipName is in layer 0's current clips, or in its next clips
    /// while a transition runs. Example: after Update(0) an Idle→Jump blend reports Idle as current
    /// and Jump as next, so "Jump" matches on the second check.
    /// </summary>
    private static bool IsTargetClip(Animator animator, string clipName)
    {
        // May hold several entries when the state is a blend tree, so every entry is checked.
        var currentClips = animator.GetCurrentAnimatorClipInfo(0);
        if (ContainsClip(currentClips, clipName))
        {
            return true;
        }

        // 部分控制器当前为过渡状态时，当前动画信息不会包含目标动画。
        // 补充检查下一状态。
        return animator.IsInTransition(0) && ContainsClip(animator.GetNextAnimatorClipInfo(0), clipName);
    }

    /// <summary>
    /// Linear scan with an ordinal, case-sensitive compare, so "jump" does not match "Jump".
    /// Entries with a null clip are skipped, and an empty array gives false.
    /// </summary>
    private static bool ContainsClip(AnimatorClipInfo[] clipInfos, string clipName)
    {
        for (int i = 0; i < clipInfos.Length; i++)
        {
            AnimationClip clip = clipInfos[i].clip;
            if (clip != null && string.Equals(clip.name, clipName, StringComparison.Ordinal))
            {
                return true;
            }
        }

        return false;
    }

    // 蘑菇离开时执行，恢复蘑菇的动画和状态
    public override void OnMushroomRelease(GameObject mushroomInstance)
    {
        // 尝试从字典中获取该蘑菇实例对应的运行时数据
        if (runtimeDataMap.TryGetValue(mushroomInstance, out var data))
        {
            if (isApplySceneColor)
            {
                // Removed from Garden's list before the object is destroyed below, so the list
                // keeps no entry for it.
                MonoSingleton<Garden>.Instance.otherParticleSystemsInScene.Remove(data.particleSystem);
            }
            // 恢复蘑菇实例的原始动画器控制器
            data.animator.runtimeAnimatorController = data.originalController;
            // 销毁蘑菇实例对应的特效实例
            UnityEngine.Object.Destroy(data.particleSystem.gameObject);
            // 从字典中移除该蘑菇实例的运行时数据
            runtimeDataMap.Remove(mushroomInstance);
        }
    }
}
