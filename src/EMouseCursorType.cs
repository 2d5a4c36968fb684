/// <summary>
/// Cursor shown outside the UI: None is the system cursor.
/// </summary>
public enum EMouseCursorType
{
    None,
    Hand,
    Drag
}
