/// <summary>
/// Win32 MONITORINFO, filled by GetMonitorInfo: the monitor's rectangle, its work area (without
/// the taskbar) and flags (1 = primary). cbSize must be set before the call.
/// </summary>
public struct MONITORINFO
{
    public int cbSize;
    public RECT rcMonitor;
    public RECT rcWork;
    public uint dwFlags;
}
