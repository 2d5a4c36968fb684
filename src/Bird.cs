/*
 * Bird behaviour on AnimalBase, built like Bee but with its own Walk state for entering triggers
 * and for clicks. While dragged in Stay, both trigger events go to ButterflyStayState's dragging
 * handlers. While free in Walk, enter events go to BirdWalkState and exit events go to the Walk
 * state only when it is a ButterflyWalkState. A click flips BirdWalkState's direction or forces
 * Stay into Walk; dragging needs Stay, and release off an object returns to Walk.
 */
using UnityEngine;

public class Bird : AnimalBase
{
    protected override void OnTriggerExit2D(Collider2D collision)
    {
        base.OnTriggerExit2D(collision);

        // Base trigger handling has already run, so returning here skips only the state routing.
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
                    // Exit events reach the Walk state only if it is a ButterflyWalkState; any
                    // other Walk state class receives no exit call.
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

        // Mushrooms are notified before the state checks, in every state and even without a state
        // machine.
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
                    // Enter events in flight are handled by BirdWalkState; if the Walk state is
                    // another class, the cast fails and nothing is forwarded.
                    StateMachineSystem.BirdWalkState birdState = currentState as StateMachineSystem.BirdWalkState;
                    if (birdState != null)
                    {
                        birdState.OnTriggerEnter2D(collision);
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
            // States other than Walk and Stay leave the click with no effect.
            switch (StateMachine.currentStateType)
            {
                case StateMachineSystem.StateType.Walk:
                    // 翻转飞行方向
                    StateMachineSystem.StateBase state = StateMachine.GetState(StateMachineSystem.StateType.Walk);
                    if (state != null)
                    {
                        // The direction toggle goes through BirdWalkState, matching the class used
                        // for enter events above.
                        StateMachineSystem.BirdWalkState birdState = state as StateMachineSystem.BirdWalkState;
                        if (birdState != null)
                        {
                            birdState.ToggleFlightDirection();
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
        // Only a resting bird can be picked up.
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
