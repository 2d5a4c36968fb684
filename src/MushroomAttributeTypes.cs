using System;

/// <summary>
/// Mushroom traits as bit flags; several may be set at once.
/// </summary>
[Flags]
public enum MushroomAttributeTypes
{
    Light = 1 << 0,
    UnReal = 1 << 1,
    Yummy = 1 << 2,
    Gross = 1 << 3,
    Toxic = 1 << 4,
    LethallyToxic = 1 << 5,
    Real = 1 << 6,
    UnKnownToxic = 1 << 7
}
