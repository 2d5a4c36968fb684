using UnityEngine;

namespace StateMachineSystem
{
    /// <summary>
    /// Stay state of the flying animals - perched on an ornament for a random time between the
    /// config's minStayTime and maxStayTime, then back to Walk. While the animal is dragged it
    /// tracks whether it is over an object it can stay on (IsInObject), and the stay starts over.
    /// </summary>
    public class ButterflyStayState : StateBase
    {
        protected StayStateSO stateConfig;

        private float stayTime;        // 本次停留时长
        private float stayStartTime;   // 停留开始时间

        public override StateType StateType => StateType.Stay;

        public override void Initialize(StateMachine machine, StateSO config)
        {
            base.Initialize(machine, config);
            stateConfig = config as StayStateSO;
        }

        public override StateType GetNextState()
        {
            // 停留时间到后恢复飞行
            return Time.time - stayStartTime >= stayTime ? StateType.Walk : StateType.Stay;
        }

        public override void Enter()
        {
            base.Enter();

            stateMachine.ResetAllAnimatorBools();
            stateMachine.SetAnimatorBool(stateConfig.animationParameterName, true);

            stayTime = Random.Range(stateConfig.minStayTime, stateConfig.maxStayTime);
            stayStartTime = Time.time;
        }

        public override void Exit()
        {
            base.Exit();
            stateMachine.SetAnimatorBool(stateConfig.animationParameterName, false);
        }

        public override void Update()
        {
            base.Update();

            // 拖拽中不计时：放下后重新开始停留
            if (stateMachine.Current != null && stateMachine.Current.IsDragging)
            {
                stayStartTime = Time.time;
            }
        }

        /// <summary>
        /// 拖拽时进入可停留的物体（有DragObjectController的摆件）
        /// </summary>
        public void OnDraggingTriggerEnter2D(Collider2D collision)
        {
            if (collision.CompareTag("AnimalIgnoreCollider"))
            {
                return;
            }

            if (collision.GetComponent<DragObjectController>() == null)
            {
                return;
            }

            stateMachine.Current.IsInObject = true;
        }

        /// <summary>
        /// 拖拽时离开可停留的物体
        /// </summary>
        public void OnDraggingTriggerExit2D(Collider2D collision)
        {
            if (collision.GetComponent<DragObjectController>() == null)
            {
                return;
            }

            stateMachine.Current.IsInObject = false;
        }
    }
}
