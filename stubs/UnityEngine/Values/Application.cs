// Stand-in for the Unity engine (UnityEngine.CoreModule): Application (names and version from
// the project settings, persistentDataPath, Quit) and PlayerPrefs. As Unity does on Linux,
// persistentDataPath is $HOME/.config/unity3d/<companyName>/<productName> and PlayerPrefs live in
// the file "prefs" there.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using UnityEngine.PlayerLoop;

namespace UnityEngine
{
    public static partial class Application
    {
        /// <summary>Set by Quit; the player loop quits after the frame that asked for it.</summary>
        internal static bool quitRequested;

        static Application() => Engine.Resetting += () => quitRequested = false;

        public static string productName => ProjectSettings.productName;
        public static string companyName => ProjectSettings.companyName;
        public static string version => ProjectSettings.version;

        /// <summary>Always true here: the scripts run in a player, never in the editor.</summary>
        public static bool isPlaying => true;

        /// <summary>The folder for saved data, read from HOME at each access (and made if missing).</summary>
        public static string persistentDataPath
        {
            get
            {
                string home = Environment.GetEnvironmentVariable("HOME") ?? "";
                string path = Path.Combine(home, ".config", "unity3d", companyName, productName);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit() => quitRequested = true;
    }

    /// <summary>Key/value preferences, persisted in the "prefs" file of persistentDataPath.</summary>
    public static partial class PlayerPrefs
    {
        private static readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        private static string _loadedFrom;

        static PlayerPrefs() => Engine.Resetting += () => _loadedFrom = null;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "prefs");

        /// <summary>Loads the file on first use, and again when HOME or the names changed or after a reset.</summary>
        private static Dictionary<string, object> Prefs
        {
            get
            {
                string path = FilePath;
                if (_loadedFrom == path) return Values;
                Values.Clear();
                _loadedFrom = path;
                if (!File.Exists(path)) return Values;
                try
                {
                    foreach (var e in XDocument.Load(path).Root.Elements("pref"))
                    {
                        string name = (string)e.Attribute("name"), type = (string)e.Attribute("type");
                        if (name == null) continue;
                        if (type == "int") Values[name] = int.Parse(e.Value, CultureInfo.InvariantCulture);
                        else if (type == "float") Values[name] = float.Parse(e.Value, CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + ex.Message);
                    Values.Clear();
                }
                return Values;
            }
        }

        // Unity writes the file at Save and on quit; here every change is written at once, so
        // nothing is lost when the process ends without a quit.
        public static void SetInt(string key, int value) => Set(key, value);

        public static int GetInt(string key, int defaultValue = 0) =>
            Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;

        public static void SetFloat(string key, float value) => Set(key, value);

        public static void DeleteKey(string key)
        {
            if (Prefs.Remove(key)) Save();
        }

        private static void Set(string key, object value)
        {
            Prefs[key] = value;
            Save();
        }

        /// <summary>Writes the preferences to disk.</summary>
        public static void Save()
        {
            var prefs = Prefs;
            var root = new XElement("unity_prefs", new XAttribute("version_major", 1), new XAttribute("version_minor", 1));
            foreach (var kv in prefs)
                root.Add(new XElement("pref", new XAttribute("name", kv.Key),
                    new XAttribute("type", kv.Value is int ? "int" : "float"),
                    kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : kv.Value.ToString()));
            new XDocument(root).Save(_loadedFrom);
        }
    }
}
