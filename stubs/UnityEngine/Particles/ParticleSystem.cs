// Stand-in for the Unity engine (UnityEngine.ParticleSystemModule): ParticleSystem with the modules
// src uses (main, emission, shape, trigger), ParticleSystem.Particle, ParticleSystemRenderer and
// ParticleSystemStopBehavior. Particles are counted, not drawn: while emitting, rateOverTime
// particles a second are born with the start colour and live startLifetime seconds; a system that
// does not loop stops emitting after its duration and stops playing when its last particle dies.
// Systems advance after Update (Engine.AfterUpdate); playOnAwake starts one when its GameObject
// becomes active, and deactivating it stops and clears it. Unlike Unity's, this ParticleSystem is a
// Behaviour, so that it hears its GameObject's activation through OnEnabledChanged.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmitting = 1
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed partial class ParticleSystem : Behaviour
    {
        private static readonly List<ParticleSystem> All = new List<ParticleSystem>();

        static ParticleSystem()
        {
            Engine.AfterUpdate += Advance;
            Engine.Resetting += All.Clear;
        }

        public ParticleSystem() => All.Add(this);

        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Looping = true;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private float m_StartLifetime = 5f;
        [SerializeField] private Color m_StartColor = Color.white;
        [SerializeField] private float m_RateOverTime = 10f;
        [SerializeField] private Vector3 m_ShapeScale = Vector3.one;
        [SerializeField] private List<Component> m_TriggerColliders = new List<Component>();
        [SerializeField] private int m_MaxParticles = 1000;

        private readonly List<Particle> _particles = new List<Particle>();
        private bool _playing, _emitting, _paused;
        private float _time, _toEmit;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public TriggerModule trigger => new TriggerModule(this);

        public bool isPlaying => _playing && !_paused;
        public bool isEmitting => _playing && !_paused && _emitting;

        /// <summary>Playback position in seconds within the current cycle.</summary>
        public float time => _time;

        /// <summary>Plays this system and the ones under it (src never passes withChildren = false).</summary>
        public void Play()
        {
            foreach (var ps in Family)
            {
                if (!ps.isActiveAndEnabled) continue;
                if (ps._paused) ps._paused = false;
                else if (!ps._playing || !ps._emitting) ps.Restart();
            }
        }

        /// <summary>
        /// Stops emitting in this system and the ones under it; live particles run out (src passes
        /// only withChildren = true and StopEmitting).
        /// </summary>
        public void Stop(bool withChildren = true,
            ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var ps in Family)
            {
                ps._emitting = ps._paused = false;
                ps._time = 0f;
                if (ps._particles.Count == 0) ps._playing = false;
            }
        }

        public void Clear()
        {
            foreach (var ps in Family)
            {
                ps._particles.Clear();
                if (!ps._emitting) ps._playing = false;
            }
        }

        /// <summary>
        /// Fast-forwards this system and the ones under it by t seconds from the start, then pauses,
        /// as in Unity (src passes only withChildren = true and restart = true).
        /// </summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (var ps in Family)
            {
                if (!ps.isActiveAndEnabled) continue;
                ps.Restart();
                for (float left = t; left > 0f; left -= Time.FrameLength)
                    ps.Step(left < Time.FrameLength ? left : Time.FrameLength);
                ps._paused = true;
            }
        }

        /// <summary>Copies the live particles into the buffer; returns how many were copied.</summary>
        public int GetParticles(Particle[] particles)
        {
            int n = System.Math.Min(particles.Length, _particles.Count);
            _particles.CopyTo(0, particles, 0, n);
            return n;
        }

        /// <summary>Replaces the live particles by the first size ones of the buffer.</summary>
        public void SetParticles(Particle[] particles, int size)
        {
            _particles.Clear();
            for (int i = 0; i < size && i < particles.Length; i++) _particles.Add(particles[i]);
        }

        private ParticleSystem[] Family => GetComponentsInChildren<ParticleSystem>();

        private void Restart()
        {
            _playing = _emitting = true;
            _paused = false;
            _time = _toEmit = 0f;
        }

        /// <summary>Follows the GameObject's activation: play on awake when it comes on, stop and clear when it goes off.</summary>
        internal override void OnEnabledChanged(bool enabled)
        {
            if (enabled && m_PlayOnAwake) Restart();
            else if (!enabled)
            {
                _particles.Clear();
                _playing = _emitting = _paused = false;
                _time = 0f;
            }
        }

        private void Step(float dt)
        {
            for (int i = _particles.Count - 1; i >= 0; i--)
            {
                var p = _particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f) _particles.RemoveAt(i);
                else _particles[i] = p;
            }
            if (_emitting)
            {
                float emitTime = !m_Looping && _time + dt > m_Duration ? System.Math.Max(0f, m_Duration - _time) : dt;
                _toEmit += m_RateOverTime * emitTime;
                for (; _toEmit >= 1f; _toEmit -= 1f)
                    if (_particles.Count < m_MaxParticles)
                        _particles.Add(new Particle { startColor = m_StartColor, remainingLifetime = m_StartLifetime });
                _time += dt;
                if (m_Looping)
                {
                    if (m_Duration > 0f) _time %= m_Duration;
                }
                else if (_time >= m_Duration)
                {
                    _time = m_Duration;
                    _emitting = false;
                }
            }
            if (!_emitting && _particles.Count == 0) _playing = false;
        }

        private static void Advance()
        {
            All.RemoveAll(ps => ps.isDestroyed);
            foreach (var ps in All.ToArray())
                if (ps.isActiveAndEnabled && ps._playing && !ps._paused) ps.Step(Time.deltaTime);
        }

        internal override string Describe() => isPlaying ? $"particles={_particles.Count} playing" : null;

        public struct Particle
        {
            internal float remainingLifetime;

            public Color startColor { get; set; }
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system) => _system = system;

            /// <summary>The colour of particles born from now on.</summary>
            public Color startColor
            {
                get => _system.m_StartColor;
                set => _system.m_StartColor = value;
            }

            public float duration
            {
                get => _system.m_Duration;
                set => _system.m_Duration = value;
            }

            public bool loop
            {
                get => _system.m_Looping;
                set => _system.m_Looping = value;
            }

            public bool playOnAwake
            {
                get => _system.m_PlayOnAwake;
                set => _system.m_PlayOnAwake = value;
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system) => _system = system;

            /// <summary>Particles born per second while emitting.</summary>
            public float rateOverTime
            {
                get => _system.m_RateOverTime;
                set => _system.m_RateOverTime = value;
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem _system;

            internal ShapeModule(ParticleSystem system) => _system = system;

            public Vector3 scale
            {
                get => _system.m_ShapeScale;
                set => _system.m_ShapeScale = value;
            }
        }

        public struct TriggerModule
        {
            private readonly ParticleSystem _system;

            internal TriggerModule(ParticleSystem system) => _system = system;

            /// <summary>Sets the collider in slot index of the trigger module.</summary>
            public void SetCollider(int index, Component collider)
            {
                var list = _system.m_TriggerColliders;
                while (list.Count <= index) list.Add(null);
                list[index] = collider;
            }
        }
    }

    public sealed partial class ParticleSystemRenderer : Renderer
    {
    }
}
