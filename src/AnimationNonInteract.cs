using System.Collections.Generic;
using UnityEngine;

// 动画交互类，管理蘑菇加载后的动画播放和还原
[CreateAssetMenu(menuName = "ScriptObject/MushRoomInteracts/AnimationNonInteract")]
public class AnimationNonInteract : IMushroomInteract
{
    // 包含重定向后 Animator 后动画控制器的引用
    public RuntimeAnimatorController controller;
    // 用于存储每个蘑菇实例运行时数据的字典
    private readonly Dictionary<GameObject, MushroomRuntimeData> runtimeDataMap = new();
    // 存储蘑菇运行时数据的类
    private class MushroomRuntimeData
    {
        // 蘑菇的动画器引用
        public Animator animator;
        // 蘑菇原始的动画器运行时控制器
        public RuntimeAnimatorController originalController;
        // 动画器运行时覆盖控制器
        public AnimatorOverrideController overrideController;
    }

    // 加载蘑菇时执行，初始化蘑菇的动画器和动画控制器
    public override void OnLoadInteract(GameObject mushroomInstance)
    {
        // 创建蘑菇运行时数据对象
        var data = new MushroomRuntimeData();
        // 获取蘑菇实例上的动画器组件，用于后续控制动画播放
        data.animator = mushroomInstance.GetComponent<Animator>();
        // 保存蘑菇实例原始的动画控制器
        data.originalController = data.animator.runtimeAnimatorController;
        // 基于公共的动画控制器创建覆盖控制器
        data.overrideController = new AnimatorOverrideController(controller);
        // 将蘑菇实例的动画器运行时控制器替换为覆盖控制器
        data.animator.runtimeAnimatorController = data.overrideController;
        // 启用蘑菇动画器，使动画可以正常播放
        data.animator.enabled = true;
        // 将蘑菇实例与它的运行时数据关联起来
        runtimeDataMap[mushroomInstance] = data;
    }

    // 蘑菇被点击时执行的操作
    public override void ExecuteEffect(GameObject mushroomInstance)
    {

    }

    // 蘑菇离开时执行，恢复蘑菇的动画和状态
    public override void OnMushroomRelease(GameObject mushroomInstance)
    {
        // 尝试从字典中获取该蘑菇实例对应的运行时数据
        if (runtimeDataMap.TryGetValue(mushroomInstance, out var data))
        {
            // 恢复蘑菇实例的原始动画器控制器
            data.animator.runtimeAnimatorController = data.originalController;
            // 从字典中移除该蘑菇实例的运行时数据
            runtimeDataMap.Remove(mushroomInstance);
        }
    }
}
