// Stands in for Steamworks.NET's SteamUserStats: the user's stats and achievements, kept for the
// account as the Steam client keeps them, in the stand-in's own file $HOME/.steam-stand-in/stats-480
// (one "int NAME VALUE", "float NAME VALUE" or "achievement NAME" a line), read at SteamAPI.Init
// and written by StoreStats and SetAchievement. Every stat name counts as defined and starts at 0.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Steamworks
{
    /// <summary>
    /// Holds stats and achievements in three in-memory tables that Load fills and Save rewrites
    /// whole. Unlike the Steam client, GetAchievement and SetAchievement return true even for an
    /// achievement name the app never defined. SetAchievement also saves at once, where Steam keeps
    /// the unlock local until StoreStats.
    /// </summary>
    public static class SteamUserStats
    {
        private static readonly Dictionary<string, int> IntStats = new Dictionary<string, int>();
        private static readonly Dictionary<string, float> FloatStats = new Dictionary<string, float>();
        private static readonly HashSet<string> Achieved = new HashSet<string>();

        private static string FilePath =>
            Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "", ".steam-stand-in", "stats-" + SteamStandIn.AppId);

        internal static void Clear()
        {
            IntStats.Clear();
            FloatStats.Clear();
            Achieved.Clear();
        }

        /// <summary>Reads the account's stats and achievements from the file, if there is one.</summary>
        internal static void Load()
        {
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split(' ');
                if (parts[0] == "int") IntStats[parts[1]] = int.Parse(parts[2], CultureInfo.InvariantCulture);
                else if (parts[0] == "float") FloatStats[parts[1]] = float.Parse(parts[2], CultureInfo.InvariantCulture);
                else if (parts[0] == "achievement") Achieved.Add(parts[1]);
            }
        }

        private static void Save()
        {
            var lines = new List<string>();
            foreach (var kv in IntStats) lines.Add("int " + kv.Key + " " + kv.Value.ToString(CultureInfo.InvariantCulture));
            foreach (var kv in FloatStats) lines.Add("float " + kv.Key + " " + kv.Value.ToString("R", CultureInfo.InvariantCulture));
            foreach (string name in Achieved) lines.Add("achievement " + name);
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, lines);
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            SteamStandIn.EnsureRunning();
            pbAchieved = Achieved.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            SteamStandIn.EnsureRunning();
            if (Achieved.Add(pchName)) Console.Error.WriteLine("Steam: achievement unlocked " + pchName);
            Save();
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            SteamStandIn.EnsureRunning();
            IntStats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool GetStat(string pchName, out float pData)
        {
            SteamStandIn.EnsureRunning();
            FloatStats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            SteamStandIn.EnsureRunning();
            IntStats[pchName] = nData;
            return true;
        }

        public static bool SetStat(string pchName, float fData)
        {
            SteamStandIn.EnsureRunning();
            FloatStats[pchName] = fData;
            return true;
        }

        public static bool StoreStats()
        {
            SteamStandIn.EnsureRunning();
            Save();
            return true;
        }
    }
}
