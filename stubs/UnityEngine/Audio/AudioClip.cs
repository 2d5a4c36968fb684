// Stand-in for the Unity engine (UnityEngine.AudioModule): AudioClip, a sound asset reduced to its
// name and length. There is no sound data here; `AudioClip.Create` makes the blank clips of the scene.
namespace UnityEngine
{
    public sealed partial class AudioClip : Object
    {
        private float _length;

        /// <summary>The length of the clip in seconds.</summary>
        public float length => _length;

        /// <summary>A clip of lengthSamples samples at frequency Hz (as in Unity; the samples stay silent).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, _length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }
}
