/*
 * Butterfly behaviour on AnimalBase: trigger events are passed to the base class and then to
 * ButterflyStayState while dragged in Stay, or to ButterflyWalkState while flying in Walk. Unlike
 * Bee and Bird, it does not notify mushrooms. Clicks reverse flight direction or lift it out of
 * Stay, dragging is allowed only in Stay, and releasing it away from an object returns it to
 * flight.
 */
using UnityEngine;

public class Butterfly : AnimalBase
{
    protected override void OnTriggerExit2D(Collider2D collision)
    {
        base.OnTriggerExit2D(collision);

        // Base handling still runs when there is no state machine; only the routing below is
        // skipped.
        if (StateMachine == null) return;

        // ========== 区分拖拽状态和飞行状态 ==========
        if (IsDragging)
        {
            // 拖拽时：只在Stay状态处理停靠点检测
            if (StateMachine.currentStateType == StateMachineSystem.StateType.Stay)
            {
                StateMachineSystem.StateBase currentState = StateMachine.GetState(StateMachineSystem.StateType.Stay);
                if (currentState != null)
                {
                    // The cast to ButterflyStayState filters out any other Stay state class, which
                    // then gets no dragging exit call.
                    StateMachineSystem.ButterflyStayState butterflyStayState = currentState as StateMachineSystem.ButterflyStayState;
                    if (butterflyStayState != null)
                    {
                        // 拖拽时的停靠点检测
                        butterflyStayState.OnDraggingTriggerExit2D(collision);
                    }
                }
            }
        }
        else
        {
            // 飞行时：在Walk状态处理碰撞检测（靠近停靠点时开始减速）
            if (StateMachine.currentStateType == StateMachineSystem.StateType.Walk)
            {
                StateMachineSystem.StateBase currentState = StateMachine.GetState(StateMachineSystem.StateType.Walk);
                if (currentState != null)
                {
                    StateMachineSystem.ButterflyWalkState butterflyState = currentState as StateMachineSystem.ButterflyWalkState;
                    if (butterflyState != null)
                    {
                        butterflyState.OnTriggerExit2D(collision);
                    }
                }
            }
        }
    }

    protected override void OnTriggerEnter2D(Collider2D collision)
    {
        base.OnTriggerEnter2D(collision);

        // Entering a trigger has no effect outside the Stay-while-dragged and Walk-while-free
        // cases.
        if (StateMachine == null) return;

        // ========== 区分拖拽状态和飞行状态 ==========
        if (IsDragging)
        {
            // 拖拽时：只在Stay状态处理停靠点检测
            if (StateMachine.currentStateType == StateMachineSystem.StateType.Stay)
            {
                StateMachineSystem.StateBase currentState = StateMachine.GetState(StateMachineSystem.StateType.Stay);
                if (currentState != null)
                {
                    StateMachineSystem.ButterflyStayState butterflyStayState = currentState as StateMachineSystem.ButterflyStayState;
                    if (butterflyStayState != null)
                    {
                        // 拖拽时的停靠点检测
                        butterflyStayState.OnDraggingTriggerEnter2D(collision);
                        // Ends handling once the dragging handler has run.
                        return;
                    }
                }
            }
        }
        else
        {
            // 飞行时：在Walk状态处理碰撞检测（靠近停靠点时开始减速）
            if (StateMachine.currentStateType == StateMachineSystem.StateType.Walk)
            {
                StateMachineSystem.StateBase currentState = StateMachine.GetState(StateMachineSystem.StateType.Walk);
                if (currentState != null)
                {
                    StateMachineSystem.ButterflyWalkState butterflyState = currentState as StateMachineSystem.ButterflyWalkState;
                    if (butterflyState != null)
                    {
                        butterflyState.OnTriggerEnter2D(collision);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 动物被点击
    /// </summary>
    public override void OnMouse_Down()
    {
        if (StateMachine != null)
        {
            // A click in any state other than Walk or Stay is ignored.
            switch (StateMachine.currentStateType)
            {
                case StateMachineSystem.StateType.Walk:
                    // 翻转飞行方向
                    StateMachineSystem.StateBase state = StateMachine.GetState(StateMachineSystem.StateType.Walk);
                    if (state != null)
                    {
                        StateMachineSystem.ButterflyWalkState butterflyState = state as StateMachineSystem.ButterflyWalkState;
                        if (butterflyState != null)
                        {
                            butterflyState.ToggleFlightDirection();
                        }
                    }
                    break;

                case StateMachineSystem.StateType.Stay:
                    // 停留状态：强制进入飞行状态
                    StateMachine.SetState(StateMachineSystem.StateType.Walk);
                    break;
            }
        }
    }

    public override bool CanDrag()
    {
        // Only a resting butterfly can be dragged, so the dragging handlers above run only in
        // Stay.
        return StateMachine != null && StateMachine.currentStateType == StateMachineSystem.StateType.Stay;
    }

    public override void OnDragEnd()
    {
        // 拖拽结束后如果不在摆件上，恢复飞行
        if (StateMachine != null && !IsInObject)
        {
            StateMachine.SetState(StateMachineSystem.StateType.Walk);
        }
    }
}
