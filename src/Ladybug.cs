/// <summary>
/// Ladybug flies and perches as the butterfly does, under a script of its own so the pool keeps it apart.
/// </summary>
public class Ladybug : Butterfly
{
}
