using UnityEngine;

namespace StateMachineSystem
{
    /// <summary>
    /// Idle state - the animal rests with every animator bool off. At each check it goes to
    /// Interact_Enter with idleToEnterProbability percent, else to Walk with idleToWalkProbability
    /// percent (if the animal has a Walk state), else stays idle.
    /// </summary>
    public class IdleState : StateBase
    {
        protected IdleStateSO stateConfig;

        public override StateType StateType => StateType.Idle;

        public override void Initialize(StateMachine machine, StateSO config)
        {
            base.Initialize(machine, config);
            stateConfig = config as IdleStateSO;
        }

        public override StateType GetNextState()
        {
            if (Random.Range(0, 100) < stateConfig.idleToEnterProbability)
            {
                return StateType.Interact_Enter;
            }

            if (Random.Range(0, 100) < stateConfig.idleToWalkProbability)
            {
                return StateType.Walk;
            }

            return StateType.Idle;
        }

        public override void Enter()
        {
            base.Enter();
            stateMachine.ResetAllAnimatorBools();
        }
    }
}
