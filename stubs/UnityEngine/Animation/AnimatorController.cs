// Stand-in for the Unity engine (Animation module): RuntimeAnimatorController, and the one-layer
// state machine that the scene builds in code, shaped after Unity's AnimatorController editor API
// (AddParameter, AddMotion/AddState, AddTransition, AddAnyStateTransition, AddCondition If/IfNot/Equals,
// exit time at the clip's end, AddStateMachineBehaviour); AnimatorOverrideController (clip overrides
// of a base controller). Transitions are instant (no blending).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class RuntimeAnimatorController : Object
    {
        /// <summary>The controller that holds the states (an override controller's base).</summary>
        internal virtual AnimatorController Graph => this as AnimatorController;

        /// <summary>The clip played for a state's clip (an override controller swaps some).</summary>
        internal virtual AnimationClip Resolve(AnimationClip clip) => clip;
    }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public partial class AnimatorControllerParameter
    {
        public string name { get; set; } = "";
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
    }

    public enum AnimatorConditionMode
    {
        If = 1,
        IfNot = 2,
        Equals = 6
    }

    internal sealed class AnimatorCondition
    {
        internal AnimatorConditionMode mode;
        internal string parameter;
        internal float threshold;
    }

    /// <summary>
    /// A controller built in code: parameters, states (the first added is the default), transitions
    /// between them and from any state.
    /// </summary>
    public partial class AnimatorController : RuntimeAnimatorController
    {
        internal readonly List<AnimatorControllerParameter> parameterList = new List<AnimatorControllerParameter>();
        internal readonly List<AnimatorState> stateList = new List<AnimatorState>();
        internal readonly List<AnimatorStateTransition> anyStateTransitionList = new List<AnimatorStateTransition>();

        /// <summary>The state the Animator starts in; the first state added unless set.</summary>
        public AnimatorState defaultState { get; set; }

        public void AddParameter(string name, AnimatorControllerParameterType type) =>
            AddParameter(new AnimatorControllerParameter { name = name, type = type });

        public void AddParameter(AnimatorControllerParameter parameter) => parameterList.Add(parameter);

        public AnimatorState AddState(string name)
        {
            var state = new AnimatorState { name = name };
            stateList.Add(state);
            if (defaultState == null) defaultState = state;
            return state;
        }

        /// <summary>Adds a state named after the clip, playing it.</summary>
        public AnimatorState AddMotion(AnimationClip motion)
        {
            var state = AddState(motion.name);
            state.motion = motion;
            return state;
        }

        public AnimatorStateTransition AddAnyStateTransition(AnimatorState destinationState)
        {
            var transition = new AnimatorStateTransition { destinationState = destinationState };
            anyStateTransitionList.Add(transition);
            return transition;
        }
    }

    public partial class AnimatorState
    {
        internal readonly List<AnimatorStateTransition> transitionList = new List<AnimatorStateTransition>();
        internal readonly List<StateMachineBehaviour> behaviourList = new List<StateMachineBehaviour>();

        public string name { get; set; } = "";
        public AnimationClip motion { get; set; }

        /// <summary>The float parameter that gives the playback speed, when one is named (else 1).</summary>
        public string speedParameter { get; set; }

        internal int shortNameHash => Animator.StringToHash(name);

        public AnimatorStateTransition AddTransition(AnimatorState destinationState)
        {
            var transition = new AnimatorStateTransition { destinationState = destinationState };
            transitionList.Add(transition);
            return transition;
        }

        /// <summary>
        /// Adds a behaviour whose OnStateEnter the Animator calls; the instance is
        /// returned to be configured and is shared by every Animator playing this controller.
        /// </summary>
        public T AddStateMachineBehaviour<T>() where T : StateMachineBehaviour
        {
            var behaviour = ScriptableObject.CreateInstance<T>();
            behaviourList.Add(behaviour);
            return behaviour;
        }
    }

    /// <summary>
    /// A transition taken when all its conditions hold and, with hasExitTime, once the state's
    /// normalized time reaches 1 (the end of the clip; exitTime cannot be set here).
    /// </summary>
    public partial class AnimatorStateTransition
    {
        internal readonly List<AnimatorCondition> conditionList = new List<AnimatorCondition>();

        public AnimatorState destinationState { get; set; }
        public bool hasExitTime { get; set; }

        /// <summary>For transitions from any state: may it restart the state it leaves.</summary>
        public bool canTransitionToSelf { get; set; } = true;

        /// <summary>If: the parameter is true (or a set trigger); IfNot: it is false; Equals: an int parameter is threshold.</summary>
        public void AddCondition(AnimatorConditionMode mode, float threshold, string parameter) =>
            conditionList.Add(new AnimatorCondition { mode = mode, parameter = parameter, threshold = threshold });
    }

    /// <summary>A controller that plays a base controller's states with some of its clips replaced.</summary>
    public partial class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<AnimationClip, AnimationClip> _overrides = new Dictionary<AnimationClip, AnimationClip>();

        public AnimatorOverrideController(RuntimeAnimatorController controller) => runtimeAnimatorController = controller;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        internal override AnimatorController Graph => runtimeAnimatorController?.Graph;

        internal override AnimationClip Resolve(AnimationClip clip) =>
            clip != null && _overrides.TryGetValue(clip, out var o) && o != null ? o : runtimeAnimatorController?.Resolve(clip) ?? clip;

        /// <summary>Fills the list with each clip of the base controller and its override (null for none).</summary>
        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            overrides.Clear();
            var graph = Graph;
            if (graph == null) return;
            foreach (var clip in graph.stateList.Select(s => s.motion).Where(c => c != null).Distinct())
                overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(clip, _overrides.TryGetValue(clip, out var o) ? o : null));
        }

        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            foreach (var pair in overrides)
                if (pair.Key != null) _overrides[pair.Key] = pair.Value;
        }
    }
}
