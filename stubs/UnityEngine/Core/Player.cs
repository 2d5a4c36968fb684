// Stand-in for the Unity engine: the player loop. It reads the typed commands (one a line: wait,
// click, rclick, hold, rhold, hover, drag, rdrag, set, key, scroll, mouse, ls, quit), plays them as a
// player's mouse and keyboard would, and runs frames of simulated time between them. A press on
// a UI element goes through the event system's pointer handlers; on the world it moves the mouse
// onto the object and presses there; `click` alone presses where the mouse is, and a press off
// the screen goes to another window, so the game loses focus (OnApplicationFocus) until the next
// press on it. Quitting sends OnApplicationQuit and tears the scene down.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;

namespace UnityEngine.PlayerLoop
{
    public static class Player
    {
        private const int DragSteps = 10;
        private static readonly string[] PathVerbs = { "click", "rclick", "hold", "rhold", "hover", "drag", "rdrag", "set" };
        private static bool _focused = true;
        private static bool _quit;

        /// <summary>Plays the commands read from input until `quit`, its end, or Application.Quit.</summary>
        public static int Run(TextReader input, TextWriter output)
        {
            Begin();
            string line;
            while (!_quit && !Application.quitRequested && (line = input.ReadLine()) != null)
            {
                Command(line, output);
                output.Flush();
            }
            Quit();
            return 0;
        }

        /// <summary>Plays one command and returns what it printed (for tests).</summary>
        public static string Execute(string command)
        {
            Begin();
            var output = new StringWriter();
            Command(command, output);
            if (Application.quitRequested) Quit();
            return output.ToString();
        }

        /// <summary>Clears the engine and the input for a fresh scene in the same process.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Input.Reset();
            _focused = true;
            _quit = false;
        }

        internal static void RunFrames(int n)
        {
            for (int i = 0; i < n && !Application.quitRequested; i++) Engine.Frame(Time.FrameLength);
        }

        internal static void RunFor(float seconds) =>
            RunFrames((int)Math.Ceiling(seconds / Time.FrameLength - 1e-3));

        /// <summary>Installs the main-loop context and runs the first frame (Start) before any command.</summary>
        private static void Begin()
        {
            MainLoopContext.Install();
            MouseEvents.Install();
            if (Time.frameCount == 0) RunFrames(1);
        }

