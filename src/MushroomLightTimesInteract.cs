/*
 * Plays a scripted sequence of light pulses on a mushroom each time it is interacted with. Each
 * step waits, lights the mushroom, waits again and then unlights it, choosing the night or day
 * variant when that moment arrives. The MushRoom component is cached per instance on load and
 * dropped on release.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptObject/MushRoomInteracts/MushroomLightTimesInteract")]
public class MushroomLightTimesInteract : IMushroomInteract
{
    // 使用字典缓存运行时数据
    private readonly Dictionary<GameObject, MushRoom> runtimeDataMap = new Dictionary<GameObject, MushRoom>();
    public List<LightTimesDurations> lightDurations = new List<LightTimesDurations>();
    public override void OnLoadInteract(GameObject mushroomInstance)
    {
        runtimeDataMap[mushroomInstance] = mushroomInstance.GetComponent<MushRoom>();
    }

    public override void ExecuteEffect(GameObject mushroomInstance)
    {
        if (runtimeDataMap.TryGetValue(mushroomInstance, out MushRoom mushroom))
        {
            // The coroutine runs on the mushroom, so it stops if that object is destroyed or
            // disabled. Interacting again starts another sequence alongside any running one.
            mushroom.StartCoroutine(LightInteract(mushroom));
        }
    }
    
    public override void OnMushroomRelease(GameObject mushroomInstance)
    {
        runtimeDataMap.Remove(mushroomInstance);
    }

    IEnumerator LightInteract(MushRoom mushroom)
    {
        foreach (var lightDuration in lightDurations)
        {
            yield return new WaitForSeconds(lightDuration.startDuration);
            // Day or night is checked at each step, so a sequence that crosses dusk switches
            // variants partway through.
            mushroom.StartCoroutine(MonoSingleton<Garden>.Instance.IsAtNight()? mushroom.MushroomLightAtNight(0, lightDuration.lightDuration): mushroom.MushroomLightAtDay(0, lightDuration.lightDuration));
            // For example, with startDuration 1 and endDuration 2, the light begins after 1 second
            // and the unlight begins 2 seconds after that, followed at once by the next entry's
            // wait.
            yield return new WaitForSeconds(lightDuration.endDuration);
            mushroom.StartCoroutine(MonoSingleton<Garden>.Instance.IsAtNight()? mushroom.MushroomUnLightAtNight(0, lightDuration.unLightDuration): mushroom.MushroomUnLightAtDay(0, lightDuration.unLightDuration));
        }
    }

}
