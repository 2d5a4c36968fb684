// Stands in for Steamworks.NET's overlay and screenshot calls (SteamFriends, SteamScreenshots):
// each request is logged to standard error and kept in SteamStandIn.Requests.
namespace Steamworks
{
    public enum EOverlayToStoreFlag
    {
        k_EOverlayToStoreFlag_None = 0,
    }

    public static class SteamFriends
    {
        public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag)
        {
            SteamStandIn.EnsureRunning();
            SteamStandIn.Request("overlay store page " + nAppID + " " + eFlag);
        }
    }

    public static class SteamScreenshots
    {
        public static void TriggerScreenshot()
        {
            SteamStandIn.EnsureRunning();
            SteamStandIn.Request("screenshot");
        }
    }
}
