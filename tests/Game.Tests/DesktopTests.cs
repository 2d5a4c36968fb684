/*
 * Drives the running game with typed commands through Do, then reads the real window state back
 * through user32 calls (extended style bits, parent, rectangle, minimized, visible, active) and
 * compares it with the game's own fields. Reflection reaches private state that has no command:
 * the tray's NotifyIcon, the achievement assets' required counts and a cached window handle.
 * Achievement tests first lower a required count with Needs, then act, then count unlock lines in
 * Log with Unlocks and read the cumulative Steam stat with Stat. Restart between phases checks
 * what survives a save and reload, and SecondStart launches a separate process on the same HOME.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Steamworks;
using SteamSDK;
using UnityEngine;
using UnityEngine.PlayerLoop;
using Xunit;

/// <summary>
/// Issue 10: the window modes on the desktop stand-in (read back through user32 as Windows
/// would answer), the tray menu, add-ons, achievements and the Steam overlay.
/// </summary>
public class DesktopTests : GameTest
{
    /// <summary>
    /// GWL_EXSTYLE is the GetWindowLong index for the extended style word; the WS_EX_ constants
    /// below are single bits in that word, tested one at a time by HasExStyle.
    /// </summary>
    private const int GWL_EXSTYLE = -20;
    private const int WS_EX_TOPMOST = 0x8;
    private const int WS_EX_TRANSPARENT = 0x20;
    private const int WS_EX_TOOLWINDOW = 0x80;
    private const int WS_EX_APPWINDOW = 0x40000;
    /// <summary>
    /// Passed to Start so the Steam account owns this add-on; the default Start passes 0, which
    /// marks nothing owned.
    /// </summary>
    private const uint Dlc0AppId = 1000010;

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

    /// <summary>
    /// Looked up anew on each access by the window title Application.productName, so after Restart
    /// it finds the new window; it is IntPtr.Zero when no such window exists.
    /// </summary>
    private static IntPtr GameWindow => FindWindow(null, Application.productName);

    /// <summary>
    /// Masks the whole extended style with one flag, e.g. a style of 0x40008 &amp; WS_EX_TOPMOST
    /// (0x8) gives 0x8, so true, while &amp; WS_EX_TOOLWINDOW (0x80) gives 0, so false.
    /// </summary>
    private static bool HasExStyle(IntPtr window, int style) => (GetWindowLong(window, GWL_EXSTYLE) & style) != 0;

    /// <summary>
    /// GetWindowRect's result is not checked; when it fails, the returned RECT stays all zeros, and
    /// the size comparisons then fail.
    /// </summary>
    private static RECT Rect(IntPtr window)
    {
        var rect = new RECT();
        GetWindowRect(window, ref rect);
        return rect;
    }

    /// <summary>
    /// The WoodBoxUI and GameUI paths used by the tests below are only clicked after this has run,
    /// either directly or through OpenSettings.
    /// </summary>
    private void OpenBox() => Do("click Game/Canvas/Announcement/Close", "click Game/World/Garden/WoodBox");

    private void OpenSettings()
    {
        OpenBox();
        // Opens SettingPage under GameUI, the page whose buttons and toggles the tests address
        // next.
        Do("click Game/Canvas/GameUI/Setting");
    }

    /// <summary>
    /// Pulls the private notifyIcon field from the single UnityContextMenu found in the scene; Tray
    /// and TrayDoubleClick both go through it, so a scene without that component fails there.
    /// </summary>
    private static System.Windows.Forms.NotifyIcon TrayIcon() => (System.Windows.Forms.NotifyIcon)typeof(UnityContextMenu)
        .GetField("notifyIcon", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(UnityEngine.Object.FindObjectOfType<UnityContextMenu>());

    /// <summary>Clicks an item of the tray icon's menu, as the shell does.</summary>
    private static void Tray(string item) =>
        TrayIcon().ContextMenu.MenuItems.Cast<System.Windows.Forms.MenuItem>().Single(m => m.Text == item).PerformClick();

    /// <summary>Double-clicks the tray icon, as the shell reports it.</summary>
    private static void TrayDoubleClick() =>
        typeof(System.Windows.Forms.NotifyIcon).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(TrayIcon(), new object[] { EventArgs.Empty });

    /// <summary>How often Steam unlocked the achievement so far.</summary>
    private int Unlocks(string achievement) =>
        Regex.Matches(Log.ToString(), "Steam: achievement unlocked " + achievement + "\\b").Count;

    private static int Stat(string name)
    {
        // GetStat's return value is ignored, so a stat Steam does not know reads as the out
        // parameter's default, 0.
        SteamUserStats.GetStat(name, out int value);
        return value;
    }

    /// <summary>Sets the count an achievement asks for (its asset's requiredNum, scene data).</summary>
    private static void Needs(string achievement, int count) =>
        ((List<SteamAchievementDataSO>)typeof(SteamAchievementManager).GetField("achievements", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(SteamAchievementManager.Instance)).Single(a => a.achievementData.AchievementID == achievement).requiredNum = count;

    /// <summary>
    /// One state behind three controls: the wood box's Top button, the settings toggle and the tray
    /// item each flip the same flag, and each view follows the others.
    /// </summary>
    [Fact]
    public void OnTopFromTheWoodBoxSettingsAndTrayIsSetOnTheWindowSavedAndRestored()
    {
        // A new HOME starts with no saved setting, so the window begins without the topmost bit.
        OpenBox();
        Assert.False(HasExStyle(GameWindow, WS_EX_TOPMOST));

        // Clicking Top both sets the window's topmost bit and swaps the button's image; the
        // settings toggle, opened next, already reads on.
        Assert.Contains("image=topSprite", Do("click Game/Canvas/WoodBoxUI/Top", "ls Game/Canvas/WoodBoxUI/Top"));
        Assert.True(HasExStyle(GameWindow, WS_EX_TOPMOST));
        Assert.Contains("toggle=on", Do("click Game/Canvas/GameUI/Setting", "ls Game/Canvas/GameUI/SettingPage/OnTop"));

        // The tray item clears the bit, and the settings toggle follows without being touched.
        Tray("置顶");
        Assert.False(HasExStyle(GameWindow, WS_EX_TOPMOST));
        Assert.Contains("toggle=off", Do("ls Game/Canvas/GameUI/SettingPage/OnTop"));

        Do("click Game/Canvas/GameUI/SettingPage/OnTop");
        Assert.True(HasExStyle(GameWindow, WS_EX_TOPMOST));

        // Restart quits, which saves, then rebuilds; the topmost bit is set on the new window, and
        // isGameTop carries the saved value.
        Restart();
        Assert.True(HasExStyle(GameWindow, WS_EX_TOPMOST));
        Assert.True(GameManager.Instance.transparentWindows.isGameTop);
    }

    /// <summary>
    /// Wallpaper mode creates a second window, reparents it under the desktop's WorkerW and leaves
    /// it there while the game window minimizes; a second press tears it all down.
    /// </summary>
    [Fact]
    public void WallpaperModeMountsTheSecondWindowBehindTheIconsAndLeavingItClosesIt()
    {
        OpenSettings();
        // The half-second wait gives the second window time to be created and reparented before
        // its handle is read.
        Do("click Game/Canvas/GameUI/SettingPage/DesktopWallPaperButton", "wait 0.5");

        IntPtr second = SecondWindowCreate.secondWindowHandle;
        IntPtr progman = FindWindow("Progman", null);
        // Searches Progman's children for a WorkerW that comes after the SHELLDLL_DefView child,
        // which is the window the assertion below expects the wallpaper to be parented to.
        IntPtr workerW = FindWindowEx(progman, FindWindowEx(progman, IntPtr.Zero, "SHELLDLL_DefView", null), "WorkerW", null);
        Assert.NotEqual(IntPtr.Zero, workerW);
        Assert.Equal(workerW, GetParent(second));
        RECT rect = Rect(second);
        // The wallpaper window is expected to cover exactly 1920x1080 from the origin, the size of
        // the first monitor these tests assume.
        Assert.Equal((0, 0, 1920, 1080), (rect.Left, rect.Top, rect.Width, rect.Height));
        Assert.True(HasExStyle(second, WS_EX_TRANSPARENT));
        Assert.Equal(WallPaperType.Wallpaper, WindowController.Instance.currentWallPaperType);
        Assert.Contains("your desktop", Do("ls Game/Canvas/Tips"));

        // The wood box's minimize minimizes the game's window; the wallpaper stays. As in a new
        // process, no handle is cached yet by an earlier minimize (another test's, in this process).
        typeof(WindowsFunc).GetField("cachedWindowHandle", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, IntPtr.Zero);
        Do("click Game/Canvas/WoodBoxUI/MinSize");
        Assert.True(IsIconic(GameWindow));
        Assert.True(IsWindowVisible(second));
        Assert.False(IsIconic(second));

        // Pressing the button again leaves wallpaper mode: the static handle is zeroed, WorkerW
        // has no child left, the mode is None and the wallpaper camera is closed.
        Do("click Game/Canvas/GameUI/SettingPage/DesktopWallPaperButton", "wait 0.5");
        Assert.Equal(IntPtr.Zero, SecondWindowCreate.secondWindowHandle);
        // FindWindowEx with no class and no title returns WorkerW's first child, so IntPtr.Zero
        // means none remains.
        Assert.Equal(IntPtr.Zero, FindWindowEx(workerW, IntPtr.Zero, null, null));
        Assert.Equal(WallPaperType.None, WindowController.Instance.currentWallPaperType);
        Assert.False(GameManager.Instance.cameraController.wallpaperCamera.isOpen);
    }

    [Fact]
    public void FullScreenFromTheWoodBoxShowsTheSceneWallpaperAndBackAndWeatherObeysTheMode()
    {
        // Weather limited to full screen (the settings' weather switch off).
        OpenSettings();
        // Turning the settings weather switch off is expected to confine weather to full screen,
        // so in the plain window CanPlayWeather is false.
        Do("click Game/Canvas/GameUI/SettingPage/ToggleWeatherButton");
        Assert.False(WeatherEffectController.Instance.CanPlayWeather());

        // The outputs of all five commands come back as one string; the 25-second wait lets the
        // weather begin, so the contains checks below look for the sprite, the cloned wallpaper
        // and "playing" anywhere in it.
        string fullScreen = Do("click Game/Canvas/WoodBoxUI/Wallpaper", "ls Game/Canvas/WoodBoxUI/Wallpaper",
            "ls Game/World/Garden/Wallpaper", "wait 25", "ls Game/Late/Weather");
        Assert.Equal(WallPaperType.BorderlessFullScreen, WindowController.Instance.currentWallPaperType);
        Assert.Contains("image=wallpaperSprite", fullScreen);
        Assert.Contains("WallPaper(Clone)", fullScreen);
        Assert.Contains("playing", fullScreen);

        // A second click on the same button returns to None and removes the cloned wallpaper from
        // the garden.
        Assert.DoesNotContain("WallPaper(Clone)", Do("click Game/Canvas/WoodBoxUI/Wallpaper", "ls Game/World/Garden/Wallpaper"));
        Assert.Equal(WallPaperType.None, WindowController.Instance.currentWallPaperType);
        // After three seconds in the window again, the weather no longer reports playing.
        Assert.DoesNotContain("playing", Do("wait 3", "ls Game/Late/Weather"));

        // Desktop wallpaper mode is not full screen either, so the weather still may not play.
        Do("click Game/Canvas/GameUI/SettingPage/DesktopWallPaperButton", "wait 0.5");
        Assert.False(WeatherEffectController.Instance.CanPlayWeather());
    }

    [Fact]
    public void MinimizeFromTheWoodBoxAndRestoreFromTheTray()
    {
        OpenBox();
        Do("click Game/Canvas/WoodBoxUI/MinSize");
        Assert.True(IsIconic(GameWindow));
        // With the game minimized, GetActiveWindow reports no active window for this thread.
        Assert.Equal(IntPtr.Zero, GetActiveWindow());

        // The tray item both restores the window and makes it the active one again.
        Tray("恢复最小化");
        Assert.False(IsIconic(GameWindow));
        Assert.Equal(GameWindow, GetActiveWindow());
    }

    [Fact]
    public void TheTaskbarIconToggleMakesTheWindowAToolWindowSavedAndRestored()
    {
        OpenSettings();
        // Turning the toggle off swaps WS_EX_APPWINDOW for WS_EX_TOOLWINDOW, which keeps the
        // window off the taskbar while it stays visible.
        Do("set Game/Canvas/GameUI/SettingPage/ShowTaskbarIconToggle off");
        Assert.True(HasExStyle(GameWindow, WS_EX_TOOLWINDOW));
        Assert.False(HasExStyle(GameWindow, WS_EX_APPWINDOW));
        Assert.True(IsWindowVisible(GameWindow));

        // The setting is saved, so the new window after Restart is a tool window from the start,
        // and the toggle reads off.
        Restart();
        Assert.True(HasExStyle(GameWindow, WS_EX_TOOLWINDOW));
        OpenSettings();
        Assert.Contains("toggle=off", Do("ls Game/Canvas/GameUI/SettingPage/ShowTaskbarIconToggle"));
        // Turning it back on restores the app-window style and drops the tool-window bit.
        Do("set Game/Canvas/GameUI/SettingPage/ShowTaskbarIconToggle on");
        Assert.False(HasExStyle(GameWindow, WS_EX_TOOLWINDOW));
        Assert.True(HasExStyle(GameWindow, WS_EX_APPWINDOW));
    }

    [Fact]
    public void WithoutATaskbarIconMinimizeHidesTheWindowAndADoubleClickOnTheTrayIconBringsItBack()
    {
        OpenSettings();
        // With no taskbar icon, minimizing hides the window instead of iconifying it, so it is
        // neither visible nor iconic.
        Do("set Game/Canvas/GameUI/SettingPage/ShowTaskbarIconToggle off", "click Game/Canvas/WoodBoxUI/MinSize");
        Assert.False(IsWindowVisible(GameWindow));
        Assert.False(IsIconic(GameWindow));

        // Double-clicking the tray icon shows the window again and activates it.
        TrayDoubleClick();
        Assert.True(IsWindowVisible(GameWindow));
        Assert.Equal(GameWindow, GetActiveWindow());
    }

    [Fact]
    public void QuitFromTheTraySavesAndQuits()
    {
        Do("click Game/Canvas/Announcement/Close", "wait 1");
        string save = Path.Combine(Application.persistentDataPath, "GameData.json");
        // The save is deleted first, so its presence afterwards shows that quitting from the tray
        // wrote it.
        File.Delete(save);

        Tray("退出游戏");
        Assert.True(File.Exists(save));
        // The wait lets the quit finish; after it, no GameManager remains in the scene.
        Do("wait 1");
        Assert.Null(UnityEngine.Object.FindObjectOfType<GameManager>());
    }

    /// <summary>Runs Game.exe as a second process on this test's HOME; returns what it printed and logged.</summary>
    private string SecondStart()
    {
        // Runs Game.exe under mono from the test's own directory, with the path in quotes so
        // spaces in it do not split the argument.
        var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Game.exe") + "\"")
        {
            UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
        };
        // The child gets this test's HOME, so it sees the same save and the instance already
        // running here.
        start.EnvironmentVariables["HOME"] = Home;
        using (var game = Process.Start(start))
        {
            // Standard error is drained asynchronously while standard output is read to the end,
            // so neither pipe can fill and block the child while the other is being read.
            var log = game.StandardError.ReadToEndAsync();
            game.StandardInput.WriteLine("ls Game/Steam");
            // Closing standard input after the single "ls Game/Steam" command gives the child end
            // of input.
            game.StandardInput.Close();
            string printed = game.StandardOutput.ReadToEnd();
            // Fails the test if the child has not exited within 60 seconds.
            Assert.True(game.WaitForExit(60000));
            // Standard output comes first, followed by everything the child logged on standard
            // error.
            return printed + log.Result;
        }
    }

    [Fact]
    public void ASecondStartWhileOneRunsIsRefused()
    {
        string save = Path.Combine(Application.persistentDataPath, "GameData.json");
        // Snapshot of the save, or null when none exists, so the comparison below also covers the
        // case without a save.
        string saved = File.Exists(save) ? File.ReadAllText(save) : null;

        string second = SecondStart();
        // The second process must refuse, never print the Steam line, and leave the save exactly
        // as it was.
        Assert.Contains("Another instance of the game is already running", second);
        Assert.DoesNotContain("Steam (0, 0)", second);
        Assert.Equal(saved, File.Exists(save) ? File.ReadAllText(save) : null);

        // Once this game has quit, a new start is no longer refused and reaches the Steam output.
        Do("quit");
        Assert.Contains("Steam (0, 0)", SecondStart());
    }

    [Fact]
    public void TheWishlistButtonOpensTheStorePageInTheOverlay()
    {
        Do("click Game/Canvas/Announcement/Close", "click Game/Canvas/WishListStore/WishList");
        // Exactly one request is expected: the store page opened in the overlay, with no other
        // Steam request made by the click.
        Assert.Equal(new[] { "overlay store page 480 k_EOverlayToStoreFlag_None" }, SteamStandIn.Requests);

        Assert.Contains("WishListStore", Do("ls Game/Canvas"));
        // The panel stays on the canvas after the wishlist click and goes away only through its
        // Close button.
        Assert.DoesNotContain("WishListStore", Do("click Game/Canvas/WishListStore/Close", "ls Game/Canvas"));
    }

    [Fact]
    public void ChangeDisplayMovesTheWindowToTheOtherMonitorsCentreAndWallpaperModeFollowsIt()
    {
        OpenSettings();
        // Choosing Display 2 puts the window at x 1920, right of the first 1920-wide monitor,
        // filling 1920x1080 there, and the topmost bit is set after the move.
        Do("set Game/Canvas/GameUI/SettingPage/ChangeDisplay Display 2", "wait 0.5");
        RECT window = Rect(GameWindow);
        Assert.Equal((1920, 0, 1920, 1080), (window.Left, window.Top, window.Width, window.Height));
        Assert.True(HasExStyle(GameWindow, WS_EX_TOPMOST));

        Do("click Game/Canvas/GameUI/SettingPage/DesktopWallPaperButton", "wait 0.5");
        // The wallpaper window opened now takes the same rectangle on the second monitor.
        RECT second = Rect(SecondWindowCreate.secondWindowHandle);
        Assert.Equal((1920, 0, 1920, 1080), (second.Left, second.Top, second.Width, second.Height));

        // Leaving wallpaper mode and choosing Display 1 brings the window's left edge back to 0.
        Do("click Game/Canvas/GameUI/SettingPage/DesktopWallPaperButton", "set Game/Canvas/GameUI/SettingPage/ChangeDisplay Display 1", "wait 0.5");
        Assert.Equal(0, Rect(GameWindow).Left);
    }

    [Fact]
    public void AModeChangeWaitsForTheWallpaperToMountAndFullScreenTakesOverFromWallpaper()
    {
        OpenSettings();
        // The second click arrives while the first mount is still pending; the mode stays
        // Wallpaper instead of toggling back to None.
        Do("click Game/Canvas/GameUI/SettingPage/DesktopWallPaperButton", "click Game/Canvas/GameUI/SettingPage/DesktopWallPaperButton");
        Assert.Equal(WallPaperType.Wallpaper, WindowController.Instance.currentWallPaperType);
        // After the wait, the mount has finished and the second window's handle is set.
        Do("wait 0.5");
        IntPtr second = SecondWindowCreate.secondWindowHandle;
        Assert.NotEqual(IntPtr.Zero, second);

        // Full screen from the wood box takes over: the mode changes, the static handle is
        // cleared, and the old wallpaper handle reports an extended style of 0.
        Do("click Game/Canvas/WoodBoxUI/Wallpaper");
        Assert.Equal(WallPaperType.BorderlessFullScreen, WindowController.Instance.currentWallPaperType);
        Assert.Equal(IntPtr.Zero, SecondWindowCreate.secondWindowHandle);
        Assert.Equal(0, GetWindowLong(second, GWL_EXSTYLE));
    }

    [Fact]
    public void AnAddOnCountsOnlyWhenSteamSaysItIsOwned()
    {
        // Reference to the library dictionary of the save loaded at this test's start.
        var library = SaveManager.Instance.gameData.LibraryMushroomDataDic;
        // The default Steam account counts DLC1 as bought and DLC0 not, and only DLC1's mushroom
        // is in the library.
        Assert.True(GameManager.Instance.CheckIsBoughtDLC(DLCGroup.DLC1));
        Assert.False(GameManager.Instance.CheckIsBoughtDLC(DLCGroup.DLC0));
        Assert.Contains("MUSHROOM_Dlc_1", library.Keys);
        Assert.DoesNotContain("MUSHROOM_Dlc_0", library.Keys);

        // Add-on mushrooms drawn from the garden's random picks (the debug keys) come only from DLC1.
        Do("click Game/Canvas/Announcement/Close");
        // The debug key chord, pressed three times with waits, spawns random garden picks; none of
        // them may come from DLC0.
        for (int i = 0; i < 3; i++) Do("key LeftControl+CapsLock+LeftShift+LeftAlt+Alpha5", "wait 0.5");
        string garden = Do("ls Game/World/Garden/Mushrooms");
        Assert.Contains("sprite=MUSHROOM_Dlc_1", garden);
        Assert.DoesNotContain("MUSHROOM_Dlc_0", garden);

        // Quits and starts again on the same save, on a Steam account that owns the add-on.
        Do("quit");
        // Start with Dlc0AppId keeps the same HOME, so the save reloads, now with DLC0 owned and
        // its mushroom added to the library.
        Start(Dlc0AppId);
        Assert.True(GameManager.Instance.CheckIsBoughtDLC(DLCGroup.DLC0));
        Assert.Contains("MUSHROOM_Dlc_0", SaveManager.Instance.gameData.LibraryMushroomDataDic.Keys);
    }

    [Fact]
    public void WateringAndOpeningAMoundReachSteamWhenTheirCountIsMetOnce()
    {
        // Lowers the required counts so a few actions reach them; the values stay in force until
        // the scene is rebuilt.
        Needs("Achievement_Open_Mound_Count", 1);
        Needs("Achievement_Watering_Count", 5);
        Do("click Game/Canvas/Announcement/Close");
        // Eight clicks on the mound open it once: the stat is 1 and the achievement, needing 1,
        // unlocks exactly once.
        for (int i = 0; i < 8; i++) Do("click Game/World/Garden/Mushrooms/MushRoom_001", "wait 0.5");
        Assert.Equal(1, Unlocks("Achievement_Open_Mound_Count"));
        Assert.Equal(1, Stat("OpenMoundCountNew"));

        // Holding the watering can for 3.5 seconds counts 3 waterings, below the 5 required, so
        // nothing unlocks.
        Do("click Game/World/Garden/WoodBox", "click Game/Canvas/GameUI/Water", "hold Game/World/Garden/Ground 3.5");
        Assert.Equal(0, Unlocks("Achievement_Watering_Count"));
        Assert.Equal(3, Stat("WateringCountNew"));

        // Steam keeps the count across starts: the next run goes on from 3.
        Restart();
        // Restart builds a new SteamAchievementManager with the asset's own count, so the lowered
        // requirement has to be set again.
        Needs("Achievement_Watering_Count", 5);
        // 1.5 more seconds add 3 to the kept 3, giving 6, which is at least 5, so the unlock
        // happens once.
        Do("click Game/World/Garden/WoodBox", "click Game/Canvas/GameUI/Water", "hold Game/World/Garden/Ground 1.5");
        Assert.Equal(1, Unlocks("Achievement_Watering_Count"));
        Assert.Equal(6, Stat("WateringCountNew"));
    }

    [Fact]
    public void TheLegendaryEffectReachesSteamWhenItsCountIsMetOnce()
    {
        Needs("Achievement_Legendary_Mushroom_Effect_Count", 2);
        Do("click Game/Canvas/Announcement/Close", "key LeftControl+CapsLock+LeftShift+LeftAlt+Alpha4", "wait 1");
        // The mushroom spawned last by the Alpha4 debug key is the one clicked; PathOf turns it
        // into a path for the click command.
        string legendary = "click " + PathOf(Garden.Instance.currentMushrooms.Last());

        Do(legendary, "wait 0.5");
        // One effect gives a count of 1 against 2 required, so nothing unlocks yet.
        Assert.Equal(0, Unlocks("Achievement_Legendary_Mushroom_Effect_Count"));
        // Two more clicks bring the count to 3; passing 2 unlocks once, and the third click does
        // not unlock again.
        Do(legendary, "wait 0.5", legendary);
        Assert.Equal(1, Unlocks("Achievement_Legendary_Mushroom_Effect_Count"));
        Assert.Equal(3, Stat("LegendaryMushroomEffectCountNew"));
    }

    [Fact]
    public void PlacingMushroomsOnAnOrnamentReachesSteamWhenItsCountIsMet()
    {
        // The new garden has two mushrooms on its fence; one goes down to the ground and back.
        Needs("Achievement_Ornament_Mushroom_Count", 2);
        // A right-hold picks up a fence mushroom and a click at screen point 1200,200 drops it;
        // that counts one ornament placement, below the 2 required.
        Do("click Game/Canvas/Announcement/Close",
            "rhold Game/World/Garden/ORNAMENT_Fence(Clone)/Mushrooms/MushRoom_002 0.7", "mouse 1200 200", "click");
        Assert.Equal(1, Stat("OrnamentMushroomCountNew"));
        Assert.Equal(0, Unlocks("Achievement_Ornament_Mushroom_Count"));

        // The moved mushroom, now under the garden's Mushrooms, goes back through a second drag,
        // giving 2 and one unlock.
        Do("rhold Game/World/Garden/Mushrooms/MushRoom_002 0.7", "mouse 1500 300", "click");
        Assert.Equal(1, Unlocks("Achievement_Ornament_Mushroom_Count"));
        Assert.Equal(2, Stat("OrnamentMushroomCountNew"));
    }

    [Fact]
    public void CollectingMushroomsForTheLibraryReachesSteamWhenItsCountIsMet()
    {
        Needs("Achievement_Library_Mushroom_Count", 2);
        // Right-clicking a fence mushroom and pressing Collect adds it to the library, counting 1
        // against 2.
        Do("click Game/Canvas/Announcement/Close",
            "rclick Game/World/Garden/ORNAMENT_Fence(Clone)/Mushrooms/MushRoom_002", "wait 0.5", "click Game/Canvas/StatusBar/Collect");
        Assert.Equal(1, Stat("LibraryMushroomCountNew"));
        Assert.Equal(0, Unlocks("Achievement_Library_Mushroom_Count"));

        // The Alpha1 debug key spawns a mushroom; collecting the last one spawned gives 2 and one
        // unlock.
        Do("key LeftControl+CapsLock+LeftShift+LeftAlt+Alpha1", "wait 1");
        Do("rclick " + PathOf(Garden.Instance.currentMushrooms.Last()), "wait 0.5", "click Game/Canvas/StatusBar/Collect");
        Assert.Equal(1, Unlocks("Achievement_Library_Mushroom_Count"));
        Assert.Equal(2, Stat("LibraryMushroomCountNew"));
    }

    [Fact]
    public void FindingTheCreditsDollReachesSteamOnce()
    {
        // The click sequence is held in an array so the very same steps replay after Restart.
        string[] findDoll = { "click Game/Canvas/GameUI/SettingPage/DevelopmentButton", "click Game/Canvas/Credits/Credits1",
            "wait 1", "click Game/Canvas/Credits/Credits2", "wait 1", "click Game/Canvas/Credits/Credits1" };
        OpenSettings();
        Do(findDoll);
        Assert.Equal(1, Unlocks("Achievement_Find_Doll"));
        Assert.Equal(1, Stat("IsFoundDollNew"));

        // Steam keeps the achievement across starts: finding the doll again unlocks nothing.
        Restart();
        OpenSettings();
        Do(findDoll);
        // Log keeps growing across Restart, so a second unlock would make this 2; it stays 1.
        Assert.Equal(1, Unlocks("Achievement_Find_Doll"));
    }

    [Fact]
    public void AnimalClicksReachSteamWhenTheirCountIsMetOnce()
    {
        Needs("Achievement_Animal_Click_Count", 2);
        AnimalBase animal = null;
        // Waits up to 150 one-second steps for an animal to appear under AnimalManager.
        for (int i = 0; i < 150 && animal == null; i++)
        {
            Do("wait 1");
            animal = AnimalManager.Instance.GetComponentsInChildren<AnimalBase>().FirstOrDefault();
        }

        Assert.NotNull(animal);
        // Renaming the animal gives it a fixed path for the click commands.
        animal.name = "Clicked";
        Do("click Game/World/Animals/Clicked", "wait 0.2");
        Assert.Equal(0, Unlocks("Achievement_Animal_Click_Count"));
        // Clicks two and three bring the count to 3; reaching 2 unlocks once, and the stat reads
        // 3.
        Do("click Game/World/Animals/Clicked", "wait 0.2", "click Game/World/Animals/Clicked");
        Assert.Equal(1, Unlocks("Achievement_Animal_Click_Count"));
        Assert.Equal(3, Stat("AnimalClickCountNew"));
    }
}
