// Stand-in for the Unity engine (UnityEngine.CoreModule): the asset types. ScriptableObject
// (CreateInstance runs Awake then OnEnable; live instances are registered), Resources (text
// assets from the Resources folder beside the exe, FindObjectsOfTypeAll over live assets),
// TextAsset, Texture/Texture2D, Sprite, Shader property ids, Material and MaterialPropertyBlock.
// Nothing is drawn: materials keep the values set on them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class ScriptableObject : Object
    {
        /// <summary>The live ScriptableObjects, as Resources.FindObjectsOfTypeAll sees them.</summary>
        internal static readonly List<ScriptableObject> Live = new List<ScriptableObject>();

        static ScriptableObject() => Engine.Resetting += Live.Clear;

        public ScriptableObject() => Live.Add(this);

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.Awaken();
            return so;
        }

        /// <summary>Runs Awake then OnEnable, as Unity does when an instance is made.</summary>
        internal void Awaken()
        {
            Send("Awake");
            Send("OnEnable");
        }

        private void Send(string message)
        {
            var m = Engine.FindMessage(GetType(), message);
            if (m == null || m.GetParameters().Length != 0) return;
            try
            {
                m.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Engine.LogError(e.InnerException);
            }
        }
    }

    public static partial class Resources
    {
        private static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();

        static Resources() => Engine.Resetting += Loaded.Clear;

        /// <summary>
        /// Loads the asset at path (no extension) from the Resources folder beside the exe; only text
        /// assets are files here, so any other type is not found (null).
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) != typeof(TextAsset) && typeof(T) != typeof(Object)) return null;
            if (Loaded.TryGetValue(path, out var cached) && cached) return cached as T;
            string full = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            string found = Directory.GetFiles(dir, file + ".*").OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == file);
            if (found == null) return null;
            var asset = new TextAsset(File.ReadAllText(found)) { name = file };
            Loaded[path] = asset;
            return asset as T;
        }

        /// <summary>Every live object of type T that is an asset (ScriptableObject), loaded or made.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
            ScriptableObject.Live.Where(o => !o.isDestroyed).OfType<T>().ToArray();
    }

    public partial class TextAsset : Object
    {
        private readonly string _text;

        public TextAsset(string text) => _text = text ?? "";

        public string text => _text;

        public override string ToString() => _text;
    }

    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public partial class Texture2D : Texture
    {
        /// <summary>A new empty (transparent) texture.</summary>
        public Texture2D(int width, int height)
        {
            base.width = width;
            base.height = height;
        }

        /// <summary>The pixel at (x, y): nothing writes pixels here, so every texture stays transparent.</summary>
        public Color GetPixel(int x, int y) => Color.clear;
    }

    public sealed partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>The pivot in pixels from the rect's bottom-left corner.</summary>
        public Vector2 pivot { get; private set; }

        public float pixelsPerUnit { get; private set; }

        /// <summary>The sprite's box in its own local space (units), around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                var size = new Vector2(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit);
                var center = new Vector2((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit);
                return new Bounds(center, size);
            }
        }

        private Sprite()
        {
        }

        /// <summary>A sprite over rect of texture; pivot is normalized (0..1) in the rect.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
            };
    }

    public sealed partial class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();

        private Shader()
        {
        }

        /// <summary>A unique id per property name, the same for the whole run.</summary>
        public static int PropertyToID(string name)
        {
            lock (Ids)
            {
                if (!Ids.TryGetValue(name, out int id)) Ids[name] = id = Ids.Count + 1;
                return id;
            }
        }
    }

    public partial class Material : Object
    {
        /// <summary>The values set on this material, by property id.</summary>
        internal readonly Dictionary<int, object> properties = new Dictionary<int, object>();

        /// <summary>A material of the engine's own (the renderers' default ones).</summary>
        internal Material(string name) => this.name = name;

        /// <summary>A copy of source, with its name and values.</summary>
        public Material(Material source)
        {
            name = source.name;
            foreach (var kv in source.properties) properties[kv.Key] = kv.Value;
        }

        public void SetFloat(int nameID, float value) => properties[nameID] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => properties[nameID] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => properties[nameID] = value;
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
    }

    public sealed partial class MaterialPropertyBlock
    {
    }
}