        private static void Command(string line, TextWriter output)
        {
            var parts = line.Trim().Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) return;
            try
            {
                if (!Play(parts, output)) output.WriteLine("bad command: " + line.Trim());
            }
            catch (FormatException)
            {
                output.WriteLine("bad command: " + line.Trim());
            }
        }

        private static bool Play(string[] parts, TextWriter output)
        {
            string verb = parts[0], path = parts.Length > 1 ? parts[1] : null, rest = parts.Length > 2 ? parts[2] : null;
            switch (verb)
            {
                case "quit":
                    Quit();
                    return true;
                case "wait" when path != null:
                    RunFor(Number(path));
                    return true;
                case "ls":
                    List(path, output);
                    return true;
                case "mouse" when rest != null:
                    PointerInput.Leave();
                    Input.mousePosition = new Vector3(Number(path), Number(rest), 0f);
                    RunFrames(1);
                    return true;
                case "scroll" when path != null:
                    Input.Scroll(Number(path));
                    RunFrames(1);
                    return true;
                case "key" when path != null:
                    return Keys(path, output);
                case "click" when path == null:
                    PressWorld(0, 0f);
                    return true;
            }

            if (path == null || Array.IndexOf(PathVerbs, verb) < 0) return false;
            var go = Find(path);
            if (go == null)
            {
                output.WriteLine("no object: " + path);
                return true;
            }
            if (!go.activeInHierarchy)
            {
                output.WriteLine("inactive: " + path);
                return true;
            }
            bool ui = PointerInput.Handles(go);
            if (ui) Focus(true);
            switch (verb)
            {
                case "click":
                case "rclick":
                    if (rest != null) return false;
                    if (ui) PointerInput.Click(go, verb == "click" ? 0 : 1);
                    else PressWorld(go, verb == "click" ? 0 : 1, 0f);
                    break;
                case "hold":
                case "rhold":
                    float seconds = Number(rest);
                    if (ui) PointerInput.Hold(go, verb == "hold" ? 0 : 1, seconds);
                    else PressWorld(go, verb == "hold" ? 0 : 1, seconds);
                    break;
                case "hover":
                    if (ui) PointerInput.Hover(go);
                    else MoveTo(go);
                    break;
                case "drag":
                case "rdrag":
                    if (ui && verb == "rdrag") return false;
                    var delta = (rest ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (delta.Length != 2) return false;
                    var d = new Vector2(Number(delta[0]), Number(delta[1]));
                    if (ui) PointerInput.Drag(go, d);
                    else DragWorld(go, d, verb == "drag" ? 0 : 1);
                    break;
                case "set":
                    if (rest == null) return false;
                    var error = ui ? PointerInput.Set(go, rest) : "not a control: " + path;
                    if (error != null) output.WriteLine(error);
                    break;
                default:
                    return false;
            }
            RunFrames(1);
            return true;
        }

        private static float Number(string s) => float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);

        /// <summary>Presses the keys together for a frame, then releases them.</summary>
        private static bool Keys(string names, TextWriter output)
        {
            var keys = new List<KeyCode>();
            foreach (var name in names.Split('+'))
            {
                if (!Enum.TryParse(name, true, out KeyCode key) || !Enum.IsDefined(typeof(KeyCode), key))
                {
                    output.WriteLine("unknown key: " + name);
                    return true;
                }
                keys.Add(key);
            }
            foreach (var key in keys) Input.SetKey(key, true);
            RunFrames(1);
            foreach (var key in keys) Input.SetKey(key, false);
            RunFrames(1);
            return true;
        }

        /// <summary>The object at a path of names from a scene root, inactive ones included.</summary>
        private static GameObject Find(string path)
        {
            int slash = path.IndexOf('/');
            string rootName = slash < 0 ? path : path.Substring(0, slash);
            foreach (var root in Engine.RootTransforms)
            {
                if (root.isDestroyed || root.gameObject.name != rootName) continue;
                var t = slash < 0 ? root : root.Find(path.Substring(slash + 1));
                if (t != null) return t.gameObject;
            }
            return null;
        }

        /// <summary>Moves the mouse onto a world object: its collider's centre, else its position.</summary>
        private static void MoveTo(GameObject go)
        {
            var collider = go.GetComponent<Collider2D>() ?? go.GetComponentInChildren<Collider2D>();
            Vector3 world = collider != null ? (Vector3)collider.WorldCenter : go.transform.position;
            var cam = Camera.main;
            var screen = cam != null ? cam.WorldToScreenPoint(world) : world;
            PointerInput.Leave();
            Input.mousePosition = new Vector3(screen.x, screen.y, 0f);
        }

        private static void PressWorld(GameObject go, int button, float seconds)
        {
            MoveTo(go);
            PressWorld(button, seconds);
        }

        /// <summary>
        /// Presses at the mouse for one frame (or the seconds given) and releases in the next. A press
        /// outside the screen lands on another window: the game does not see it and loses focus.
        /// </summary>
        private static void PressWorld(int button, float seconds)
        {
            if (!FocusAtMouse()) return;
            Input.SetMouseButton(button, true);
            RunFrames(1);
            if (seconds > 0f) RunFor(seconds);
            Input.SetMouseButton(button, false);
            RunFrames(1);
        }

        private static void DragWorld(GameObject go, Vector2 delta, int button)
        {
            MoveTo(go);
            if (!FocusAtMouse()) return;
            var start = Input.mousePosition;
            Input.SetMouseButton(button, true);
            RunFrames(1);
            for (int i = 1; i <= DragSteps; i++)
            {
                Input.mousePosition = start + (Vector3)(delta * ((float)i / DragSteps));
                RunFrames(1);
            }
            Input.SetMouseButton(button, false);
            RunFrames(1);
        }

        /// <summary>A press inside the screen gives the game focus, one outside takes it away.</summary>
        private static bool FocusAtMouse()
        {
            var m = Input.mousePosition;
            bool inside = m.x >= 0f && m.y >= 0f && m.x < Screen.width && m.y < Screen.height;
            Focus(inside);
            return inside;
        }

        /// <summary>Sends OnApplicationFocus to the scripts when the game's window gains or loses focus.</summary>
        private static void Focus(bool focused)
        {
            if (_focused == focused) return;
            _focused = focused;
            SendToAll("OnApplicationFocus", focused);
        }

        /// <summary>Unity's quit: OnApplicationQuit to every script, then the scene is destroyed.</summary>
        private static void Quit()
        {
            if (_quit) return;
            _quit = true;
            SendToAll("OnApplicationQuit");
            foreach (var root in Engine.RootTransforms.ToArray())
                if (!root.isDestroyed) Engine.DestroyNow(root.gameObject);
        }

        private static void SendToAll(string message, params object[] args)
        {
            foreach (var go in Engine.AllGameObjects().ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.isDestroyed) Engine.Call(mb, message, args);
            }
        }

        /// <summary>
        /// Prints the active hierarchy under the path (or every root, then the cursor and where the
        /// mouse is), one object a line.
        /// </summary>
        private static void List(string path, TextWriter output)
        {
            var text = new StringBuilder();
            if (path == null)
            {
                foreach (var root in Engine.RootTransforms.ToArray())
                    if (!root.isDestroyed && root.gameObject.activeSelf) List(root, 0, text);
                var m = Input.mousePosition;
                text.Append("cursor: ").Append(Cursor.texture != null ? Cursor.texture.name : "default")
                    .Append(" (").Append(Format(m.x)).Append(", ").Append(Format(m.y)).AppendLine(")");
            }
            else
            {
                var go = Find(path);
                if (go == null) text.AppendLine("no object: " + path);
                else if (!go.activeInHierarchy) text.AppendLine(go.name + " (inactive)");
                else List(go.transform, 0, text);
            }
            output.Write(text.ToString());
        }

        private static void List(Transform t, int depth, StringBuilder text)
        {
            var go = t.gameObject;
            var p = t.position;
            text.Append(' ', depth * 2).Append(go.name).Append(" (").Append(Format(p.x)).Append(", ").Append(Format(p.y));
            if (p.z != 0f) text.Append(", ").Append(Format(p.z));
            text.Append(')');
            string separator = ": ";
            foreach (var c in go.components)
            {
                if (c.isDestroyed) continue;
                var description = c.Describe();
                if (string.IsNullOrEmpty(description)) continue;
                text.Append(separator).Append(description);
                separator = "; ";
            }
            text.AppendLine();
            foreach (var child in t.children)
                if (!child.isDestroyed && child.gameObject.activeSelf) List(child, depth + 1, text);
        }

        private static string Format(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
