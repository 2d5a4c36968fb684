/*
 * Switches the scene into wallpaper mode by moving the wallpaper layers from the main camera to
 * the secondary window's camera. SetWallPaper sets isInOpenProcess, rewires the culling masks,
 * opens the window, shows the wallpaper sprites without their collider, and calls SetWallpaper 0.1
 * s later. The finish event subscribed in Awake then sets isOpen and clears isInOpenProcess.
 */
using UnityEngine;

/// <summary>
/// 壁纸相机
/// </summary>
public class WallPaperCamera : MonoBehaviour
{
    public Camera wallPaperCamera;
    public LayerMask wallPaperMask;
    public SecondWindowCreate secondWindow;
    public SetWindowWallPaper setWindowWallPaper;

    public bool isInOpenProcess;
    public bool isOpen;

    private void Awake()
    {
        setWindowWallPaper.OnSetWallpaperFinished += () =>
        {
            isOpen = true;
            isInOpenProcess = false;
        };
    }

    /// <summary>
    /// 设置壁纸
    /// </summary>
    public void SetWallPaper()
    {
        // Stays true until OnSetWallpaperFinished fires.
        isInOpenProcess = true;
        //设置壁纸
        secondWindow.secondaryCamera.enabled = true;
        //设置主相机Mask状态
        MonoSingleton<GameManager>.Instance.mainCamera.cullingMask &= ~wallPaperMask;
        //设置副相机Mask状态
        secondWindow.secondaryCamera.cullingMask |= wallPaperMask;
        secondWindow.OpenSecondWindow();
        MonoSingleton<Garden>.Instance.wallpaperContainer.SetSpriteActive(true);
        MonoSingleton<Garden>.Instance.wallpaperContainer.SetColliderActive(false);
        // Invoke looks the method up by name, so nameof keeps the string tied to WallPaper. The
        // call comes after the window has been opened.
        Invoke(nameof(WallPaper), 0.1f);
    }

    private void WallPaper()
    {
        setWindowWallPaper.SetWallpaper();
    }

    /// <summary>
    /// 关闭壁纸
    /// </summary>
    public void CloseWallPaper()
    {
        //关闭壁纸
        secondWindow.secondaryCamera.enabled = false;
        //设置主相机Mask状态
        MonoSingleton<GameManager>.Instance.mainCamera.cullingMask |= wallPaperMask;
        // Restores the main camera's wallpaper bits first, then closes the window.
        secondWindow.CloseSecondWindow();
        // Set directly here; isInOpenProcess is not changed.
        isOpen = false;
    }
}
