/*
 * Animation-event hook that plays the "MushroomGetWater" effect through AudioManager.
 */
using UnityEngine;



public class IconAnimatorEvent : MonoBehaviour
{
    public void WaterIcon() {
        MonoSingleton<AudioManager>.Instance.PlaySFXWithColdDown("MushroomGetWater",0.1f);
    }
}
