using UnityEngine;


namespace StateMachineSystem
{
    /// <summary>
    /// Bird walk state ScriptableObject - Flight settings of the walk (flight) state of birds and
    /// insects
    /// </summary>
    [CreateAssetMenu(fileName = "BirdWalkState", menuName = "StateMachine/BirdWalkState", order = 4)]
    public class BirdWalkStateSO : StateSO
    {
        /// <summary>
        /// Initialize state type
        /// </summary>
        private void OnEnable()
        {
            stateType = StateType.Walk;
        }

        [Header("Movement Settings")]
        public float moveSpeed = 1.5f;              // 水平移动速度
        public float targetReachDistance = 0.1f;    // 到达目标的判定距离

        [Header("Flight Settings")]
        public float flightFrequency = 2f;          // S曲线频率
        public float maxFlightHeight = 1f;          // S曲线幅度
        public float goundHeight = 0.5f;            // 离地最低高度
    }
}
