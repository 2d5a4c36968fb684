/*
 * Plays one animator bool for the start of an interaction and then hands over to the exit state;
 * FlyStartState builds its jump on this enter and exit handling.
 */
namespace StateMachineSystem
{
    /// <summary>
    /// Interact enter state - plays the config's animator bool, then goes on to Interact_Exit at
    /// the next check.
    /// </summary>
    public class InteractEnterState : StateBase
    {
        protected InteractEnterStateSO enterConfig;

        public override StateType StateType => StateType.Interact_Enter;

        public override void Initialize(StateMachine machine, StateSO config)
        {
            base.Initialize(machine, config);
            enterConfig = config as InteractEnterStateSO;
        }

        public override StateType GetNextState()
        {
            // The machine asks only after the config's transitionCheckInterval, so the animation
            // plays for at least that long.
            return StateType.Interact_Exit;
        }

        public override void Enter()
        {
            base.Enter();
            // Clearing every bool first leaves only this state's animation on, whatever the
            // previous state had set.
            stateMachine.ResetAllAnimatorBools();
            stateMachine.SetAnimatorBool(enterConfig.animationParameterName, true);
        }

        public override void Exit()
        {
            base.Exit();
            stateMachine.SetAnimatorBool(enterConfig.animationParameterName, false);
        }
    }
}
