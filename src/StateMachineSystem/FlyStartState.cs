using UnityEngine;

namespace StateMachineSystem
{
    /// <summary>
    /// Fly start state - the take-off of a jump: over animationDuration the animal rises maxHeight
    /// and moves forwardDistance (to a random side, turned back if that lands outside the ground),
    /// keeping its start in the blackboard's flyInitialPosition for the fall of FlyEndState.
    /// </summary>
    public class FlyStartState : InteractEnterState
    {
        protected FlyStartStateSO stateConfig;

        private Vector3 startPosition;   // 起跳位置
        private float direction;         // 1 向右, -1 向左
        private float elapsedTime;

        public override void Initialize(StateMachine machine, StateSO config)
        {
            base.Initialize(machine, config);
            stateConfig = config as FlyStartStateSO;
        }

        /// <summary>
        /// Stays until the rise is over, then falls (Interact_Exit).
        /// </summary>
        public override StateType GetNextState()
        {
            return elapsedTime >= stateConfig.animationDuration ? StateType.Interact_Exit : StateType.Interact_Enter;
        }

        public override void Enter()
        {
            base.Enter();

            startPosition = stateMachine.transform.position;
            stateMachine.Blackboard.flyInitialPosition = startPosition;
            elapsedTime = 0f;

            direction = Random.value > 0.5f ? 1f : -1f;
            Vector2 xRange = MonoSingleton<AnimalManager>.Instance.GetGroundXRange();
            float landX = startPosition.x + direction * stateConfig.forwardDistance;
            if (landX < xRange.x || landX > xRange.y)
            {
                direction = -direction;
            }

            SpriteRenderer spriteRenderer = stateMachine.GetSpriteRenderer();
            if (spriteRenderer != null)
            {
                spriteRenderer.flipX = direction < 0;
            }
        }

        public override void Update()
        {
            base.Update();

            if (elapsedTime >= stateConfig.animationDuration)
            {
                return;
            }

            elapsedTime = Mathf.Min(elapsedTime + Time.deltaTime, stateConfig.animationDuration);
            float t = elapsedTime / stateConfig.animationDuration;
            // 向前匀速，向上减速升到最大高度
            stateMachine.transform.position = startPosition + new Vector3(
                direction * stateConfig.forwardDistance * t,
                stateConfig.maxHeight * Mathf.Sin(t * Mathf.PI * 0.5f),
                0f);
        }
    }
}
