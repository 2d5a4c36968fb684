// Stands in for Steamworks.NET's SteamApps: add-on (DLC) ownership, answered from the account
// kept in SteamStandIn (no add-on owned unless a test marked it).
namespace Steamworks
{
    public static class SteamApps
    {
        public static bool BIsDlcInstalled(AppId_t appID)
        {
            SteamStandIn.EnsureRunning();
            return SteamStandIn.OwnedAddOns.Contains(appID.m_AppId);
        }
    }
}
