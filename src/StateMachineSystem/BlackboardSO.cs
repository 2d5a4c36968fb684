using UnityEngine;




namespace StateMachineSystem
{
    /// <summary>
    /// Blackboard ScriptableObject - Stores Shared Data Between States
    /// Provides data access interface for all states to avoid dependencies between states
    /// </summary>
    [CreateAssetMenu(fileName = "Blackboard", menuName = "StateMachine/Blackboard", order = 1)]
    public class BlackboardSO : ScriptableObject
    {
        /// <summary>
        /// One asset is shared by every state machine referencing it, so a value one state writes
        /// here is seen by all of them.
        /// </summary>
        [Header("Movement Settings")]
        [Tooltip("Whether random walk target positions should be within screen bounds")]
        public bool isRandomWalkWithinScreenBounds;

        [Header("Fly Settings")]
        [Tooltip("Initial position when starting to fly, used for returning to original height")]
        public Vector3 flyInitialPosition;
    }
}
