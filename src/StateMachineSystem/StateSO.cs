using UnityEngine;

namespace StateMachineSystem
{
    /// <summary>
    /// State base configuration - Provides public config definitions for all state configs
    /// No exit logic, no dependency on ConfigWithExitTime
    /// </summary>
    public abstract class StateSO : ScriptableObject
    {
        /// <summary>
        /// Each subclass's OnEnable overwrites this, so inspector edits are replaced on load.
        /// </summary>
        public StateType stateType;

        [Header("State Settings")]
        [Range(0.01f, 5f)]
        public float transitionCheckInterval = 5f;
    }
}
