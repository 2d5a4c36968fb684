using System.Collections.Generic;
using UnityEngine;

namespace StateMachineSystem
{
    /// <summary>
    /// An animal's state machine: one state per config in stateConfigs, the first being where the
    /// animal starts each time it is spawned. Every frame the current state updates; every
    /// transitionCheckInterval seconds of its config it is asked for the next state, except while
    /// the animal is dragged.
    /// </summary>
    public class StateMachine : MonoBehaviour
    {
        [SerializeField] private List<StateSO> stateConfigs = new List<StateSO>();
        [SerializeField] private BlackboardSO blackboard;

        private readonly Dictionary<StateType, StateBase> states = new Dictionary<StateType, StateBase>();
        private StateBase currentState;
        private StateType initialStateType;         // 第一个配置的状态
        private float transitionCheckTimer;
        private Animator animator;
        private SpriteRenderer spriteRenderer;
        private GameObject currentCollidedObject;   // 当前停靠的物体

        public StateType currentStateType { get; private set; }

        /// <summary>
        /// The animal this machine drives.
        /// </summary>
        public AnimalBase Current { get; private set; }

        public BlackboardSO Blackboard => blackboard;

        private void Awake()
        {
            Current = GetComponent<AnimalBase>();
            animator = GetComponentInChildren<Animator>();
            spriteRenderer = GetComponentInChildren<SpriteRenderer>();

            foreach (StateSO config in stateConfigs)
            {
                StateBase state = CreateState(config);
                state.Initialize(this, config);
                if (states.Count == 0) initialStateType = state.StateType;
                states[state.StateType] = state;
            }
        }

        /// <summary>
        /// The state class for each config type; the walk config drives the bird's flight or the
        /// insects' one.
        /// </summary>
        private StateBase CreateState(StateSO config)
        {
            switch (config)
            {
                case BirdWalkStateSO _:
                    return Current is Bird ? new BirdWalkState() : new ButterflyWalkState();
                case StayStateSO _:
                    return new ButterflyStayState();
                case IdleStateSO _:
                    return new IdleState();
                case FlyStartStateSO _:
                    return new FlyStartState();
                case InteractEnterStateSO _:
                    return new InteractEnterState();
                case FlyEndStateSO _:
                    return new FlyEndState();
                default:
                    return new InteractExitState();
            }
        }

        private void Update()
        {
            if (currentState == null)
            {
                // 生成（或从池中取出）后的第一帧进入初始状态
                if (states.Count == 0) return;
                SetState(initialStateType);
            }

            currentState.Update();

            if (Current != null && Current.IsDragging) return;

            transitionCheckTimer += Time.deltaTime;
            if (transitionCheckTimer < currentState.Config.transitionCheckInterval) return;
            transitionCheckTimer = 0f;

            StateType nextState = currentState.GetNextState();
            if (nextState != currentStateType)
            {
                SetState(nextState);
            }
        }

        /// <summary>
        /// 回收（失活）时退出当前状态，下次生成时从初始状态重新开始
        /// </summary>
        private void OnDisable()
        {
            if (currentState != null)
            {
                currentState.Exit();
                currentState = null;
            }
            currentCollidedObject = null;
        }

        public StateBase GetState(StateType stateType)
        {
            states.TryGetValue(stateType, out StateBase state);
            return state;
        }

        /// <summary>
        /// Leaves the current state and enters the given one; a type this animal has no state for
        /// is ignored.
        /// </summary>
        public void SetState(StateType stateType)
        {
            if (!states.TryGetValue(stateType, out StateBase nextState)) return;

            if (currentState != null)
            {
                currentState.Exit();
            }

            currentState = nextState;
            currentStateType = stateType;
            transitionCheckTimer = 0f;
            currentState.Enter();
        }

        public void ResetAllAnimatorBools()
        {
            if (animator == null) return;
            foreach (AnimatorControllerParameter parameter in animator.parameters)
            {
                if (parameter.type == AnimatorControllerParameterType.Bool)
                {
                    animator.SetBool(parameter.name, false);
                }
            }
        }

        public void SetAnimatorBool(string parameterName, bool value)
        {
            if (animator == null) return;
            animator.SetBool(parameterName, value);
        }

        public void SetCurrentCollidedObject(GameObject collidedObject)
        {
            currentCollidedObject = collidedObject;
        }

        public SpriteRenderer GetSpriteRenderer()
        {
            return spriteRenderer;
        }
    }
}
