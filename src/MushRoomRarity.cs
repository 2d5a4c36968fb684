/// <summary>
/// Mushroom rarity, lowest first; the shop rolls the egg odds in this order and Dlc last.
/// </summary>
public enum MushRoomRarity
{
    Normal,
    Rarity,
    Epic,
    Legendary,
    Dlc
}
