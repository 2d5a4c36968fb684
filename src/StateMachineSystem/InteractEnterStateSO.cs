using UnityEngine;


namespace StateMachineSystem
{
    /// <summary>
    /// Interact enter state configuration - Used for Interact_Enter animation state
    /// Config type: StateSO (no exit logic, doesn't rely on ConfigWithExitTime)
    /// </summary>
    [CreateAssetMenu(fileName = "InteractEnterState", menuName = "StateMachine/InteractEnterState", order = 5)]
    public class InteractEnterStateSO : StateSO
    {
        /// <summary>
        /// Initialize state type
        /// </summary>
        private void OnEnable()
        {
            stateType = StateType.Interact_Enter;
        }

        /// <summary>
        /// Held as a string, so renaming the Animator parameter means changing this value in every
        /// asset too.
        /// </summary>
        [Header("Animation Settings")]
        public string animationParameterName = "Interact_Enter";
    }
}
