/// <summary>
/// Localization ids of the tip panel's own texts (Common: "do not show again").
/// </summary>
public enum TipUI : uint
{
    Common = 70
}
