/*
 * Centres the game window on one monitor through Win32 calls. MoveWindowToDisplayCenter collects
 * every monitor's rectangle, checks the index, finds the window by its product name, then moves it
 * to the centre with SetWindowPos.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Moves the game's window to the centre of a display; displays are counted in the order Windows
/// lists its monitors.
/// </summary>
public static class DisplayChange
{
    /// <summary>
    /// SWP_NOSIZE makes SetWindowPos ignore the zero width and height passed to it, and
    /// SWP_NOZORDER makes it ignore the insert-after handle.
    /// </summary>
    private const uint SWP_NOSIZE = 0x1;
    private const uint SWP_NOZORDER = 0x4;

    private delegate bool MonitorEnumProc(IntPtr hMonitor, IntPtr hdcMonitor, ref RECT lprcMonitor, IntPtr dwData);

    [DllImport("user32.dll")]
    private static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumProc lpfnEnum, IntPtr dwData);

    [DllImport("user32.dll")]
    private static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

    public static void MoveWindowToDisplayCenter(int index)
    {
        var monitors = new List<RECT>();
        // The callback runs once per monitor during this call, and returning true continues the
        // enumeration.
        EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, (IntPtr hMonitor, IntPtr hdc, ref RECT rect, IntPtr data) =>
        {
            monitors.Add(rect);
            return true;
        }, IntPtr.Zero);
        // With a bad index the window is left where it is.
        if (index < 0 || index >= monitors.Count)
        {
            Debug.LogError("No display " + index);
            return;
        }

        IntPtr hWnd = Win32.FindWindow(null, Application.productName);
        RECT window = new RECT();
        Win32.GetWindowRect(hWnd, ref window);
        RECT monitor = monitors[index];
        // For example, a monitor at Left 1920 and 1920 wide with an 800-wide window gives x = 1920
        // + (1920 - 800) / 2 = 2480.
        SetWindowPos(hWnd, 0, monitor.Left + (monitor.Width - window.Width) / 2,
            monitor.Top + (monitor.Height - window.Height) / 2, 0, 0, SWP_NOSIZE | SWP_NOZORDER);
    }
}
