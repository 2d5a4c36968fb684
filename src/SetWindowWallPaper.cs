/*
 * Puts a Unity window behind the Windows desktop icons as a live wallpaper, changes and restores
 * the static desktop image, hides and restores the game window, and runs a tray icon with a
 * context menu. SetWindowWallPaper finds the shell's WorkerW wallpaper host and the desktop icon
 * windows, reparents the target window into that host, restyles it, and sizes it to the current
 * monitor. GetBackground must run before the click-window checks, because it is what fills
 * clickWindow1 and clickWindow2. WindowsFunc keeps static state: the saved wallpaper path, a
 * changed flag and a cached window handle. Restoring the wallpaper only works if
 * SaveOriginalWallpaper ran before SetWallpaper.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// MonoBehaviour that turns the window held in SecondWindowCreate.secondWindowHandle into a child
/// of the desktop wallpaper window, then raises OnSetWallpaperFinished once that is done.
/// </summary>
public class SetWindowWallPaper : MonoBehaviour
{
    // 无边框窗口相关常量
    private const int GWL_STYLE = -16;
    private const int GWL_EXSTYLE = -20;

    private const uint WS_EX_LAYERED = 0x80000;
    private const uint WS_EX_TRANSPARENT = 32;
    private const uint WS_EX_TOOLWINDOW = 128;

    private const uint WS_CHILD = 0x40000000;
    private const int SW_SHOWNORMAL = 1;
    private const int SPI_SETDESKWALLPAPER = 20;
    private const int SPIF_UPDATEINIFILE = 1;

    private const uint WM_SPAWN_WORKER = 0x052C;
    private const uint SMTO_BLOCK = 1;
    public const uint LWA_ALPHA = 0x2;

    private const uint SWP_SHOWWINDOW = 0x0040;
    private const uint SWP_FRAMECHANGED = 0x0020; // 应用新的窗口样式
    private const uint SWP_NOMOVE = 0x2;
    private const uint SWP_NOSIZE = 0x1;

    /// <summary>
    /// Handle of the window being embedded; the coroutine overwrites it on each run.
    /// </summary>
    public IntPtr targetWindowHandler;

    /// <summary>
    /// Raised only after the whole embed sequence succeeds; it is not raised when the wallpaper or
    /// click windows cannot be found.
    /// </summary>
    public Action OnSetWallpaperFinished;

    [ContextMenu("SetWallpaper")]
    public void SetWallpaper()
    {
        // Runs as a coroutine so it can wait two frames before resizing Unity's own surface.
        StartCoroutine(SetWallpaperCoroutine(SecondWindowCreate.secondWindowHandle));
    }

    [DllImport("user32.dll", SetLastError = true)]
    public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
    [DllImport("user32.dll")]
    public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

    [DllImport("user32.dll")]
    public static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

    [DllImport("user32.dll")]
    private static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

    [DllImport("user32.dll", SetLastError = true)]
    public static extern bool SetLayeredWindowAttributes(IntPtr hwnd, uint crKey, byte bAlpha, uint dwFlags);

    [DllImport("user32.dll", SetLastError = true)]
    public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass,
   string lpszWindow);

    [DllImport("user32.dll")]
    private static extern IntPtr GetParent(IntPtr hWnd);
    [DllImport("user32.dll")]
    private static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);

    [DllImport("user32.dll", SetLastError = true)]
    public static extern IntPtr SendMessageTimeout(IntPtr hWnd,
    uint Msg, IntPtr wParam, IntPtr lParam, uint fuFlags, uint uTimeout, out IntPtr lpdwResult);

    private IEnumerator SetWallpaperCoroutine(IntPtr target)
    {
        targetWindowHandler = target;

        // Reads the monitor rectangle first, while the Unity window is still top-level and can be
        // found by its title.
        RECT screenPos = GetCurrentScreenInfo();
        var backgroundHandler = GetBackground();

        // GetBackground returns zero if Progman is missing or no WorkerW host is found on either
        // search path.
        if (backgroundHandler == IntPtr.Zero)
        {
            Debug.LogError("Failed to find wallpaper window!");
            yield break;
        }

        // Both icon windows are filled as a side effect of GetBackground, so this check is only
        // meaningful after that call.
        if(clickWindow1 == IntPtr.Zero || clickWindow2 == IntPtr.Zero)
        {
            Debug.LogError("Failed to find desktop click windows!");
            yield break;
        }

        // 4. 挂载窗口
        SetParent(targetWindowHandler, backgroundHandler);

        // SetWindowLong replaces the whole style, so every caption and border bit is dropped and
        // only WS_CHILD remains.
        SetWindowLong(targetWindowHandler, GWL_STYLE, WS_CHILD);

        // Layered allows the alpha call below, tool-window keeps it off the taskbar, and
        // transparent lets mouse input fall through to the desktop icon windows. A layered window
        // is not drawn until its layered attributes are set, so the alpha-255 call right after
        // this one is required.
        SetWindowLong(targetWindowHandler, GWL_EXSTYLE, WS_EX_LAYERED | WS_EX_TOOLWINDOW | WS_EX_TRANSPARENT);

        // 设置窗口完全不透明（使用Alpha选项）
        SetLayeredWindowAttributes(targetWindowHandler, 0, 255, LWA_ALPHA);

        // Child-window coordinates are relative to the parent, so the monitor's screen position is
        // converted into the host's space. Example: the host's Left is -1920 and the monitor's
        // Left is 0, so adjustX is 1920.
        RECT backgroundPos = new RECT();
        GetWindowRect(backgroundHandler, ref backgroundPos);
        int adjustX = screenPos.Left - backgroundPos.Left;
        int adjustY = screenPos.Top - backgroundPos.Top;
        // SWP_FRAMECHANGED makes the style changes above take effect; the size is the monitor's
        // full Width and Height.
        SetWindowPos(targetWindowHandler, 0, adjustX, adjustY, screenPos.Width, screenPos.Height,
            SWP_SHOWWINDOW | SWP_FRAMECHANGED);

        Debug.Log($"Wallpaper mode coordinates: {adjustX}, {adjustY}, {screenPos.Width}, {screenPos.Height}");

        // Waits two frames, then reapplies Unity's current size in windowed mode before signalling
        // completion.
        yield return null;
        yield return null;
        Screen.SetResolution(Screen.width, Screen.height, false);
        OnSetWallpaperFinished?.Invoke();
    }

    /// <summary>
    /// Asks Progman to create its worker windows, then returns the WorkerW that should host the
    /// wallpaper and caches the desktop icon windows. Returns zero on failure.
    /// </summary>
    public IntPtr GetBackground()
    {
        //先找到 Program Manager
        var ptrProgman = FindWindow("Progman", "Program Manager");
        if (ptrProgman == IntPtr.Zero)
        {
            Debug.LogError("未找到Progman窗口！");
            return IntPtr.Zero;
        }
        IntPtr result = IntPtr.Zero;
        // Sends the message twice with different parameters; each call blocks for at most 1000 ms.
        // The result is only logged.
        SendMessageTimeout(ptrProgman, WM_SPAWN_WORKER, IntPtr.Zero, IntPtr.Zero, SMTO_BLOCK, 1000, out result);
        Debug.Log("创建workerW窗口 result: " + result.ToString());

        SendMessageTimeout(ptrProgman, WM_SPAWN_WORKER, new IntPtr(0xD), new IntPtr(1), SMTO_BLOCK, 1000, out result);
        Debug.Log("创建workerW窗口 result: " + result.ToString());

        IntPtr workerw = IntPtr.Zero;

        //遍历以获得壁纸窗口（win10/win11）
        //同时也需要缓存桌面点击窗口1，2（用于透传事件）
        do
        {
            // Walks top-level WorkerW windows in order, each search starting after the previous
            // handle, until one whose parent is Progman is found or the list runs out.
            workerw = FindWindowEx(IntPtr.Zero, workerw, "WorkerW", null);
        }
        while (workerw != IntPtr.Zero && GetParent(workerw) != ptrProgman);

        if (workerw != IntPtr.Zero)
        {
            Debug.Log("查找到壁纸窗口(win10/11)");

            // 遍历当前显示的桌面窗口
            IntPtr topHandle = IntPtr.Zero; 
            // Searches the WorkerW windows again, this time for the one that holds
            // SHELLDLL_DefView. The DefView and its SysListView32 child are the desktop icon
            // windows. If no match is found, both fields keep their earlier values.
            while((topHandle = FindWindowEx(IntPtr.Zero, topHandle, "WorkerW", null)) != IntPtr.Zero)
            {
                clickWindow1 = FindWindowEx(topHandle, IntPtr.Zero, "SHELLDLL_DefView", null);
                if (clickWindow1 != IntPtr.Zero)
                {
                    // find both windows for impl transparent window
                    clickWindow2 = FindWindowEx(clickWindow1, IntPtr.Zero, "SysListView32", null);
                    break;
                }
            }

            Debug.Log("点击窗口：" + clickWindow1.ToString() + ", " + clickWindow2.ToString());
            //返回壁纸所在窗口
            return workerw;
        }
        else
        {
            // Fallback path when no WorkerW has Progman as parent: enumerates every top-level
            // window instead.
            Debug.Log("未查找到壁纸窗口(win1124H2)，尝试通过遍历顶级窗口获取");
            //win1124H2  查找壁纸窗口会失败

            {
                //Win1124H2创建一个新的workerw 窗口
                EnumWindows((topHandle, topParamHandle) =>
                {
                    //只遍历目标窗口
                    IntPtr defViewHandle = FindWindowEx(topHandle, IntPtr.Zero, "SHELLDLL_DefView", null);
                    // The first top-level window that owns a SHELLDLL_DefView is taken as the
                    // desktop host.
                    if (defViewHandle != IntPtr.Zero)
                    {
                        //找到目标窗口，缓存桌面点击窗口1，2（用于透传事件）
                        Debug.Log("(win1124H2)SHELLDLL_DefView窗口: " + defViewHandle.ToString());
                        // Looks for a WorkerW child listed after the DefView inside the same
                        // top-level window. If there is none, workerw stays zero and the caller
                        // reports failure.
                        workerw = FindWindowEx(topHandle, defViewHandle, "workerw", null);

                        clickWindow1 = defViewHandle;
                        // find both windows for impl transparent window
                        clickWindow2 = FindWindowEx(defViewHandle, IntPtr.Zero, "SysListView32", null);
                        Debug.Log("点击窗口：" + clickWindow1.ToString() + ", " + clickWindow2.ToString());

                        // Returning false stops EnumWindows, so only the first matching window is
                        // used.
                        return false;
                    }
                    return true;
                }, IntPtr.Zero);
            }

            //返回壁纸所在窗口
            return workerw;
        }
    }

    /// <summary>
    /// Callback signature for EnumWindows; returning true continues the enumeration and false ends
    /// it.
    /// </summary>
    public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);


    [DllImport("User32.dll", SetLastError = true)]
    public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

    /// <summary>
    /// Finds the monitor holding the window whose title equals Application.productName and returns
    /// that monitor's full rectangle in screen coordinates.
    /// </summary>
    public static RECT GetCurrentScreenInfo()
    {
        IntPtr monitor = MonitorFromWindow(FindWindow(null, Application.productName), 2);
        MONITORINFO monitorinfo = default(MONITORINFO);
        // GetMonitorInfo needs cbSize set to the struct size before the call, or the call fails.
        monitorinfo.cbSize = Marshal.SizeOf(typeof(MONITORINFO));

        GetMonitorInfo(monitor, ref monitorinfo);
        return monitorinfo.rcMonitor;
    }

    [DllImport("user32.dll")]
    private static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);

    /// <summary>
    /// Desktop icon windows (SHELLDLL_DefView and its SysListView32 child), filled by GetBackground
    /// and checked by the coroutine.
    /// </summary>
    public IntPtr clickWindow1 = IntPtr.Zero;
    public IntPtr clickWindow2 = IntPtr.Zero;
}
/// <summary>
/// Window rectangle with edges in pixels. Width and Height are derived from the edges; for example,
/// Left 100 and Right 2020 give a Width of 1920.
/// </summary>
public struct RECT
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;

    // 辅助方法
    public int Width => Right - Left;
    public int Height => Bottom - Top;
}

/// <summary>
/// Static helpers that change and restore the desktop image through SystemParametersInfo, and that
/// hide or restore the game window.
/// </summary>
public class WindowsFunc
{
    // Windows API 常量
    private const int SPI_SETDESKWALLPAPER = 20;
    private const int SPI_GETDESKWALLPAPER = 115;
    private const int SPIF_UPDATEINIFILE = 1;
    private const int SPIF_SENDWININICHANGE = 2;
    private const int MAX_PATH = 260;

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern int SystemParametersInfo(
        int uAction,
        int uParam,
        string lpvParam,
        int fuWinIni);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern int SystemParametersInfo(
        int uAction,
        int uParam,
        System.Text.StringBuilder lpvParam,
        int fuWinIni);

    // 保存原始壁纸路径
    private static string originalWallpaperPath;

    // 标记壁纸是否已被修改
    private static bool isWallpaperChanged = false;

    // 保存原始壁纸路径
    public static void SaveOriginalWallpaper()
    {
        // Reads the current wallpaper path into a MAX_PATH (260) character buffer. An empty result
        // leaves originalWallpaperPath unchanged.
        try
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(MAX_PATH);
            if (SystemParametersInfo(SPI_GETDESKWALLPAPER, MAX_PATH, sb, 0) != 0
                && !string.IsNullOrEmpty(sb.ToString()))
            {
                originalWallpaperPath = sb.ToString();
                Debug.Log("原始壁纸路径保存: " + originalWallpaperPath);
            }
            else
            {
                Debug.LogWarning("无法获取原始壁纸路径，可能使用的是纯色壁纸");
            }
        }
        catch (Exception e)
        {
            Debug.LogError("保存原始壁纸时出错: " + e.Message);
        }
    }

    // 设置新壁纸
    public static bool SetWallpaper(string imagePath)
    {
        // Returns false when the file is missing, when the system call reports failure, or when an
        // exception occurs.
        try
        {
            // 检查文件是否存在
            if (!System.IO.File.Exists(imagePath))
            {
                Debug.LogError("图片文件不存在: " + imagePath);
                return false;
            }

            // 检查文件格式
            string extension = System.IO.Path.GetExtension(imagePath).ToLower();
            // An unusual extension only logs a warning; the file is still passed on.
            if (extension != ".bmp" && extension != ".jpg" && extension != ".jpeg" && extension != ".png")
            {
                Debug.LogWarning("建议使用BMP、JPG或PNG格式的图片");
            }

            // 如果是PNG，需要转换为BMP（Windows API要求）
            if (extension == ".png")
            {
                // If the conversion fails, the original PNG path comes back, so the call below
                // still gets a usable path.
                string convertedPath = ConvertPngToBmp(imagePath);
                if (!string.IsNullOrEmpty(convertedPath))
                {
                    imagePath = convertedPath;
                }
            }

            // 设置壁纸
            int result = SystemParametersInfo(
                SPI_SETDESKWALLPAPER,
                0,
                imagePath,
                SPIF_UPDATEINIFILE | SPIF_SENDWININICHANGE);

            // UPDATEINIFILE saves the change to the user profile and SENDWININICHANGE broadcasts
            // it. A result of zero means the system refused the change.
            if (result == 0)
            {
                Debug.LogError("设置壁纸失败！错误代码: " + Marshal.GetLastWin32Error());
                return false;
            }

            Debug.Log("壁纸设置成功！");
            // RestoreOriginalWallpaper checks this flag, so only a successful set enables a later
            // restore.
            isWallpaperChanged = true; // 标记壁纸已被修改
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("设置壁纸时出错: " + e.Message);
            return false;
        }
    }

    // 将PNG转换为BMP
    private static string ConvertPngToBmp(string pngPath)
    {
        try
        {
            // Always writes to the same temp file name, so each conversion overwrites the previous
            // one.
            string bmpPath = System.IO.Path.Combine(
                System.IO.Path.GetTempPath(),
                "temp_wallpaper.bmp");

            // 使用System.Drawing转换
            try
            {
                // Both failure paths return the input path, so this method never returns null or
                // empty.
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(pngPath);
                bmp.Save(bmpPath, System.Drawing.Imaging.ImageFormat.Bmp);
                bmp.Dispose();
                return bmpPath;
            }
            catch
            {
                Debug.LogWarning("PNG转BMP失败，将尝试直接使用PNG");
                return pngPath;
            }
        }
        catch
        {
            return pngPath;
        }
    }

    // 使用示例
    public void SetNewWallpaper(string imagePath)
    {
        // Instance wrapper that logs only on success; a failure has already been logged by
        // SetWallpaper.
        if (SetWallpaper(imagePath))
        {
            Debug.Log("新壁纸设置成功");
        }
    }

    // 恢复原始壁纸
    public static void RestoreOriginalWallpaper()
    {
        // 只有壁纸被修改过才尝试恢复
        if (!isWallpaperChanged || string.IsNullOrEmpty(originalWallpaperPath))
        {
            Debug.Log("没有壁纸需要恢复");
            return;
        }

        // Does nothing unless a set succeeded and a path was saved earlier.
        try
        {
            // 检查原始壁纸文件是否存在（增加安全性，避免因文件丢失导致的问题）
            if (!System.IO.File.Exists(originalWallpaperPath))
            {
                // Returns with isWallpaperChanged still true, so a later call will try again.
                Debug.LogWarning("原始壁纸文件不存在: " + originalWallpaperPath + "，将使用系统默认设置");
                return;
            }

            int result = SystemParametersInfo(
                SPI_SETDESKWALLPAPER,
                0,
                originalWallpaperPath,
                SPIF_UPDATEINIFILE | SPIF_SENDWININICHANGE);

            if (result != 0)
            {
                Debug.Log("原始壁纸恢复成功！");
                // The flag is cleared only on success, so a failed restore can be retried.
                isWallpaperChanged = false; // 恢复后重置标记
            }
            else
            {
                Debug.LogError("恢复原始壁纸失败！");
            }
        }
        catch (Exception e)
        {
            Debug.LogError("恢复壁纸时出错: " + e.Message);
        }
    }

    /// <summary>
    /// Returns the taskbar window's pixel height. The initial 10 is always overwritten. If the
    /// taskbar is not found and the rectangle is left at zero, the result is 0.
    /// </summary>
    public static int GetTaskBarHeight()
    {
        int taskBarHeight = 10;
        var taskBar = Win32.FindWindow("Shell_TrayWnd", null);
        RECT taskbarBarPos = new RECT();
        Win32.GetWindowRect(taskBar, ref taskbarBarPos);
        taskBarHeight = taskbarBarPos.Bottom - taskbarBarPos.Top;
        Debug.Log("任务栏高度：" + taskBarHeight.ToString());
        return taskBarHeight;
    }

    /// <summary>
    /// Last handle seen by HideWindow or RestoreWindow, used when MainWindowHandle is zero, which
    /// can happen while the window is hidden.
    /// </summary>
    private static IntPtr cachedWindowHandle = IntPtr.Zero;

    /// <summary>
    /// Fallback order: the process main window, then the cached handle, then the active window of
    /// the calling thread.
    /// </summary>
    private static IntPtr GetUnityWindowHandle()
    {
        IntPtr handle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
        if (handle == IntPtr.Zero && cachedWindowHandle != IntPtr.Zero)
        {
            handle = cachedWindowHandle;
        }
        // 如果还是获取失败，使用当前活动窗口
        if (handle == IntPtr.Zero)
        {
            handle = GetActiveWindow();
        }
        return handle;
    }

    // 隐藏窗口 - 支持Windows平台
    public static void HideWindow()
    {
        // Does nothing if no handle can be found; otherwise caches the handle so RestoreWindow can
        // still find the window once it is hidden.
        IntPtr hWnd = GetUnityWindowHandle();
        if (hWnd == IntPtr.Zero) return;
        // 缓存句柄（首次成功获取后存储）
        cachedWindowHandle = hWnd;

        // 判断窗口是否为工具窗口（不在任务栏显示）
        bool isToolWindow = (GetWindowLong(hWnd, GWL_EXSTYLE) & WS_EX_TOOLWINDOW) == WS_EX_TOOLWINDOW;
        // 若是工具窗口，直接隐藏；否则最小化到任务栏
        ShowWindow(hWnd, isToolWindow ? SW_HIDE : SW_MINIMIZE);
    }

    // 恢复窗口 - 支持Windows平台
    public static void RestoreWindow()
    {
        // Shows the window first if it is hidden, then restores it from minimized or shows it
        // normally, and finally brings it to the foreground.
        IntPtr hWnd = GetUnityWindowHandle();
        if (hWnd == IntPtr.Zero) return;
        // 缓存句柄（首次成功获取后存储）
        cachedWindowHandle = hWnd;

        // 确保隐藏的窗口先可见
        if (!IsWindowVisible(hWnd))
        {
            ShowWindow(hWnd, SW_SHOW);
        }

        // 恢复并置顶窗口
        if (IsIconic(hWnd))
        {
            ShowWindow(hWnd, SW_RESTORE);
        }
        else
        {
            ShowWindow(hWnd, SW_SHOWNORMAL);
        }
        // Runs after the show calls, because a hidden or minimized window cannot be brought to the
        // foreground in any useful way.
        SetForegroundWindow(hWnd);
    }


    [DllImport("user32.dll")]
    private static extern IntPtr GetActiveWindow();

    // 窗口显示状态常量
    private const int SW_HIDE = 0;
    private const int SW_SHOWNORMAL = 1;
    private const int SW_SHOW = 5;
    private const int SW_MINIMIZE = 6;
    private const int SW_RESTORE = 9;

    // 窗口扩展样式常量（判断是否为工具窗口）
    private const int GWL_EXSTYLE = -20;
    private const int WS_EX_TOOLWINDOW = 0x00000080; // 工具窗口（不在任务栏显示）


    // 用于隐藏/恢复窗口的API
    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll")]
    private static extern bool IsWindowVisible(IntPtr hWnd);

    [DllImport("user32.dll")]
    private static extern bool IsIconic(IntPtr hWnd);

    [DllImport("user32.dll")]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);
}

/// <summary>
/// Minimal imports used by GetTaskBarHeight.
/// </summary>
class Win32
{
    [DllImport("user32.dll")]
    public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

    [DllImport("user32.dll")]
    public static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);
}
/// <summary>
/// Creates a system tray icon with a context menu that forwards clicks to GameManager and
/// WindowsFunc.
/// </summary>
public class UnityContextMenu : MonoBehaviour
{
    public Texture2D icon;

    /// <summary>
    /// WinForms tray icon; it is created in Start and disposed in OnDisable.
    /// </summary>
    private System.Windows.Forms.NotifyIcon notifyIcon;

    /// <summary>
    /// Builds the icon from the icon texture and wires double-click plus three menu items: toggle
    /// topmost, exit, and restore the window.
    /// </summary>
    void Start()
    {
       notifyIcon = new System.Windows.Forms.NotifyIcon();

       notifyIcon.Icon = TextureToIcon(icon);

        notifyIcon.Visible = true;
        notifyIcon.Text = "蘑菇";

        notifyIcon.DoubleClick += NotifyIcon_DoubleClick;

        System.Windows.Forms.MenuItem topItem = new System.Windows.Forms.MenuItem();
        topItem.Click += OnSetTopClick;
        topItem.Index = 2;
        topItem.Text = "置顶";

        System.Windows.Forms.MenuItem restoreItem = new System.Windows.Forms.MenuItem();
        restoreItem.Click += OnRestoreWindowClick;
        restoreItem.Index = 1;
        restoreItem.Text = "恢复最小化";

        System.Windows.Forms.MenuItem exitItem = new System.Windows.Forms.MenuItem();
        exitItem.Click += OnExitClick;
        exitItem.Index = 1;
        exitItem.Text = "退出游戏";

        System.Windows.Forms.ContextMenu contextMenu = new System.Windows.Forms.ContextMenu();
        contextMenu.MenuItems.Add(topItem);
        contextMenu.MenuItems.Add(exitItem);
        contextMenu.MenuItems.Add(restoreItem);

        notifyIcon.ContextMenu = contextMenu;
    }

    /// <summary>
    /// Double-clicking the tray icon calls GameManager.ForceBack.
    /// </summary>
    private void NotifyIcon_DoubleClick(object sender, EventArgs e)
    {
        MonoSingleton<GameManager>.Instance.ForceBack();
    }

    private void OnSetTopClick(object sender, EventArgs e)
    {
        // Toggles topmost by passing the inverse of the current isGameTop value.
        MonoSingleton<GameManager>.Instance.Top(!MonoSingleton<GameManager>.Instance.transparentWindows.isGameTop);
    }

    private void OnExitClick(object sender, EventArgs e)
    {
        MonoSingleton<GameManager>.Instance.QuitGame();
    }

    private void OnRestoreWindowClick(object sender, EventArgs e)
    {
        // 恢复最小化的窗口
        WindowsFunc.RestoreWindow();
    }

    /// <summary>
    /// Hiding the icon before disposing it removes it from the tray when the component is disabled.
    /// </summary>
    private void OnDisable()
    {
        if (notifyIcon != null)
        {
            notifyIcon.Visible = false;
            notifyIcon.Dispose();
        }
    }

    /// <summary>
    /// Copies a Unity texture pixel by pixel into a Bitmap and turns it into an icon; the texture
    /// must be readable for GetPixel.
    /// </summary>
    public static System.Drawing.Icon TextureToIcon(Texture2D texture)
    {
        System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(texture.width, texture.height);
        for (int x = 0; x < texture.width; x++)
        {
            for (int y = 0; y < texture.height; y++)
            {
                // Unity counts texture rows from the bottom and Bitmap counts from the top, so
                // rows are flipped. With height 32, Bitmap row 0 reads texture row 31.
                Color color = texture.GetPixel(x, texture.height - 1 - y);
                // 将Unity的Color转换为System.Drawing,Color，注意Unity颜色通道为0-1浮点数，而System.Drawing.Color为0-255整数
                System.Drawing.Color pixelColor = System.Drawing.Color.FromArgb(
                    (int)(color.a * 255), // 从这里获取透明度 (A)
                    (int)(color.r * 255),
                    (int)(color.g * 255),
                    (int)(color.b * 255)
                );
                // Channels scale from 0–1 floats to 0–255 integers by truncation; for example, 0.5
                // becomes 127.
                bitmap.SetPixel(x, y, pixelColor);
            }
        }
        // Builds the icon from an HICON created from the finished bitmap.
        return System.Drawing.Icon.FromHandle(bitmap.GetHicon());
    }
}
