using Steamworks;
using UnityEngine;

/// <summary>
/// Starts the Steam client API in Awake and shuts it down when destroyed. Answers add-on
/// ownership and asks Steam for screenshots; callers check Initialized before other Steam calls.
/// </summary>
public class SteamManager : MonoSingleton<SteamManager>
{
    public static bool Initialized { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        Initialized = SteamAPI.Init();
        if (!Initialized)
        {
            Debug.LogError("SteamAPI.Init() failed");
        }
    }

    private void OnDestroy()
    {
        if (!Initialized) return;
        SteamAPI.Shutdown();
        Initialized = false;
    }

    /// <summary>
    /// False while Steam is not running, so an add-on counts as owned only when Steam says so.
    /// </summary>
    public static bool HasDLC(uint dlcAppId)
    {
        return Initialized && SteamApps.BIsDlcInstalled(new AppId_t(dlcAppId));
    }

    public void TakeFullScreenScreenshot()
    {
        if (!Initialized) return;
        SteamScreenshots.TriggerScreenshot();
    }
}
