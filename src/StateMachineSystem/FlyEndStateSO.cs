using UnityEngine;


namespace StateMachineSystem
{
    /// <summary>
    /// Fly end state ScriptableObject - Wraps InteractExit animation for fly->idle transition
    /// </summary>
    [CreateAssetMenu(fileName = "FlyEndState", menuName = "StateMachine/FlyEndState", order = 8)]
    public class FlyEndStateSO : InteractExitStateSO
    {
        private void OnEnable()
        {
            // Repeats the base type so a fly end asset is still handled as an Interact_Exit state.
            stateType = StateType.Interact_Exit;
        }

        [Header("Fall Settings")]
        public float fallSpeed = 5f;
        public float collisionCheckRadius = 0.3f;  // 用于碰撞检测的半径
        public float collisionCheckDelayTime = 0.2f;  // 碰撞后延迟时间
    }
}
