/// <summary>
/// Where a mushroom interaction acts: Base on the sprite object, Light and Particle on the mushroom.
/// </summary>
public enum InteractEnum
{
    Base,
    Light,
    Particle
}
