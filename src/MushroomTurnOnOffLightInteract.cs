/*
 * Toggles a mushroom's light on or off with each interaction, picking the night or day routine
 * from the garden's current time. The MushRoom component is cached per instance between load and
 * release.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ScriptObject/MushRoomInteracts/MushroomTurnOnOffLightInteract")]
public class MushroomTurnOnOffLightInteract : IMushroomInteract
{
    // 使用字典缓存运行时数据
    private readonly Dictionary<GameObject, MushRoom> runtimeDataMap = new Dictionary<GameObject, MushRoom>();
    /// <summary>
    /// Duration passed to the light and unlight routines. The 0.1 second value passed before it is
    /// fixed.
    /// </summary>
    public float lightDuration = 0.1f;
    public override void OnLoadInteract(GameObject mushroomInstance)
    {
        runtimeDataMap[mushroomInstance] = mushroomInstance.GetComponent<MushRoom>();
    }

    public override void ExecuteEffect(GameObject mushroomInstance)
    {
        if (runtimeDataMap.TryGetValue(mushroomInstance, out MushRoom mushroom))
        {
            // The toggle reads the light's current isLighting state at interaction time, so a
            // light changed elsewhere flips from that state.
            if (mushroom.mushroomLight.isLighting == false)
            {
                mushroom.StartCoroutine(MonoSingleton<Garden>.Instance.IsAtNight()? mushroom.MushroomLightAtNight(0.1f, lightDuration): mushroom.MushroomLightAtDay(0.1f, lightDuration));
            }
            else
            {
                // Turns the light off using the same timings as turning it on.
                mushroom.StartCoroutine(MonoSingleton<Garden>.Instance.IsAtNight()? mushroom.MushroomUnLightAtNight(0.1f, lightDuration): mushroom.MushroomUnLightAtDay(0.1f, lightDuration));
            }
        }
    }
    
    public override void OnMushroomRelease(GameObject mushroomInstance)
    {
        runtimeDataMap.Remove(mushroomInstance);
    }

}
