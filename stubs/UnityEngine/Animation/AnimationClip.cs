// Stand-in for the Unity engine (Animation module): AnimationClip and AnimationEvent. A clip has no
// curves here, only what the game's jobs rest on: a name, a length in seconds, whether it loops,
// and its events. Unlike Unity, length and isLooping can be set, so the scene can build clips in code.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class AnimationClip : Object
    {
        /// <summary>The events, in time order.</summary>
        internal readonly List<AnimationEvent> eventList = new List<AnimationEvent>();

        /// <summary>Seconds.</summary>
        public float length { get; set; } = 1f;

        public bool isLooping { get; set; }

        public void AddEvent(AnimationEvent evt)
        {
            int i = eventList.FindLastIndex(e => e.time <= evt.time);
            eventList.Insert(i + 1, evt);
        }
    }

    /// <summary>
    /// Calls the method named functionName on the scripts of the Animator's GameObject when the
    /// state's clip reaches time (seconds).
    /// </summary>
    public sealed partial class AnimationEvent
    {
        public string functionName { get; set; } = "";
        public float time { get; set; }
    }
}
