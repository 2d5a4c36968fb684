/*
 * Ground-bound frog on AnimalBase that collects coins and pokes mushroom mounds on contact, plays
 * an interaction on click, and drops to the ground after a drag. Clicks start the Interact_Enter,
 * Interact_Idle, Interact_Exit sequence unless it is already running, and play one of two sounds
 * after a 0.5 second delay. Dragging is allowed only in Idle. Release starts a coroutine that
 * raycasts down onto the MainGround layer and lowers the frog at fallSpeed units per second until
 * it reaches the hit point.
 */
using System.Collections;
using UnityEngine;

public class Frog : AnimalBase
{
    /// <summary>
    /// Units per second in the fall coroutine; with 2 and a 0.02 s frame the frog drops 0.04 units
    /// per frame.
    /// </summary>
    public float fallSpeed = 2f;
    [Header("Sound Settings")]
    public string interactEnterSoundName = "FrogInteractEnter";
    public string interactEnterSoundName2 = "FrogInteractEnter2";


    protected override void OnTriggerEnter2D(Collider2D collision)
    {
        // The base OnTriggerEnter2D is not called, so this override replaces the inherited enter
        // handling entirely.
        Coin coin = collision.GetComponent<Coin>();
        if (coin != null)
        {
            coin.OnPickCoins(false);
        }

        // 用青蛙尝试触发蘑菇
        MushRoom mushRoom = collision.GetComponent<MushRoom>();
        if (mushRoom != null)
        {
            mushRoom.OnAnimalTriggerClickMound();
        }
    }

    public override void OnMouse_Down()
    {
        // The base click handling runs first, whatever the current state.
        base.OnMouse_Down();
        if (StateMachine != null)
        {
            // 锁死状态：如果正在做进出动作，拒绝打断
            switch (StateMachine.currentStateType)
            {
                case StateMachineSystem.StateType.Interact_Enter:
                case StateMachineSystem.StateType.Interact_Idle:
                case StateMachineSystem.StateType.Interact_Exit:
                    // Clicks during any of the three interact states are ignored, so the sequence
                    // cannot be restarted halfway through.
                    break;
                default:
                    // 进入 Interact_Enter
                    StateMachine.SetState(StateMachineSystem.StateType.Interact_Enter);
                    // Random.value lies in [0, 1], so each sound is chosen about half the time.
                    if (Random.value > 0.5f)
                        MonoSingleton<AudioManager>.Instance.PlaySFXDelayed(interactEnterSoundName, 0.5f);
                    else
                        MonoSingleton<AudioManager>.Instance.PlaySFXDelayed(interactEnterSoundName2, 0.5f);
                    break;
            }
        }
    }

    public override bool CanDrag()
    {
        // 只有在Idle状态下才能拖拽
        return StateMachine != null && StateMachine.currentStateType == StateMachineSystem.StateType.Idle;
    }


    /// <summary>
    /// 拖拽结束时的自然下落坠落
    /// </summary>
    public override void OnDragEnd()
    {
        // StartCoroutine cannot run on an inactive GameObject, so the fall is skipped if the frog
        // was hidden during the drag.
        if (StateMachine != null && gameObject.activeInHierarchy)
        {
            StartCoroutine(FallToGroundCoroutine());
        }
    }

    private IEnumerator FallToGroundCoroutine()
    {
        // 从当前位置向下投射射线，找到第一个主要地面碰撞体
        int layerIndex = LayerMask.NameToLayer("MainGround");
        // NameToLayer returns -1 when no layer of that name exists; the frog then goes straight to
        // Interact_Exit without falling.
        if (layerIndex == -1)
        {
            StateMachine.SetState(StateMachineSystem.StateType.Interact_Exit);
            yield break;
        }

        // Turns the layer index into a single-bit mask; layer 8, for example, becomes 256.
        LayerMask mask = 1 << layerIndex;
        // The ray reaches only 10 units down; with no hit the frog stays where it was dropped and
        // its state is not changed.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, 10f, mask);
        if (hit.collider != null)
        {
            // The ray starts at the frog and points down, so the hit point is at or below it and
            // the loop runs only while the frog is above the ground.
            float targetY = hit.point.y;
            // 不修改Z轴
            while (transform.position.y > targetY)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y - fallSpeed * Time.deltaTime, transform.position.z);
                yield return null;
            }
            // The last frame's step can overshoot the target, so y is snapped exactly to the
            // ground point.
            transform.position = new Vector3(transform.position.x, targetY, transform.position.z);
        }
    }
}
