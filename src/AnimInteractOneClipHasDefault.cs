/*
 * At load, wraps the shared controller in a per-mushroom override controller, and restores the
 * original controller on release. Each click jumps layer 0 to the state named "InteractClip" and
 * plays it from the start, whatever state was running before. What follows that state is decided
 * by the controller's own transitions. The name hash is computed once for each asset instance and
 * reused on every click.
 */
using System.Collections.Generic;
using UnityEngine;

// 播放交互动画片段的交互类
[CreateAssetMenu(menuName = "ScriptObject/MushRoomInteracts/AnimInteractOneClipHasDefault")]
public class AnimInteractOneClipHasDefault : IMushroomInteract
{
    //包含重定向后Animator后动画控制器的引用
    public RuntimeAnimatorController controller;
    //设置交互动画
    private int secondAnimHash = Animator.StringToHash("InteractClip");
    //用于存储每个蘑菇实例运行时数据的字典
    private Dictionary<GameObject, MushroomRuntimeData> runtimeDataMap = new();
    //存储蘑菇运行时数据的类
    class MushroomRuntimeData
    {
        //标记内部是否为动态状态
        public bool isAnimated;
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
        var data = new MushroomRuntimeData();
        //获取蘑菇实例上的动画器组件，用于后续控制动画播放
        data.animator = mushroomInstance.GetComponent<Animator>();
        //保存蘑菇实例原始的动画控制器
        data.originalController = data.animator.runtimeAnimatorController;
        //将之前定义的组件先创建为之后特效效果可用的临时组件，目的是因为之前的组件是公共组件，若该组件当前环境一旦关闭，而蘑菇回到空闲状态，组件状态就会被重置
        //因为动画器里的所有数据都会因为只引用公共组件，被不停地重置
        data.overrideController = new AnimatorOverrideController(controller);
        //将蘑菇实例的动画器运行时控制器替换为覆盖控制器，已包含公共的动画控制器，而不会反复读取公共覆盖控制器自己特有的参数
        data.animator.runtimeAnimatorController = data.overrideController;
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
            // Layer 0, normalized time 0: repeated clicks restart the InteractClip state from its
            // first frame instead of continuing it. The controller must have a layer-0 state with
            // that name.
            data.animator.Play(secondAnimHash,0,0);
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
