/*
 * Gives each mushroom its own AnimatorOverrideController, built from the shared controller at
 * load, and puts the original controller back on release. Clicks drive the Interact bool. When
 * playTime is above 0.01, every click sets the bool to true and starts that mushroom's timer,
 * whose callback AutoStopAnimation sets it back to false. Otherwise each click toggles the bool.
 * All per-mushroom state lives in runtimeDataMap, keyed by the instance and shared by every
 * mushroom using this asset. OnLoadInteract must run first, because clicks and releases on an
 * unregistered instance do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

// 布尔值控制动画交互类
[CreateAssetMenu(menuName = "ScriptObject/MushRoomInteracts/AnimInteractBoolPlayTime")]
public class AnimInteractBoolPlayTime : IMushroomInteract
{
    //包含重定向后Animator后动画控制器的引用
    public RuntimeAnimatorController controller;

    //包含动画播放时间
    public float playTime;

    //用于存储每个蘑菇实例运行时数据的字典
    private Dictionary<GameObject, MushroomRuntimeData> runtimeDataMap = new();
    //存储蘑菇运行时数据的类
    public class MushroomRuntimeData
    {
        /// <summary>
        /// Per-mushroom timer. When a click starts it, it is handed playTime, this data object and
        /// AutoStopAnimation, so the stop only affects this mushroom.
        /// </summary>
        public TimeAsync timer;
        //标记内部是否为动态状态
        public bool isAnimated;
        //蘑菇的动画器引用
        public Animator animator;
        //蘑菇原始的动画器控制器
        public RuntimeAnimatorController originalController;
        //动画器运行时覆盖控制器
        public AnimatorOverrideController overrideController;
    }

    //加载蘑菇时执行，初始化蘑菇的动画器和动画控制器
    public override void OnLoadInteract(GameObject mushroomInstance)
    {
        //创建蘑菇运行时数据对象
        var data = new MushroomRuntimeData();
        // Created at load so that ExecuteEffect and OnMushroomRelease can use the timer without a
        // null check.
        data.timer = new();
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
            //如果设定了动画播放时间，则播放动画并在计时结束后自动停止
            if (playTime > 0.01f)
            {
                //通过动画器设置布尔参数为true，用来开始动画播放，使用统一的常量避免硬编码字符串带来的拼写错误
                data.animator.SetBool(Interact, true);
                //将蘑菇标记为播放动画
                data.isAnimated = true;
                // For example, with playTime 2 the bool goes true now and AutoStopAnimation is
                // given to the timer to clear it later. A click while the animation is already
                // playing sets true and starts the timer again rather than stopping it.
                data.timer.StartTimeAsync(playTime, data, AutoStopAnimation);
                // Returning here keeps the timed mode from falling through into the toggle branch
                // below.
                return;
            }
            //如果蘑菇正在播放动画
            if (data.isAnimated)
            {
                //通过动画器设置布尔参数为false，用来停止动画播放
                data.animator.SetBool(Interact, false);
                //将蘑菇标记为未播放动画状态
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

    //自动停止动画的操作
    void AutoStopAnimation(MushroomRuntimeData data)
    {
        //如果蘑菇的动画达到设定的停止时间，将动画器的布尔参数设为false，停止动画播放
        data.animator.SetBool(Interact, false);
        //将蘑菇标记为未播放动画状态
        data.isAnimated = false;
    }

    //蘑菇离开时执行，恢复蘑菇的动画和状态
    public override void OnMushroomRelease(GameObject mushroomInstance)
    {
        //尝试从字典中获取该蘑菇实例对应的运行时数据
        if (runtimeDataMap.TryGetValue(mushroomInstance, out var data))
        {
            //恢复蘑菇实例的原始动画器控制器
            data.animator.runtimeAnimatorController = data.originalController;
            // Stops any pending countdown before the data leaves the map, so AutoStopAnimation is
            // not left waiting on a released mushroom.
            data.timer.Stop();
            //从字典中移除该蘑菇实例的运行时数据
            runtimeDataMap.Remove(mushroomInstance);
        }
    }
}
