/// <summary>
/// Localization ids of one-off tip texts.
/// </summary>
public enum TipContent : uint
{
    BearTip = 72
}
