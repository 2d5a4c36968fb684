/// <summary>
/// Mode of a FunctionButton.
/// </summary>
public enum ButtonMode
{
    Normal
}
