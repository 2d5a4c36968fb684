namespace Steamworks { public static class SteamAPI {} }
