// Stand-in for the Unity engine (UnityEngine.VideoModule): VideoPlayer and VideoClip. No frames are
// decoded; a played clip runs for its length of game time, then starts over when looping or stops.
// GameScene makes a blank clip with `new VideoClip(name, lengthSeconds)`.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public sealed partial class VideoClip : Object
    {
        /// <summary>A blank clip with a name and a length in seconds (the stand-in's way to make one).</summary>
        public VideoClip(string name, double length)
        {
            this.name = name;
            this.length = length;
        }

        public double length { get; }
    }

    public sealed partial class VideoPlayer : Behaviour
    {
        private static readonly List<VideoPlayer> Playing = new List<VideoPlayer>();

        static VideoPlayer()
        {
            Engine.AfterUpdate += Advance;
            Engine.Resetting += Playing.Clear;
        }

        [SerializeField] private VideoClip m_VideoClip;
        [SerializeField] private bool m_Looping;
        [SerializeField] private bool m_PlayOnAwake = true;

        private bool _playing;
        private double _time;

        public VideoClip clip
        {
            get => m_VideoClip;
            set
            {
                if (value != m_VideoClip) Stop();
                m_VideoClip = value;
            }
        }

        public bool isLooping
        {
            get => m_Looping;
            set => m_Looping = value;
        }

        public void Play()
        {
            if (!isActiveAndEnabled || m_VideoClip == null) return;
            _playing = true;
            if (!Playing.Contains(this)) Playing.Add(this);
        }

        public void Stop()
        {
            _playing = false;
            _time = 0;
            Playing.Remove(this);
        }

        internal override void OnEnabledChanged(bool enabled)
        {
            if (enabled && m_PlayOnAwake) Play();
            else if (!enabled) Stop();
        }

        private static void Advance()
        {
            foreach (var player in Playing.ToArray())
            {
                if (player.isDestroyed || player.m_VideoClip == null || !player.isActiveAndEnabled)
                {
                    player.Stop();
                    continue;
                }
                player._time += Time.deltaTime;
                double length = player.m_VideoClip.length;
                if (player._time < length) continue;
                if (player.m_Looping && length > 0) player._time %= length;
                else player.Stop();
            }
        }

        internal override string Describe() => _playing ? $"video={m_VideoClip.name} playing" : null;
    }
}
