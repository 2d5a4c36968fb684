namespace StateMachineSystem
{
    /// <summary>
    /// Base of the animal states: plain objects that the StateMachine creates from its configs,
    /// updates every frame while current, and asks for the next state every transitionCheckInterval
    /// seconds of their config.
    /// </summary>
    public abstract class StateBase
    {
        protected StateMachine stateMachine;
        protected StateSO config;

        public abstract StateType StateType { get; }

        /// <summary>
        /// The config of this state, read by the machine for its transition check interval.
        /// </summary>
        public StateSO Config => config;

        public virtual void Initialize(StateMachine machine, StateSO config)
        {
            stateMachine = machine;
            this.config = config;
        }

        /// <summary>
        /// The state to go to next; returning this state's own type keeps it.
        /// </summary>
        public abstract StateType GetNextState();

        public virtual void Enter()
        {
        }

        public virtual void Exit()
        {
        }

        public virtual void Update()
        {
        }
    }
}
