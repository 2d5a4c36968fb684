using UnityEngine;


namespace StateMachineSystem
{
    /// <summary>
    /// Stay state ScriptableObject - Defines behavior parameters and transition conditions for stay state (post-drag state)
    /// </summary>
    [CreateAssetMenu(fileName = "StayState", menuName = "StateMachine/StayState", order = 3)]
    public class StayStateSO : StateSO
    {
        /// <summary>
        /// Initialize state type
        /// </summary>
        private void OnEnable()
        {
            stateType = StateType.Stay;
        }

        /// <summary>
        /// The two sliders are bounded separately; keep minStayTime at or below maxStayTime, since
        /// nothing here enforces it.
        /// </summary>
        [Header("Stay Settings")]
        [Range(1, 10)]
        public float minStayTime = 3f;      // Minimum stay time

        [Range(1, 120)]
        public float maxStayTime = 8f;      // Maximum stay time

        [Header("Animation")]
        public string animationParameterName = "Stay";
    }
}
