using UnityEngine;

/// <summary>
/// The desktop side: window modes, the transparent window, the wallpaper window, the tray icon,
/// and the Steam achievements.
/// </summary>
public static partial class GameScene
{
    private static void BuildDesktop()
    {
        managers.AddComponent<WindowController>();
        gameManager.transparentWindows = managers.AddComponent<TranspareWindows>();
        var wallpaper = managers.AddComponent<SetWindowWallPaper>();
        managers.AddComponent<UnityContextMenu>().icon = BlankTexture("TrayIcon");

        var secondWindow = Child(mainCamera, "SecondWindow");
        var secondWindowCreate = secondWindow.AddComponent<SecondWindowCreate>();
        secondWindowCreate.secondaryCamera = Child(secondWindow, "Camera").AddComponent<Camera>();
        secondWindowCreate.secondaryCamera.enabled = false;
        Set(wallPaperCamera, ("secondWindow", secondWindowCreate), ("setWindowWallPaper", wallpaper));

        steam.AddComponent<SteamSDK.SteamAchievementManager>();
    }
}
