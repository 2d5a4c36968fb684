using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Makes the game's own window a borderless layered window whose camera background colour is
/// keyed out, so the desktop shows through and clicks there fall to the windows beneath. Keeps the
/// window's top-most state and its taskbar icon, and brings it back to the front.
/// </summary>
public class TranspareWindows : MonoBehaviour
{
    private const int GWL_STYLE = -16;
    private const int GWL_EXSTYLE = -20;
    private const uint WS_POPUP = 0x80000000;
    private const uint WS_VISIBLE = 0x10000000;
    private const uint WS_EX_LAYERED = 0x80000;
    private const uint WS_EX_TOOLWINDOW = 0x80;
    private const uint WS_EX_APPWINDOW = 0x40000;
    private const uint LWA_COLORKEY = 0x1;
    private const int HWND_TOPMOST = -1;
    private const int HWND_NOTOPMOST = -2;
    private const uint SWP_NOSIZE = 0x1;
    private const uint SWP_NOMOVE = 0x2;
    private const int SW_HIDE = 0;
    private const int SW_SHOW = 5;
    private const int SW_RESTORE = 9;

    public bool isGameTop;

    private IntPtr _hWnd;

    [DllImport("user32.dll")]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    private static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll")]
    private static extern bool IsIconic(IntPtr hWnd);

    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);

    private void Awake()
    {
        _hWnd = SetWindowWallPaper.FindWindow(null, Application.productName);
    }

    private void Start()
    {
        // Runs after every Awake, so the camera's background colour is set by now.
        Color key = MonoSingleton<GameManager>.Instance.cameraController.transparentColor;
        SetWindowWallPaper.SetWindowLong(_hWnd, GWL_STYLE, WS_POPUP | WS_VISIBLE);
        SetWindowWallPaper.SetWindowLong(_hWnd, GWL_EXSTYLE, (uint)GetWindowLong(_hWnd, GWL_EXSTYLE) | WS_EX_LAYERED);
        // COLORREF is 0x00BBGGRR.
        uint colorKey = (uint)(key.r * 255) | (uint)(key.g * 255) << 8 | (uint)(key.b * 255) << 16;
        SetWindowWallPaper.SetLayeredWindowAttributes(_hWnd, colorKey, 255, LWA_COLORKEY);
    }

    public void SetWindowTop(bool isTop)
    {
        isGameTop = isTop;
        SetWindowPos(_hWnd, isTop ? HWND_TOPMOST : HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE);
    }

    /// <summary>
    /// Restores the window if it is minimized and makes it the foreground window.
    /// </summary>
    public void MakeFocusBackUnityWindow()
    {
        ShowWindow(_hWnd, IsIconic(_hWnd) ? SW_RESTORE : SW_SHOW);
        SetForegroundWindow(_hWnd);
    }

    /// <summary>
    /// A tool window without WS_EX_APPWINDOW has no taskbar button. The window is hidden while the
    /// style changes, since the taskbar only notices the change when the window is shown again.
    /// </summary>
    public void SetTaskbarIconEnable(bool enable)
    {
        uint exStyle = (uint)GetWindowLong(_hWnd, GWL_EXSTYLE);
        exStyle = enable ? (exStyle & ~WS_EX_TOOLWINDOW) | WS_EX_APPWINDOW : (exStyle | WS_EX_TOOLWINDOW) & ~WS_EX_APPWINDOW;
        ShowWindow(_hWnd, SW_HIDE);
        SetWindowWallPaper.SetWindowLong(_hWnd, GWL_EXSTYLE, exStyle);
        ShowWindow(_hWnd, SW_SHOW);
    }
}
