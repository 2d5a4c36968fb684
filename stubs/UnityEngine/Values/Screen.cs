// Stand-in for the Unity engine (UnityEngine.CoreModule): the screen, displays and cursor of a
// player window on a 1920x1080 display: Screen (and UnityEngine.Device.Screen, the same
// screen), Display, Cursor (keeps the cursor texture set last).
namespace UnityEngine
{
    public static partial class Screen
    {
        internal const int DisplayWidth = 1920, DisplayHeight = 1080;

        private static int _width = DisplayWidth, _height = DisplayHeight;

        static Screen() => Engine.Resetting += () =>
        {
            _width = DisplayWidth;
            _height = DisplayHeight;
        };

        /// <summary>The window's width in pixels.</summary>
        public static int width => _width;

        /// <summary>The window's height in pixels.</summary>
        public static int height => _height;

        /// <summary>Sizes the window; fullscreen has no reader here (no Screen.fullScreen).</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            _width = width;
            _height = height;
        }
    }

    public partial class Display
    {
        /// <summary>The connected displays: this machine has two (the desktop stand-in's monitors).</summary>
        public static Display[] displays { get; } = { new Display(), new Display() };

        private Display()
        {
        }
    }

    public enum CursorMode
    {
        ForceSoftware = 1,
    }

    public static partial class Cursor
    {
        /// <summary>The cursor texture set last (null: the system's arrow).</summary>
        internal static Texture2D texture;

        static Cursor() => Engine.Resetting += () => texture = null;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
        }
    }
}

namespace UnityEngine.Device
{
    /// <summary>The screen of the device the player runs on: the same as UnityEngine.Screen.</summary>
    public static class Screen
    {
        public static int width => UnityEngine.Screen.width;
        public static int height => UnityEngine.Screen.height;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The scene is built in code (GameScene) and never loaded by name, so nothing here is called.</summary>
    public static partial class SceneManager
    {
    }
}
