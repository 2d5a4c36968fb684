// Stand-in for the Unity engine (UnityEngine.CoreModule): simulated time. Frames advance only
// when the player loop runs them, so a long wait takes little real time.
namespace UnityEngine
{
    public static partial class Time
    {
        /// <summary>The length of one simulated frame.</summary>
        internal const float FrameLength = 1f / 30f;

        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = FrameLength;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        internal static float fixedTime;
        internal static int frameCount;
    }
}
