// Stand-in for the Unity engine (UnityEngine.CoreModule): Mathf.
using System;

namespace UnityEngine
{
    public static partial class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
    }
}
