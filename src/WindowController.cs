using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Switches the game between its window modes: the transparent window on the desktop (None),
/// borderless full screen with the scene's wallpaper behind the garden, and desktop-wallpaper
/// mode, where the wallpaper camera draws the wallpaper into a second window mounted behind the
/// desktop icons. Each button toggles its mode on and off.
/// </summary>
public class WindowController : MonoSingleton<WindowController>
{
    public WallPaperType currentWallPaperType = WallPaperType.None;

    [HideInInspector] public UnityAction<WallPaperType> OnChangeWallPaper;

    public void SetFullScreen()
    {
        ChangeWallPaper(currentWallPaperType == WallPaperType.BorderlessFullScreen
            ? WallPaperType.None
            : WallPaperType.BorderlessFullScreen);
    }

    public void SetWallPaper()
    {
        ChangeWallPaper(currentWallPaperType == WallPaperType.Wallpaper ? WallPaperType.None : WallPaperType.Wallpaper);
    }

    private void ChangeWallPaper(WallPaperType type)
    {
        WallPaperCamera wallPaperCamera = MonoSingleton<GameManager>.Instance.cameraController.wallpaperCamera;
        // A wallpaper still being mounted finishes before the mode changes again.
        if (wallPaperCamera.isInOpenProcess) return;
        if (currentWallPaperType == WallPaperType.Wallpaper)
        {
            wallPaperCamera.CloseWallPaper();
        }

        // In full screen the scene's wallpaper and its collider fill the window, so clicks anywhere
        // land on the game; otherwise the desktop shows through.
        MonoSingleton<Garden>.Instance.wallpaperContainer.SetActive(type == WallPaperType.BorderlessFullScreen);
        if (type == WallPaperType.Wallpaper)
        {
            wallPaperCamera.SetWallPaper();
        }

        currentWallPaperType = type;
        OnChangeWallPaper?.Invoke(type);
    }
}
