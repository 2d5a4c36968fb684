// Stand-in for the Unity engine (Animation module): Animator, AnimatorStateInfo, AnimatorClipInfo
// and StateMachineBehaviour. An Animator plays its controller's states on one layer after Update
// (Engine.AfterUpdate): parameters, triggers consumed by the transition they fire, exit times,
// Play, clip events sent to the scripts of its GameObject, and the states' behaviours (OnStateEnter).
// Enabling it
// (or its object), Rebind and a new controller start over from the default state with the
// parameters' defaults, as Unity's Animator does when it is not set to keep its state.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        private static readonly List<Animator> All = new List<Animator>();

        [SerializeField] private RuntimeAnimatorController m_Controller;

        private readonly Dictionary<int, (AnimatorControllerParameterType type, float value)> _params =
            new Dictionary<int, (AnimatorControllerParameterType, float)>();

        private AnimatorState _state;
        private float _time;
        private bool _entered, _fresh, _hasPending;
        private AnimatorState _pendingState;
        private float _pendingTime;

        static Animator()
        {
            Engine.AfterUpdate += () =>
            {
                All.RemoveAll(a => a.isDestroyed);
                foreach (var a in All.ToArray())
                    if (a.enabledCalled && !a.isDestroyed && a.gameObject.activeInHierarchy) a.Step(Time.deltaTime);
            };
            Engine.Resetting += All.Clear;
        }

        public Animator() => All.Add(this);

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                if (ReferenceEquals(m_Controller, value)) return;
                m_Controller = value;
                Rebind();
            }
        }

        private AnimatorController Graph => m_Controller == null ? null : m_Controller.Graph;

        public AnimatorControllerParameter[] parameters =>
            Graph == null ? new AnimatorControllerParameter[0] : Graph.parameterList.ToArray();

        /// <summary>The hash of a state or parameter name (CRC-32 of its UTF-8 bytes).</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        /// <summary>Back to the default state, parameters at their defaults.</summary>
        public void Rebind()
        {
            _params.Clear();
            _state = null;
            _time = 0f;
            _entered = _hasPending = false;
            var graph = Graph;
            if (graph == null) return;
            foreach (var p in graph.parameterList)
                _params[StringToHash(p.name)] = (p.type, p.type == AnimatorControllerParameterType.Float ? p.defaultFloat : 0f);
        }

        internal override void OnEnabledChanged(bool enabled)
        {
            if (enabled) Rebind();
        }

        private void SetParam(int hash, AnimatorControllerParameterType type, float value)
        {
            if (!_params.TryGetValue(hash, out var p) || p.type != type)
            {
                Debug.LogWarning($"Animator {name}: no {type} parameter with hash {hash}");
                return;
            }
            _params[hash] = (type, value);
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => SetParam(id, AnimatorControllerParameterType.Trigger, 1f);
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => SetParam(id, AnimatorControllerParameterType.Bool, value ? 1f : 0f);
        public void SetFloat(string name, float value) => SetParam(StringToHash(name), AnimatorControllerParameterType.Float, value);
        public void SetInteger(int id, int value) => SetParam(id, AnimatorControllerParameterType.Int, value);

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            Play(StringToHash(stateName), layer, normalizedTime);

        /// <summary>
        /// Goes to the state at the next update, from normalizedTime; with the default
        /// (-Infinity) a state that is already playing goes on, another starts from 0.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var graph = Graph;
            var state = graph?.stateList.Find(s => s.shortNameHash == stateNameHash);
            if (state == null)
            {
                Debug.LogWarning($"Animator {name}: state could not be found ({stateNameHash})");
                return;
            }
            _hasPending = true;
            _pendingState = state;
            _pendingTime = normalizedTime;
        }

        /// <summary>Runs the animator for deltaTime seconds now (0 applies Play, parameters and transitions).</summary>
        public void Update(float deltaTime) => Step(deltaTime);

        private AnimatorState CurrentState => _state ?? (_state = Graph?.defaultState);

        private float Length(AnimatorState state)
        {
            var clip = m_Controller.Resolve(state.motion);
            return clip == null ? 1f : clip.length;
        }

        private float Normalized(AnimatorState state, float time)
        {
            float length = Length(state);
            return length > 0f ? time / length : 1f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var state = CurrentState;
            if (state == null) return default;
            return new AnimatorStateInfo(state.shortNameHash, Normalized(state, _time));
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            var clip = CurrentState == null ? null : m_Controller.Resolve(CurrentState.motion);
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(clip) };
        }

        /// <summary>Transitions are instant here, so there is never a next state.</summary>
        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];

        public bool IsInTransition(int layerIndex) => false;

        private void Step(float deltaTime)
        {
            if (CurrentState == null) return;
            if (_hasPending)
            {
                _hasPending = false;
                if (!float.IsNegativeInfinity(_pendingTime)) Enter(_pendingState, _pendingTime * Length(_pendingState));
                else if (!_entered || _pendingState != _state) Enter(_pendingState, 0f);
            }
            if (!_entered) Enter(_state, 0f);

            var state = _state;
            float speed = 1f;
            if (!string.IsNullOrEmpty(state.speedParameter) &&
                _params.TryGetValue(StringToHash(state.speedParameter), out var sp)) speed = sp.value;
            float t0 = _time, t1 = _time + Math.Max(0f, deltaTime * speed);
            _time = t1;
            bool fresh = _fresh;
            _fresh = false;
            if (!FireEvents(state, t0, t1, fresh)) return;

            float n1 = Normalized(state, t1);
            foreach (var tr in Graph.anyStateTransitionList)
                if ((tr.canTransitionToSelf || tr.destinationState != state) && Take(tr, n1)) return;
            foreach (var tr in state.transitionList)
                if (Take(tr, n1)) return;
        }

        /// <summary>Takes the transition if its conditions hold and, with an exit time, the clip has played to its end.</summary>
        private bool Take(AnimatorStateTransition tr, float normalizedTime)
        {
            if (tr.destinationState == null) return false;
            if (tr.hasExitTime && normalizedTime < 1f) return false;
            foreach (var c in tr.conditionList)
            {
                if (!_params.TryGetValue(StringToHash(c.parameter), out var p)) return false;
                bool ok = c.mode == AnimatorConditionMode.If ? p.value != 0f :
                    c.mode == AnimatorConditionMode.IfNot ? p.value == 0f : p.value == c.threshold;
                if (!ok) return false;
            }
            foreach (var c in tr.conditionList)
            {
                int hash = StringToHash(c.parameter);
                if (_params[hash].type == AnimatorControllerParameterType.Trigger)
                    _params[hash] = (AnimatorControllerParameterType.Trigger, 0f);
            }
            Enter(tr.destinationState, 0f);
            return true;
        }

        private void Enter(AnimatorState state, float time)
        {
            _state = state;
            _time = time;
            _entered = _fresh = true;
            foreach (var b in state.behaviourList.ToArray())
            {
                var info = new AnimatorStateInfo(state.shortNameHash, Normalized(state, _time));
                try
                {
                    b.OnStateEnter(this, info, 0);
                }
                catch (Exception e)
                {
                    Engine.LogError(e);
                }
            }
        }

        /// <summary>
        /// Sends the events of the state's clip whose time falls in (t0, t1] ([t0, t1] when the
        /// state has just started), every loop for a looping clip. False when an event ended the
        /// play (the object went inactive or the animator moved to another state).
        /// </summary>
        private bool FireEvents(AnimatorState state, float t0, float t1, bool fresh)
        {
            var clip = m_Controller.Resolve(state.motion);
            if (clip == null || clip.eventList.Count == 0 || t1 <= t0 && !fresh) return true;
            float length = clip.length;
            bool loop = clip.isLooping && length > 0f;
            int first = loop ? (int)Math.Floor(t0 / length) : 0, last = loop ? (int)Math.Floor(t1 / length) : 0;
            for (int k = first; k <= last; k++)
                foreach (var e in clip.eventList)
                {
                    float t = e.time + k * (loop ? length : 0f);
                    if (t > t1 || t < t0 || t == t0 && !fresh) continue;
                    SendEvent(e);
                    if (isDestroyed || !gameObject.activeInHierarchy || _state != state) return false;
                }
            return true;
        }

        private void SendEvent(AnimationEvent e)
        {
            bool received = false;
            foreach (var mb in gameObject.GetComponents<MonoBehaviour>())
            {
                if (Engine.FindMessage(mb.GetType(), e.functionName) == null) continue;
                received = true;
                Engine.Call(mb, e.functionName);
            }
            if (!received) Debug.LogError($"'{e.functionName}' AnimationEvent has no receiver! Are you missing a component? ({name})");
        }

        internal override string Describe() => CurrentState == null ? null : "animator " + CurrentState.name;
    }

    public partial struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int shortNameHash, float normalizedTime)
        {
            this.shortNameHash = shortNameHash;
            this.normalizedTime = normalizedTime;
        }

        public int shortNameHash { get; }

        /// <summary>Time in the state in clip lengths: 1 = one play of the clip.</summary>
        public float normalizedTime { get; }

        /// <summary>The state's short name (no "Base Layer." path).</summary>
        public bool IsName(string name) => Animator.StringToHash(name) == shortNameHash;
    }

    public partial struct AnimatorClipInfo
    {
        internal AnimatorClipInfo(AnimationClip clip) => this.clip = clip;

        public AnimationClip clip { get; }
    }

    /// <summary>A script on an animator state: the Animator calls it as the state is entered.</summary>
    public abstract partial class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
