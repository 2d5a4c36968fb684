using System;

/// <summary>
/// Saved state of one weather effect, keyed by its EffectEnum name.
/// </summary>
[Serializable]
public class WeatherEffectSaveData
{
    public bool isActive;
    public bool isPlaying;
    public bool isContinuous;
    public bool isInRandomPool;
    public bool useRandomParticleCount;
    public float particleEmissionCount;
}
