using System.Collections.Generic;
using UnityEngine;

// 布尔值控制动画交互类
[CreateAssetMenu(menuName = "ScriptObject/MushRoomInteracts/AnimInteractBool")]
public class AnimInteractBool : IMushroomInteract
{
    //包含重定向后Animator后动画控制器的引用
    public RuntimeAnimatorController controller;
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
            //如果蘑菇正在播放动画
            if (data.isAnimated)
            {
                //通过动画器设置布尔参数为false，用来停止动画播放，使用统一的常量避免硬编码字符串带来的拼写错误些
                data.animator.SetBool(Interact, false);
                //将蘑菇标记为未处于播放动画状态
                data.isAnimated = false;
            }
            else
            {
                //通过动画器设置布尔参数为true，使动画切换到相应的播放状态
                data.animator.SetBool(Interact, true);
                //将蘑菇标记为正在播放动画
                data.isAnimated = true;
            }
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
