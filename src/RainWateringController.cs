/*
 * Waters the garden's mushrooms while it rains. It listens to the weather controller's start and
 * stop events and reacts only to rain. A single coroutine waits 1 second, waters each current
 * mushroom 0.1 s apart, then waits 5 s before the next pass. When rain stops, the coroutine is
 * stopped at once and its handle cleared, so the next rain creates a new one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RainWateringController : MonoBehaviour
{
    private bool isRaining;
    private Coroutine rainWateringCoroutine;

    private float wateringInterval = 5f;
    private float mushroomDelay = 0.1f;

    private void Start()
    {
        if (MonoSingleton<WeatherEffectController>.Instance != null)
        {
            MonoSingleton<WeatherEffectController>.Instance.OnWeatherStart += OnWeatherStart;
            MonoSingleton<WeatherEffectController>.Instance.OnWeatherStop += OnWeatherStop;
            LogManager.Log("RainWateringController: 订阅天气事件.");
        }

        // Catches rain that was already falling before subscribing.
        if (MonoSingleton<WeatherEffectController>.Instance != null && MonoSingleton<WeatherEffectController>.Instance.IsPlaying(EffectEnum.Rain))
            OnWeatherStart(EffectEnum.Rain);
    }

    private void OnWeatherStart(EffectEnum weatherType)
    {
        if (weatherType != EffectEnum.Rain)
            return;

        isRaining = true;
        // The null check keeps a second start, such as the one Start raises itself, from launching
        // a second coroutine.
        if (rainWateringCoroutine == null)
            rainWateringCoroutine = StartCoroutine(RainWateringRoutine());
    }

    private void OnWeatherStop(EffectEnum weatherType)
    {
        if (weatherType != EffectEnum.Rain)
            return;

        isRaining = false;
        if (rainWateringCoroutine != null)
        {
            StopCoroutine(rainWateringCoroutine);
            rainWateringCoroutine = null;
        }
    }

    /// <summary>
    ///     下雨时依次给所有蘑菇浇水
    /// </summary>
    private IEnumerator RainWateringRoutine()
    {
        yield return new WaitForSeconds(1f);

        // isRaining is checked only between passes; a pass in progress is ended by StopCoroutine
        // instead.
        while (isRaining)
        {
            // Works on a fresh copy each pass, so changes to the garden's collection during the
            // yields below do not disturb this loop.
            var mushrooms = GetAllMushrooms();
            foreach (var mushroom in mushrooms)
                if (mushroom != null)
                {
                    mushroom.GetWater();
                    yield return new WaitForSeconds(mushroomDelay);
                }

            // Example: with 10 mushrooms a pass takes about 1 s of watering plus this 5 s wait, so
            // each mushroom is watered roughly every 6 s.
            yield return new WaitForSeconds(wateringInterval);
        }
    }

    private List<MushRoom> GetAllMushrooms()
    {
        var mushrooms = new List<MushRoom>();
        if (MonoSingleton<Garden>.Instance != null && MonoSingleton<Garden>.Instance.currentMushrooms != null)
            foreach (var mushroom in MonoSingleton<Garden>.Instance.currentMushrooms)
                mushrooms.Add(mushroom);

        return mushrooms;
    }

    private void OnDestroy()
    {
        if (rainWateringCoroutine != null)
            StopCoroutine(rainWateringCoroutine);
        if (MonoSingleton<WeatherEffectController>.Instance != null)
        {
            MonoSingleton<WeatherEffectController>.Instance.OnWeatherStart -= OnWeatherStart;
            MonoSingleton<WeatherEffectController>.Instance.OnWeatherStop -= OnWeatherStop;
        }
    }
}
