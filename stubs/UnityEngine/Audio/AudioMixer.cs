// Stand-in for the Unity engine (UnityEngine.AudioModule): AudioMixer and AudioMixerGroup. The mixer
// keeps the values set on its exposed parameters and its groups under the Master group; nothing is
// mixed. GameScene makes one with `new AudioMixer("BGM", "SFX", ...)` (group paths below Master).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public partial class AudioMixer : Object
    {
        private readonly AudioMixerGroup[] _groups;
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        /// <summary>A mixer with the Master group and the given groups below it ("SFX", "SFX/Steps").</summary>
        public AudioMixer(params string[] groupPaths)
        {
            _groups = new[] { "Master" }.Concat(groupPaths.Select(p => "Master/" + p))
                .Select(path => new AudioMixerGroup(path)).ToArray();
        }

        /// <summary>The groups whose path (e.g. "Master/SFX") contains subPath, as in Unity.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath) =>
            _groups.Where(g => g.path.Contains(subPath)).ToArray();

        public bool SetFloat(string name, float value)
        {
            _floats[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _floats.TryGetValue(name, out value);
    }

    public partial class AudioMixerGroup : Object
    {
        internal readonly string path;

        internal AudioMixerGroup(string path)
        {
            this.path = path;
            name = path.Substring(path.LastIndexOf('/') + 1);
        }
    }
}
