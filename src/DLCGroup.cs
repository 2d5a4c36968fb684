/// <summary>
/// Content group of a mushroom or add-on; None is always available.
/// </summary>
public enum DLCGroup
{
    None,
    DLC0,
    DLC1
}
