using UnityEngine;


namespace StateMachineSystem
{
    /// <summary>
    /// Idle state ScriptableObject - Defines idle state behavior parameters and transition conditions
    /// Inherits from StateSO, wraps Idle animation state
    /// </summary>
    [CreateAssetMenu(fileName = "IdleState", menuName = "StateMachine/IdleState", order = 2)]
    public class IdleStateSO : StateSO
    {
        /// <summary>
        /// Initialize state type
        /// </summary>
        private void OnEnable()
        {
            stateType = StateType.Idle;
        }

        /// <summary>
        /// Both values are chances from 0 to 100; this one starts at 0 unless the asset sets it.
        /// </summary>
        [Header("Transition Probabilities")]
        [Range(0, 100)]
        public int idleToEnterProbability;

        [Header("Transition Probabilities")]
        [Range(0, 100)]
        public int idleToWalkProbability = 50;
    }
}
