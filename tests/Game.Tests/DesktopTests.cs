using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Steamworks;
using SteamSDK;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 10: the window modes on the desktop stand-in (read back through user32 as Windows
/// would answer), the tray menu, add-ons, achievements and the Steam overlay.
/// </summary>
public class DesktopTests : GameTest
{
    private const int GWL_EXSTYLE = -20;
    private const int WS_EX_TOPMOST = 0x8;
    private const int WS_EX_TRANSPARENT = 0x20;
    private const int WS_EX_TOOLWINDOW = 0x80;

    [DllImport("user32.dll")]
    private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

    [DllImport("user32.dll")]
    private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

    [DllImport("user32.dll")]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    private static extern IntPtr GetParent(IntPtr hWnd);

    [DllImport("user32.dll")]
    private static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);

    [DllImport("user32.dll")]
    private static extern bool IsIconic(IntPtr hWnd);

    [DllImport("user32.dll")]
    private static extern IntPtr GetActiveWindow();

    [DllImport("user32.dll")]
    private static extern bool IsWindowVisible(IntPtr hWnd);

    private static IntPtr GameWindow => FindWindow(null, Application.productName);

    private static bool HasExStyle(IntPtr window, int style) => (GetWindowLong(window, GWL_EXSTYLE) & style) != 0;

    private static RECT Rect(IntPtr window)
    {
        var rect = new RECT();
        GetWindowRect(window, ref rect);
        return rect;
    }

    private void OpenBox() => Do("click Game/Canvas/Announcement/Close", "click Game/World/Garden/WoodBox");

    private void OpenSettings()
    {
        OpenBox();
        Do("click Game/Canvas/GameUI/Setting");
    }

    /// <summary>Clicks an item of the tray icon's menu, as the shell does.</summary>
    private static void Tray(string item)
    {
        var icon = (System.Windows.Forms.NotifyIcon)typeof(UnityContextMenu)
            .GetField("notifyIcon", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(UnityEngine.Object.FindObjectOfType<UnityContextMenu>());
        icon.ContextMenu.MenuItems.Cast<System.Windows.Forms.MenuItem>().Single(m => m.Text == item).PerformClick();
    }

    private static int Unlocks(string log, string achievement) =>
        Regex.Matches(log, "Steam: achievement unlocked " + achievement + "\\b").Count;

    [Fact]
    public void OnTopFromTheWoodBoxSettingsAndTrayIsSetOnTheWindowSavedAndRestored()
    {
        OpenBox();
        Assert.False(HasExStyle(GameWindow, WS_EX_TOPMOST));

        Assert.Contains("image=topSprite", Do("click Game/Canvas/WoodBoxUI/Top", "ls Game/Canvas/WoodBoxUI/Top"));
        Assert.True(HasExStyle(GameWindow, WS_EX_TOPMOST));
        Assert.Contains("toggle=on", Do("click Game/Canvas/GameUI/Setting", "ls Game/Canvas/GameUI/SettingPage/OnTop"));

        Tray("置顶");
        Assert.False(HasExStyle(GameWindow, WS_EX_TOPMOST));
        Assert.Contains("toggle=off", Do("ls Game/Canvas/GameUI/SettingPage/OnTop"));

        Do("click Game/Canvas/GameUI/SettingPage/OnTop");
        Assert.True(HasExStyle(GameWindow, WS_EX_TOPMOST));

        Restart();
        Assert.True(HasExStyle(GameWindow, WS_EX_TOPMOST));
        Assert.True(GameManager.Instance.transparentWindows.isGameTop);
    }

    [Fact]
    public void WallpaperModeMountsTheSecondWindowBehindTheIconsAndLeavingItClosesIt()
    {
        OpenSettings();
        Do("click Game/Canvas/GameUI/SettingPage/DesktopWallPaperButton", "wait 0.5");

        IntPtr second = SecondWindowCreate.secondWindowHandle;
        IntPtr progman = FindWindow("Progman", null);
        IntPtr workerW = FindWindowEx(progman, FindWindowEx(progman, IntPtr.Zero, "SHELLDLL_DefView", null), "WorkerW", null);
        Assert.NotEqual(IntPtr.Zero, workerW);
        Assert.Equal(workerW, GetParent(second));
        RECT rect = Rect(second);
        Assert.Equal((0, 0, 1920, 1080), (rect.Left, rect.Top, rect.Width, rect.Height));
        Assert.True(HasExStyle(second, WS_EX_TRANSPARENT));
        Assert.Equal(WallPaperType.Wallpaper, WindowController.Instance.currentWallPaperType);
        Assert.Contains("your desktop", Do("ls Game/Canvas/Tips"));

        Do("click Game/Canvas/GameUI/SettingPage/DesktopWallPaperButton", "wait 0.5");
        Assert.Equal(IntPtr.Zero, SecondWindowCreate.secondWindowHandle);
        Assert.Equal(IntPtr.Zero, FindWindowEx(workerW, IntPtr.Zero, null, null));
        Assert.Equal(WallPaperType.None, WindowController.Instance.currentWallPaperType);
        Assert.False(GameManager.Instance.cameraController.wallpaperCamera.isOpen);
    }

    [Fact]
    public void FullScreenFromTheWoodBoxShowsTheSceneWallpaperAndBackAndWeatherObeysTheMode()
    {
        // Weather limited to full screen (the settings' weather switch off).
        OpenSettings();
        Do("click Game/Canvas/GameUI/SettingPage/ToggleWeatherButton");
        Assert.False(WeatherEffectController.Instance.CanPlayWeather());

        string fullScreen = Do("click Game/Canvas/WoodBoxUI/Wallpaper", "ls Game/Canvas/WoodBoxUI/Wallpaper",
            "ls Game/World/Garden/Wallpaper", "wait 25", "ls Game/Late/Weather");
        Assert.Equal(WallPaperType.BorderlessFullScreen, WindowController.Instance.currentWallPaperType);
        Assert.Contains("image=wallpaperSprite", fullScreen);
        Assert.Contains("WallPaper(Clone)", fullScreen);
        Assert.Contains("playing", fullScreen);

        string back = Do("click Game/Canvas/WoodBoxUI/Wallpaper", "wait 3", "ls Game/World/Garden", "ls Game/Late/Weather");
        Assert.Equal(WallPaperType.None, WindowController.Instance.currentWallPaperType);
        Assert.DoesNotContain("WallPaper(Clone)", back);
        Assert.DoesNotContain("playing", back);

        Do("click Game/Canvas/GameUI/SettingPage/DesktopWallPaperButton", "wait 0.5");
        Assert.False(WeatherEffectController.Instance.CanPlayWeather());
    }

    [Fact]
    public void MinimizeFromTheWoodBoxAndRestoreFromTheTray()
    {
        OpenBox();
        Do("click Game/Canvas/WoodBoxUI/MinSize");
        Assert.True(IsIconic(GameWindow));
        Assert.Equal(IntPtr.Zero, GetActiveWindow());

        Tray("恢复最小化");
        Assert.False(IsIconic(GameWindow));
        Assert.Equal(GameWindow, GetActiveWindow());
    }

    [Fact]
    public void TheTaskbarIconToggleMakesTheWindowAToolWindowSavedAndRestored()
    {
        OpenSettings();
        Do("set Game/Canvas/GameUI/SettingPage/ShowTaskbarIconToggle off");
        Assert.True(HasExStyle(GameWindow, WS_EX_TOOLWINDOW));
        Assert.True(IsWindowVisible(GameWindow));

        Restart();
        Assert.True(HasExStyle(GameWindow, WS_EX_TOOLWINDOW));
        OpenSettings();
        Assert.Contains("toggle=off", Do("ls Game/Canvas/GameUI/SettingPage/ShowTaskbarIconToggle"));
        Do("set Game/Canvas/GameUI/SettingPage/ShowTaskbarIconToggle on");
        Assert.False(HasExStyle(GameWindow, WS_EX_TOOLWINDOW));
    }

    [Fact]
    public void WithoutATaskbarIconMinimizeHidesTheWindowAndTheTrayShowsItAgain()
    {
        OpenSettings();
        Do("set Game/Canvas/GameUI/SettingPage/ShowTaskbarIconToggle off", "click Game/Canvas/WoodBoxUI/MinSize");
        Assert.False(IsWindowVisible(GameWindow));
        Assert.False(IsIconic(GameWindow));

        Tray("恢复最小化");
        Assert.True(IsWindowVisible(GameWindow));
        Assert.Equal(GameWindow, GetActiveWindow());
    }

    [Fact]
    public void QuitFromTheTraySavesAndQuits()
    {
        Do("click Game/Canvas/Announcement/Close", "wait 1");
        string save = Path.Combine(Application.persistentDataPath, "GameData.json");
        File.Delete(save);

        Tray("退出游戏");
        Assert.True(File.Exists(save));
        Do("wait 1");
        Assert.Null(UnityEngine.Object.FindObjectOfType<GameManager>());
    }
}
