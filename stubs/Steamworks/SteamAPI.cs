// Stands in for the Steam client and Steamworks.NET: SteamAPI, AppId_t, SteamUtils, and
// SteamStandIn, the client's state (running, the add-ons this account owns, the requests the game
// made of the overlay and screenshots) with the hooks a test uses. The client runs and owns the
// base game; it owns no add-on until a test calls SteamStandIn.MarkAddOnOwned.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        public static bool Init()
        {
            SteamStandIn.Running = true;
            SteamUserStats.Load();
            return true;
        }

        public static void Shutdown() => SteamStandIn.Running = false;
    }

    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
        public override string ToString() => m_AppId.ToString();
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            SteamStandIn.EnsureRunning();
            return new AppId_t(SteamStandIn.AppId);
        }
    }

    public static class SteamStandIn
    {
        /// <summary>The base game's app id: 480, Valve's public test app, as in steam_appid.txt during development.</summary>
        public const uint AppId = 480;

        internal static bool Running { get; set; }

        internal static readonly HashSet<uint> OwnedAddOns = new HashSet<uint>();

        /// <summary>Overlay and screenshot requests, in order, as logged.</summary>
        public static readonly List<string> Requests = new List<string>();

        /// <summary>Test hook: this account now owns the add-on (DLC) with the given app id.</summary>
        public static void MarkAddOnOwned(uint appId) => OwnedAddOns.Add(appId);

        /// <summary>
        /// Test hook: back to the start of a new process: no add-on owned, no requests, and no stats
        /// or achievements in memory (SteamAPI.Init reads the account's again from its file under HOME).
        /// </summary>
        public static void Reset()
        {
            OwnedAddOns.Clear();
            Requests.Clear();
            SteamUserStats.Clear();
        }

        internal static void Request(string request)
        {
            Requests.Add(request);
            Console.Error.WriteLine("Steam: " + request);
        }

        internal static void EnsureRunning()
        {
            if (!Running) throw new InvalidOperationException("Steamworks is not initialized.");
        }
    }
}
