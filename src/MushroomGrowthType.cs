/// <summary>
/// Growth stages in the order a mushroom passes them: Mound, Seedling, Sapling, Mature.
/// FullGrown is only named by the tutorial's first step; no mushroom is set to it.
/// </summary>
public enum MushroomGrowthType
{
    Mound,
    Seedling,
    Sapling,
    Mature,
    FullGrown
}
