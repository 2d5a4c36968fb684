/// <summary>
/// Growth stages in the order a mushroom passes them: Mound, Seedling, Sapling, Mature.
/// </summary>
public enum MushroomGrowthType
{
    Mound,
    Seedling,
    Sapling,
    Mature
}
