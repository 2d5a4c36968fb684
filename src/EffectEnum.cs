/// <summary>
/// Weather (rain, snow, leaves) and scene light effects (fireflies, Tyndall beams); None plays nothing.
/// </summary>
public enum EffectEnum
{
    None,
    Rain,
    Snow,
    Leaf,
    Firefly,
    Tyndall
}
