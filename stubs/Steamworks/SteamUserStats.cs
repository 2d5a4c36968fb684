// Stands in for Steamworks.NET's SteamUserStats: the user's stats and achievements, kept in
// memory for the life of the process. Every stat name counts as defined and starts at 0.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static readonly Dictionary<string, int> IntStats = new Dictionary<string, int>();
        private static readonly Dictionary<string, float> FloatStats = new Dictionary<string, float>();
        private static readonly HashSet<string> Achieved = new HashSet<string>();

        internal static void Clear()
        {
            IntStats.Clear();
            FloatStats.Clear();
            Achieved.Clear();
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
            return true;
        }
    }
}
