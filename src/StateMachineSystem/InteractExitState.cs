using UnityEngine;

namespace StateMachineSystem
{
    /// <summary>
    /// Interact exit state - plays the config's animator bool, then at the next check goes back to
    /// Idle with exitToIdleProbability percent, else starts another Interact_Enter.
    /// </summary>
    public class InteractExitState : StateBase
    {
        protected InteractExitStateSO exitConfig;

        public override StateType StateType => StateType.Interact_Exit;

        public override void Initialize(StateMachine machine, StateSO config)
        {
            base.Initialize(machine, config);
            exitConfig = config as InteractExitStateSO;
        }

        public override StateType GetNextState()
        {
            return Random.Range(0, 100) < exitConfig.exitToIdleProbability ? StateType.Idle : StateType.Interact_Enter;
        }

        public override void Enter()
        {
            base.Enter();
            stateMachine.ResetAllAnimatorBools();
            stateMachine.SetAnimatorBool(exitConfig.animationParameterName, true);
        }

        public override void Exit()
        {
            base.Exit();
            stateMachine.SetAnimatorBool(exitConfig.animationParameterName, false);
        }
    }
}
