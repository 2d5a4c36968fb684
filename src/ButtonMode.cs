/// <summary>
/// When a FunctionButton may be pressed.
/// </summary>
public enum ButtonMode
{
    Normal
}
