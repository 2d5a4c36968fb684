// Stand-in for the Unity engine (UnityEngine.AudioModule): AudioSource. Nothing is heard; a played
// clip runs for its length of game time (scaled by pitch), then the source stops, or starts over
// when it loops. Sources advance after Update (Engine.AfterUpdate).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class AudioSource : Behaviour
    {
        private static readonly List<AudioSource> Playing = new List<AudioSource>();

        static AudioSource()
        {
            Engine.AfterUpdate += Advance;
            Engine.Resetting += Playing.Clear;
        }

        [SerializeField] private AudioClip m_audioClip;
        /// <summary>
        /// The group is only stored in this stub, unlike Unity, which routes the source's sound
        /// through it, so mixer values set with SetFloat do not change this source.
        /// </summary>
        [SerializeField] private Audio.AudioMixerGroup m_OutputAudioMixerGroup;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private bool m_Loop;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;

        private bool _playing;
        private float _time;
        private float _delay;

        public AudioClip clip
        {
            get => m_audioClip;
            set => m_audioClip = value;
        }

        public Audio.AudioMixerGroup outputAudioMixerGroup
        {
            get => m_OutputAudioMixerGroup;
            set => m_OutputAudioMixerGroup = value;
        }

        public bool playOnAwake
        {
            get => m_PlayOnAwake;
            set => m_PlayOnAwake = value;
        }

        public bool loop
        {
            get => m_Loop;
            set => m_Loop = value;
        }

        public float volume
        {
            get => m_Volume;
            set => m_Volume = Mathf.Clamp01(value);
        }

        public float pitch
        {
            get => m_Pitch;
            set => m_Pitch = value;
        }

        /// <summary>True from Play (or PlayDelayed) until the clip has run out or the source is stopped.</summary>
        public bool isPlaying => _playing;

        /// <summary>Playback position in seconds.</summary>
        public float time => _time;

        public void Play() => PlayDelayed(0f);

        public void PlayDelayed(float delay)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (m_audioClip == null) return;
            _playing = true;
            _time = 0f;
            _delay = delay > 0f ? delay : 0f;
            if (!Playing.Contains(this)) Playing.Add(this);
        }

        public void Stop()
        {
            _playing = false;
            _time = 0f;
            _delay = 0f;
            Playing.Remove(this);
        }

        /// <summary>Enabling plays the clip when playOnAwake is set; disabling stops it, as in Unity.</summary>
        internal override void OnEnabledChanged(bool enabled)
        {
            if (enabled && m_PlayOnAwake) Play();
            else if (!enabled) Stop();
        }

        private static void Advance()
        {
            foreach (var source in Playing.ToArray())
            {
                if (source.isDestroyed || source.m_audioClip == null || !source.isActiveAndEnabled)
                {
                    source.Stop();
                    continue;
                }
                // Time passes here as game time only, unlike Unity, where playback follows the
                // audio clock, so a source keeps pace with Time.deltaTime.
                float dt = Time.deltaTime;
                if (source._delay > 0f)
                {
                    float wait = System.Math.Min(source._delay, dt);
                    source._delay -= wait;
                    dt -= wait;
                }
                source._time += dt * System.Math.Abs(source.m_Pitch);
                float length = source.m_audioClip.length;
                if (source._time < length) continue;
                if (source.m_Loop && length > 0f) source._time %= length;
                else source.Stop();
            }
        }

        internal override string Describe() => _playing ? $"audio={m_audioClip.name} playing" : null;
    }
}
