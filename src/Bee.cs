/*
 * Bee behaviour layered on AnimalBase, reusing the butterfly's Stay and Walk state classes.
 * Trigger events are first passed to the base class, then routed by drag state: while dragged and
 * in Stay they go to ButterflyStayState's dragging handlers, and while free and in Walk they go to
 * ButterflyWalkState. Touching a mushroom notifies it whatever the state. A click reverses
 * direction in flight or makes the bee take off from Stay. Dragging is allowed only in Stay, and
 * releasing away from an object sends the bee back to Walk.
 */
using UnityEngine;

public class Bee : AnimalBase
{
    public bool IsGround { get; private set; }


    protected override void OnTriggerExit2D(Collider2D collision)
    {
        // The base handling runs first, so anything it updates (such as IsInObject, if it does) is
        // already current when the state handlers run.
        base.OnTriggerExit2D(collision);

        // Without a state machine, only the base handling takes place.
        if (StateMachine == null) return;

        // ========== 区分拖拽状态和飞行状态 ==========
        if (IsDragging)
        {
            // 拖拽时：只在Stay状态处理停靠点检测
            if (StateMachine.currentStateType == StateMachineSystem.StateType.Stay)
            {
                // The state is looked up by type and then cast; if the registered Stay state is
                // some other class the cast gives null and the event is dropped.
                StateMachineSystem.StateBase currentState = StateMachine.GetState(StateMachineSystem.StateType.Stay);
                if (currentState != null)
                {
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

        // This check comes before the state-machine guard, so mushrooms react whether the bee is
        // dragged, flying or has no state machine.
        MushRoom room = collision.GetComponent<MushRoom>();
        if (room != null)
        {
            room.OnAnimalTriggerClickMushroom();
        }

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
            // Only Walk and Stay react to clicks; any other state ignores them.
            switch (StateMachine.currentStateType)
            {
                case StateMachineSystem.StateType.Walk:
                    // 翻转飞行方向
                    StateMachineSystem.StateBase state = StateMachine.GetState(StateMachineSystem.StateType.Walk);
                    if (state != null)
                    {
                        StateMachineSystem.ButterflyWalkState walkState = state as StateMachineSystem.ButterflyWalkState;
                        if (walkState != null)
                        {
                            walkState.ToggleFlightDirection();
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
        // Limits dragging to a resting bee, which is also the state in which the dragging trigger
        // handlers above are used.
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
