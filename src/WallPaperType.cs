/// <summary>
/// Window mode: None is the normal desktop window, Wallpaper sits behind the desktop icons,
/// BorderlessFullScreen covers the screen.
/// </summary>
public enum WallPaperType
{
    None,
    Wallpaper,
    BorderlessFullScreen
}
