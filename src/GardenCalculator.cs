using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Turns elapsed time into garden gains.
/// </summary>
public class GardenCalculator : MonoSingleton<GardenCalculator>
{
    [SerializeField] private float offlineScale = 0.2f;
    private const float TICKS_PER_SECOND = 10000000;
    [SerializeField] private float calculateSecond = 10;
    private static bool _hasCalculatedOfflineBefore = false;
    [SerializeField] private float _timer = 0;
    public UnityAction OnCalculate;

    private void Update()
    {
        _timer += Time.deltaTime;
        if (_timer >= calculateSecond)
        {
            _timer = 0;
            CalculateGardenFromLastTime();
        }
    }

    /// <summary>
    /// Brings each saved garden whose mushrooms are not live up to now: every grown mushroom gains
    /// growth and stored coins (also into the garden's coinsSum) and loses water for the time since
    /// its lastCheckTime.
    /// </summary>
    public void CalculateGardenFromLastTime()
    {
        var gameData = MonoSingleton<SaveManager>.Instance.gameData;
        long now = DateTime.UtcNow.Ticks;
        foreach (var garden in gameData.GardenDataDic)
        {
            // The garden on screen runs its live mushrooms itself. Before they load (at the start,
            // on a garden change) it has none, so its save is brought up to date as well.
            if (garden.Key == gameData.currentGarden && MonoSingleton<Garden>.Instance.currentMushrooms.Count > 0) continue;

            foreach (var mushroom in garden.Value.currentMushrooms.Values)
            {
                if (mushroom.growthType == MushroomGrowthType.Mound) continue;
                long timeOffset = now - mushroom.lastCheckTime;
                // Growth and coins only rise up to their caps; a value already at or over its cap
                // (or saved before any rates) stays as it is.
                if (mushroom.currentGrowth < mushroom.maxGrowth)
                {
                    mushroom.currentGrowth = Mathf.Min(mushroom.maxGrowth,
                        mushroom.currentGrowth + CalculateOffline(timeOffset, mushroom.growthPerSecond));
                }

                if (mushroom.currentCoins < mushroom.maxCoinNum)
                {
                    float coins = Mathf.Min(mushroom.maxCoinNum,
                        mushroom.currentCoins + CalculateOffline(timeOffset, mushroom.generateCoinPersecond));
                    garden.Value.coinsSum += coins - mushroom.currentCoins;
                    mushroom.currentCoins = coins;
                }

                mushroom.currentWater = Mathf.Max(0,
                    mushroom.currentWater - CalculateOffline(timeOffset, mushroom.lossWaterPerSecend));
                mushroom.lastCheckTime = now;
            }
        }

        _hasCalculatedOfflineBefore = true;
        OnCalculate?.Invoke();
    }


    private float CalculateOffline(long timeOffset, float upPerSecond)
    {
        if (!_hasCalculatedOfflineBefore)
        {
            // Ticks are 100 ns, so ticks / 10,000,000 gives seconds. For example, 600 s at 2 per
            // second times 0.2 gives 240.
            return timeOffset / TICKS_PER_SECOND * upPerSecond * offlineScale;
        }
        else
        {
            return timeOffset / TICKS_PER_SECOND * upPerSecond;
        }
    }
}
