/// <summary>
/// Growth stages in the order a mushroom passes them: Mound, Seedling, Sapling, Mature.
/// FullGrown is the tutorial's "still untouched" shape.
/// </summary>
public enum MushroomGrowthType
{
    Mound,
    Seedling,
    Sapling,
    Mature,
    FullGrown
}
