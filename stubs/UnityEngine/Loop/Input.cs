// Stand-in for the Unity engine (UnityEngine.InputLegacyModule): Input, the keyboard and mouse as
// the typed commands press them, and KeyCode with the keys the game reads. A press or release is
// seen by GetKeyDown and GetMouseButtonDown/Up during the next frame that runs.
namespace UnityEngine
{
    public enum KeyCode
    {
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        M = 109,
        N = 110,
        R = 114,
        CapsLock = 301,
        LeftShift = 304,
        LeftControl = 306,
        LeftAlt = 308,
    }

    public static partial class Input
    {
        private const int KeySlots = 512;
        private static readonly bool[] KeyHeld = new bool[KeySlots];
        private static readonly int[] KeyDownFrame = new int[KeySlots];
        private static readonly bool[] ButtonHeld = new bool[3];
        private static readonly int[] ButtonDownFrame = new int[3];
        private static readonly int[] ButtonUpFrame = new int[3];
        private static Vector2 _scrollDelta;
        private static int _scrollFrame = -1;

        static Input()
        {
            Reset();
            Engine.Resetting += Reset;
        }

        /// <summary>The mouse in screen pixels (origin bottom-left), as Unity reports it.</summary>
        public static Vector3 mousePosition { get; internal set; }

        /// <summary>The wheel movement of the current frame.</summary>
        public static Vector2 mouseScrollDelta => _scrollFrame == Time.frameCount ? _scrollDelta : Vector2.zero;

        public static bool GetKey(KeyCode key) => KeyHeld[(int)key];
        public static bool GetKeyDown(KeyCode key) => KeyDownFrame[(int)key] == Time.frameCount;

        public static bool GetMouseButton(int button) => ButtonHeld[button];
        public static bool GetMouseButtonDown(int button) => ButtonDownFrame[button] == Time.frameCount;
        public static bool GetMouseButtonUp(int button) => ButtonUpFrame[button] == Time.frameCount;

        /// <summary>Presses or releases a key; the next frame sees the change.</summary>
        internal static void SetKey(KeyCode key, bool down)
        {
            int k = (int)key;
            if (KeyHeld[k] == down) return;
            KeyHeld[k] = down;
            if (down) KeyDownFrame[k] = Time.frameCount + 1;
        }

        /// <summary>Presses or releases a mouse button (0 left, 1 right, 2 middle); the next frame sees it.</summary>
        internal static void SetMouseButton(int button, bool down)
        {
            if (ButtonHeld[button] == down) return;
            ButtonHeld[button] = down;
            if (down) ButtonDownFrame[button] = Time.frameCount + 1;
            else ButtonUpFrame[button] = Time.frameCount + 1;
        }

        /// <summary>Turns the wheel; the next frame reads the delta, the ones after read zero.</summary>
        internal static void Scroll(float delta)
        {
            _scrollDelta = new Vector2(0f, delta);
            _scrollFrame = Time.frameCount + 1;
        }

        internal static void Reset()
        {
            for (int i = 0; i < KeySlots; i++)
            {
                KeyHeld[i] = false;
                KeyDownFrame[i] = -1;
            }
            for (int i = 0; i < ButtonHeld.Length; i++)
            {
                ButtonHeld[i] = false;
                ButtonDownFrame[i] = ButtonUpFrame[i] = -1;
            }
            _scrollFrame = -1;
            mousePosition = Vector3.zero;
        }
    }
}
