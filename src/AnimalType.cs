/// <summary>
/// Animal kinds, in the order of the animal settings toggles.
/// </summary>
public enum AnimalType
{
    Snail,
    Ladybug,
    Butterfly,
    Bird,
    Bee,
    Frog
}
