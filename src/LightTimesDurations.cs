using System;

/// <summary>
/// One light-up step of MushroomLightTimesInteract: wait startDuration, light up over
/// lightDuration, wait endDuration, then go dark over unLightDuration.
/// </summary>
[Serializable]
public class LightTimesDurations
{
    public float startDuration;
    public float lightDuration;
    public float endDuration;
    public float unLightDuration;
}
