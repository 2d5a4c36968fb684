using UnityEngine;


namespace StateMachineSystem
{
    /// <summary>
    /// Interact exit state configuration - Used for Interact_Exit animation state
    /// Config type: StateSO (no exit logic, doesn't rely on ConfigWithExitTime)
    /// </summary>
    [CreateAssetMenu(fileName = "InteractExitState", menuName = "StateMachine/InteractExitState", order = 7)]
    public class InteractExitStateSO : StateSO
    {
        /// <summary>
        /// Initialize state type
        /// </summary>
        private void OnEnable()
        {
            stateType = StateType.Interact_Exit;
        }

        /// <summary>
        /// Chance from 0 to 100, defaulting to an even 50.
        /// </summary>
        [Header("Transition Probabilities")]
        [Range(0, 100)]
        public int exitToIdleProbability = 50;

        /// <summary>
        /// Held as a string, so each asset needs updating if the parameter is renamed.
        /// </summary>
        [Header("Animation Settings")]
        public string animationParameterName = "Interact_Exit";
    }
}
