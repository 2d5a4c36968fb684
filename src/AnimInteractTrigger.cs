/*
 * Replaces each loaded mushroom's controller with its own AnimatorOverrideController. If the
 * configured controller is itself an override asset, a new override is built on that asset's base
 * controller and the asset's clip swaps are copied into it. This gives the mushroom the same clip
 * replacements without sharing the asset object. Otherwise the configured controller is wrapped
 * directly. A click fires the Interact trigger, and release restores the original controller and
 * drops the entry.
 */
using System.Collections.Generic;
using UnityEngine;

//触发器控制动画交互类
[CreateAssetMenu(menuName = "ScriptObject/MushRoomInteracts/AnimInteractTrigger")]
public class AnimInteractTrigger : IMushroomInteract
{
    //包含重定向后Animator后动画控制器的引用
    public RuntimeAnimatorController controller;
    //用于存储每个蘑菇实例运行时数据的字典
    private readonly Dictionary<GameObject, MushroomRuntimeData> runtimeDataMap = new();
    //存储蘑菇运行时数据的类
    private class MushroomRuntimeData
    {
        //蘑菇的动画器引用
        public Animator animator;
        //蘑菇原始的动画器运行时控制器
        public RuntimeAnimatorController originalController;
        //动画器运行时覆盖控制器
        public AnimatorOverrideController overrideController;
    }

    //加载蘑菇时执行，初始化蘑菇的动画器和动画控制器
    public override void OnLoadInteract(GameObject mushroomInstance)
    {
        //创建蘑菇运行时数据对象
        MushroomRuntimeData data = new();
        //获取蘑菇实例上的动画器组件，用于后续控制动画播放
        data.animator = mushroomInstance.GetComponent<Animator>();
        //保存蘑菇实例原始的动画控制器
        data.originalController = data.animator.runtimeAnimatorController;

        //判断传入的控制器是否为 AnimatorOverrideController，这一判定分支对易混淆的前置资产类型：
        //AnimatorOverrideController：现成的覆盖控制器资产（Project 里右键窗 Override 建的）；
        //直接传给实例的 overrideController，动画还会换成父控制器的版本，导致我们设定的动画覆盖失效
        if (controller is AnimatorOverrideController parentOverrideController)
        {
            //创建 Override Controller，将父级 Override Controller传入进去作为父级继续传递信息，让当前新生成的 Override Controller 继承其覆盖映射关系
            //一旦有传递父层控制器，后续设定的新内容将会覆盖当前父层控制器的信息
            data.overrideController = new AnimatorOverrideController(parentOverrideController.runtimeAnimatorController);

            //创建空列表，用来存储当前 Override 控制器的原始动画和其替换名称
            List<KeyValuePair<AnimationClip, AnimationClip>> overrides = new();
            //将父层待覆盖的值存储在列表中，使后续操作能覆盖之前定义的动画内容
            parentOverrideController.GetOverrides(overrides);
            //将新生成的 Override Controller 添加回原本父层的动画替换内容
            //这样该实例部署动画时才不会覆盖我们想要溯源的父层动画
            data.overrideController.ApplyOverrides(overrides);

            //将蘑菇实例的动画器运行时控制器替换为覆盖控制器
            data.animator.runtimeAnimatorController = data.overrideController;
        }
        //判断传入的控制器是否为 AnimatorController，这一判定分支对易混淆的前置资产类型：
        //AnimatorController：较原始的动画控制器资产（Project 里右键窗 Controller 建的，Unity 2022+叫 Animator Controller）
        else
        {
            //将之前定义的组件先创建为之后特效效果可用的临时组件，
            //目的是因为之前的组件是公共组件，若该组件当前环境一旦关闭，前后动画器的状态就会被重置
            //因为动画器里的所有数据都会因为只引用公共组件，被不停地重置
            data.overrideController = new AnimatorOverrideController(controller);

            //将蘑菇实例的动画器运行时控制器替换为覆盖控制器，已包含公共的动画控制器，而不会反复读取公共覆盖控制器自己特有的参数
            data.animator.runtimeAnimatorController = data.overrideController;
        }

        //启用蘑菇动画器，使动画可以正常播放
        data.animator.enabled = true;
        //将蘑菇实例与它的运行时数据关联起来
        runtimeDataMap[mushroomInstance] = data;
    }

    //蘑菇被点击时执行的操作
    public override void ExecuteEffect(GameObject mushroomInstance)
    {
        //尝试从字典中获取该蘑菇实例对应的运行时数据
        if (runtimeDataMap.TryGetValue(mushroomInstance, out var data))
        {
            // A trigger stays set until a transition consumes it, so several clicks before that
            // transition fires count as one.
            data.animator.SetTrigger(Interact);
        }
    }
    //蘑菇离开时执行，恢复蘑菇的动画和状态
    public override void OnMushroomRelease(GameObject mushroomInstance)
    {
        //尝试从字典中获取该蘑菇实例对应的运行时数据
        if (runtimeDataMap.TryGetValue(mushroomInstance, out var data))
        {
            //恢复蘑菇实例的原始动画器控制器
            data.animator.runtimeAnimatorController = data.originalController;
            //从字典中移除该蘑菇实例的运行时数据
            runtimeDataMap.Remove(mushroomInstance);
        }
    }
}
