/// <summary>
/// Depth layer of an ornament, front first (place index 1 to 5).
/// </summary>
public enum OrnamentLayer
{
    Front,
    FrontMiddle,
    Middle,
    MiddleBack,
    Back
}
