using UnityEngine;

namespace StateMachineSystem
{
    /// <summary>
    /// Fly end state - the fall after a jump: down at fallSpeed to the height of the blackboard's
    /// flyInitialPosition (landed within collisionCheckRadius of it), then after
    /// collisionCheckDelayTime on to Idle or another jump as InteractExitState decides.
    /// </summary>
    public class FlyEndState : InteractExitState
    {
        protected FlyEndStateSO stateConfig;

        private bool isLanded;
        private float landedTime;

        public override void Initialize(StateMachine machine, StateSO config)
        {
            base.Initialize(machine, config);
            stateConfig = config as FlyEndStateSO;
        }

        public override StateType GetNextState()
        {
            if (!isLanded || Time.time - landedTime < stateConfig.collisionCheckDelayTime)
            {
                return StateType.Interact_Exit;
            }

            return base.GetNextState();
        }

        public override void Enter()
        {
            base.Enter();
            isLanded = false;
        }

        public override void Update()
        {
            base.Update();

            if (isLanded)
            {
                return;
            }

            float groundY = stateMachine.Blackboard.flyInitialPosition.y;
            Vector3 position = stateMachine.transform.position;
            position.y -= stateConfig.fallSpeed * Time.deltaTime;
            if (position.y - groundY <= stateConfig.collisionCheckRadius)
            {
                // 落地：对齐到起跳高度
                position.y = groundY;
                isLanded = true;
                landedTime = Time.time;
            }

            stateMachine.transform.position = position;
        }
    }
}
