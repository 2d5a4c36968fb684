using System;

/// <summary>
/// Saved state of one scene light effect (fireflies, Tyndall), keyed by its EffectEnum name.
/// </summary>
[Serializable]
public class SceneEffectSaveData
{
    public bool isEnabled;
    public bool isPlaying;
    public bool isContinuous;
}
