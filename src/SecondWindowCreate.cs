/*
 * Creates a visible window of the system Static class that covers the monitor rectangle from
 * SetWindowWallPaper.GetCurrentScreenInfo, and keeps its handle in a static field shared by all
 * instances. That handle gates both calls: opening is skipped while one exists, and closing
 * destroys it and resets it to zero, as destroying the component also does.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Opens and closes the second window that the wallpaper camera draws into; SetWindowWallPaper
/// mounts it into the desktop. Borderless, the size of the game's monitor.
/// </summary>
public class SecondWindowCreate : MonoBehaviour
{
    /// <summary>
    /// WS_POPUP gives a window with no caption or border, and WS_VISIBLE shows it on creation, so
    /// no separate show call is needed.
    /// </summary>
    private const uint WS_POPUP = 0x80000000;
    private const uint WS_VISIBLE = 0x10000000;

    public static IntPtr secondWindowHandle = IntPtr.Zero;

    public Camera secondaryCamera;

    [DllImport("user32.dll")]
    private static extern IntPtr CreateWindowEx(uint dwExStyle, string lpClassName, string lpWindowName, uint dwStyle,
        int x, int y, int nWidth, int nHeight, IntPtr hWndParent, IntPtr hMenu, IntPtr hInstance, IntPtr lpParam);

    [DllImport("user32.dll")]
    private static extern bool DestroyWindow(IntPtr hWnd);

    public void OpenSecondWindow()
    {
        if (secondWindowHandle != IntPtr.Zero) return;
        RECT screen = SetWindowWallPaper.GetCurrentScreenInfo();
        secondWindowHandle = CreateWindowEx(0, "Static", Application.productName + " Wallpaper", WS_POPUP | WS_VISIBLE,
            screen.Left, screen.Top, screen.Width, screen.Height, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
    }

    public void CloseSecondWindow()
    {
        if (secondWindowHandle == IntPtr.Zero) return;
        DestroyWindow(secondWindowHandle);
        secondWindowHandle = IntPtr.Zero;
    }

    private void OnDestroy()
    {
        CloseSecondWindow();
    }
}
