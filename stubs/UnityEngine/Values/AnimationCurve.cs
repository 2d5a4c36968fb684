// Stand-in for the Unity engine (UnityEngine.CoreModule): AnimationCurve, only as the game makes it,
// with EaseInOut: Unity's two keys with flat tangents, i.e. a smoothstep from the start to the end
// value, clamped to them outside the time range. The curve never changes, so copies share it.
namespace UnityEngine
{
    public partial class AnimationCurve
    {
        private readonly float _timeStart, _valueStart, _timeEnd, _valueEnd;

        private AnimationCurve(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            _timeStart = timeStart;
            _valueStart = valueStart;
            _timeEnd = timeEnd;
            _valueEnd = valueEnd;
        }

        /// <summary>The curve from (timeStart, valueStart) to (timeEnd, valueEnd); timeStart comes first.</summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(timeStart, valueStart, timeEnd, valueEnd);

        public float Evaluate(float time)
        {
            if (time <= _timeStart) return _valueStart;
            if (time >= _timeEnd) return _valueEnd;
            float t = (time - _timeStart) / (_timeEnd - _timeStart), t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * _valueStart + (-2f * t3 + 3f * t2) * _valueEnd;
        }
    }
}
