using UnityEngine;


namespace StateMachineSystem
{
    /// <summary>
    /// Fly start state ScriptableObject - Wraps InteractEnter animation for fly start
    /// </summary>
    [CreateAssetMenu(fileName = "FlyStartState", menuName = "StateMachine/FlyStartState", order = 6)]
    public class FlyStartStateSO : InteractEnterStateSO
    {
        private void OnEnable()
        {
            // Repeats the base type so a fly start asset is still handled as an Interact_Enter
            // state.
            stateType = StateType.Interact_Enter;
        }

        [Header("Fly Start Settings")]
        public float maxHeight = 1f;  // 向上最大高度
        public float animationDuration = 1f;  // 动画持续时间
        public float forwardDistance = 2f;  // 向前飞行距离
    }
}
