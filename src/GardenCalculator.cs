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
    }

    public void CalculateGardenFromLastTime()
    {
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
