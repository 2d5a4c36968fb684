/*
 * Decides which weather particle system plays, under three modes. In random mode, Update waits a
 * random interval, picks from a pool and plays the weather for a random duration. PlayWeatherOnce
 * plays a chosen weather for a timed run, and ToggleContinuousWeather plays one with no timer,
 * which pauses the random cycle. Every start passes CanPlayWeather, which holds either when the
 * master flag is set or when the wallpaper mode is borderless fullscreen. Per-weather settings are
 * written to SaveManager's game data by OnSave, keyed by enum name, and are read back once in
 * Start through OnLoaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 天气特效控制器
/// </summary>
public class WeatherEffectController : MonoSingleton<WeatherEffectController>
{
    /// <summary>
    /// Inspector entry for one weather. isActive follows this controller's own last Play or Stop of
    /// the system, and particleEmissionCount is the emission rate over time.
    /// </summary>
    [Serializable]
    public class WeatherEffectData
    {
        public EffectEnum weatherType;
        public ParticleSystem particleSystem;
        public bool useRandomParticleCount;
        public bool isInRandomPool;
        public bool isActive;
        [Tooltip("随机天气持续的时间范围（秒）")]
        public Vector2Int randomWeatherDurationRange = new Vector2Int(10, 30);
        public float particleEmissionCount = 50f;
        /// <summary>
        /// Used both as the range of random rates and as the two ends of the 1..10 density scale.
        /// </summary>
        public Vector2 particleEmissionCountRange = new Vector2(10f, 1000f);
    }

    [Tooltip("随机天气出现的时间间隔范围（秒）")]
    public Vector2Int randomWeatherIntervalRange = new Vector2Int(5, 20);
    public List<WeatherEffectData> weatherEffects = new List<WeatherEffectData>();
    [Tooltip("分辨率适配")]
    public Vector2 baseResolution = new Vector2(1920f, 1080f);
    public float baseScale = 40f;
    public float baseY = 12f;
    public WeatherUIController WeatherCanvas;

    private List<EffectEnum> randomWeatherPool = new List<EffectEnum>();
    /// <summary>
    /// When false, weather may play only while the wallpaper mode is borderless fullscreen.
    /// </summary>
    private bool m_bEnableAllWindowModeCanPlay = true;
    private float randomWeatherTimer;
    private float randomWeatherInterval;
    private float currentWeatherDuration;
    /// <summary>
    /// Seconds elapsed for the weather in currentWeather, compared against currentWeatherDuration.
    /// </summary>
    private float currentWeatherTimer;
    /// <summary>
    /// None means no timed weather is running, so RandomWeather counts toward the next one instead.
    /// </summary>
    private EffectEnum currentWeather;
    /// <summary>
    /// While true, Update skips the random cycle, so both timers stay frozen.
    /// </summary>
    private bool isContinuousWeather;
    private EffectEnum continuousWeather;
    /// <summary>
    /// Ensures WeatherCanvas.Init runs only on the first time the canvas opens.
    /// </summary>
    private bool m_bIsInitialized;

    public event Action<EffectEnum> OnWeatherStart;
    public event Action<EffectEnum> OnWeatherStop;
    public event Action OnRandomWeatherStart;

    public bool IsContinuousWeather
    {
        get { return isContinuousWeather; }
        set { isContinuousWeather = value; }
    }

    private void Start()
    {
        // The pool is built from inspector flags before loading; the save then removes or adds
        // entries to match its own flags.
        SetRandomWeatherInterval();
        // Sizes the emitters before any saved weather is replayed.
        ResolutionScaleAdapter();
        InitRandomWeatherPoolData();
        // Runs after the inspector-built pool exists, so saved flags can change it.
        OnLoaded(MonoSingleton<SaveManager>.Instance.gameData);
        MonoSingleton<WindowController>.Instance.OnChangeWallPaper += OnChangeWallPaper;
        SettingPage.OnChangeDisplay += SettingPage_OnChangeDisplay;
    }

    private void OnLoaded(GameData data)
    {
        if (data == null)
        {
            return;
        }

        // Restored before any replay, because PlayWeather and PlayWeatherOnce check
        // CanPlayWeather, which reads this flag.
        m_bEnableAllWindowModeCanPlay = data.settingData.enableAllWindowModeCanPlayWeatherEffect;
        if (data.weatherEffectSaveData != null)
        {
            foreach (var weatherData in weatherEffects)
            {
                // Saved entries are looked up by enum name, so a renamed enum member no longer
                // finds its data.
                string key = weatherData.weatherType.ToString();
                if (data.weatherEffectSaveData.TryGetValue(key, out WeatherEffectSaveData saveData))
                {
                    weatherData.isActive = saveData.isActive;
                    weatherData.isInRandomPool = saveData.isInRandomPool;
                    weatherData.useRandomParticleCount = saveData.useRandomParticleCount;
                    weatherData.particleEmissionCount = saveData.particleEmissionCount;
                    // A continuous entry is replayed without touching currentWeather, so no
                    // duration timer starts for it.
                    if (saveData.isContinuous)
                    {
                        PlayWeather(weatherData.weatherType);
                        isContinuousWeather = true;
                        continuousWeather = weatherData.weatherType;
                    }
                    else if (saveData.isPlaying)
                    {
                        // The save flag is false because OnSave clears and rewrites the whole
                        // dictionary, which would overwrite entries for weathers this loop has not
                        // read yet.
                        PlayWeatherOnce(weatherData.weatherType, false);
                    }
                    else
                    {
                        weatherData.particleSystem.Stop();
                    }

                    if (!weatherData.isInRandomPool)
                    {
                        // Same reason as above for passing false: no save while loading is still
                        // in progress.
                        RemoveFromRandomPool(weatherData.weatherType, false);
                    }
                    else if (!randomWeatherPool.Contains(weatherData.weatherType))
                    {
                        randomWeatherPool.Add(weatherData.weatherType);
                    }
                }
            }
        }

        // The scene effect controller gets the same data only after every weather entry is
        // restored.
        MonoSingleton<Garden>.Instance.SceneEffectController.OnLoaded(data);
    }

    /// <summary>
    /// Rebuilds the whole dictionary from weatherEffects, so saved entries for types not in the
    /// list are dropped.
    /// </summary>
    public void OnSave()
    {
        MonoSingleton<SaveManager>.Instance.gameData.settingData.enableAllWindowModeCanPlayWeatherEffect = m_bEnableAllWindowModeCanPlay;
        MonoSingleton<SaveManager>.Instance.gameData.weatherEffectSaveData.Clear();
        foreach (var weatherData in weatherEffects)
        {
            string key = weatherData.weatherType.ToString();
            WeatherEffectSaveData saveData = new WeatherEffectSaveData
            {
                isActive = weatherData.isActive,
                isPlaying = IsPlayingWeather(weatherData.weatherType),
                isContinuous = isContinuousWeather && continuousWeather == weatherData.weatherType,
                isInRandomPool = weatherData.isInRandomPool,
                useRandomParticleCount = weatherData.useRandomParticleCount,
                particleEmissionCount = weatherData.particleEmissionCount
            };
            MonoSingleton<SaveManager>.Instance.gameData.weatherEffectSaveData[key] = saveData;
        }
    }

    private void SettingPage_OnChangeDisplay(int index)
    {
        ResolutionScaleAdapter();
    }

    private void OnChangeWallPaper(WallPaperType type)
    {
        switch (type)
        {
            case WallPaperType.None:
            // None and Wallpaper share this branch. Only a change that leaves weather blocked
            // stops it.
            case WallPaperType.Wallpaper:
                // Only stops weather when the change leaves weather blocked; otherwise the change
                // does nothing here.
                if (!CanPlayWeather())
                {
                    // Captured before StopCurrentWeather resets currentWeather to None, so
                    // listeners learn which type stopped.
                    EffectEnum stoppedWeather = currentWeather;
                    StopCurrentWeather(true);
                    OnWeatherStop?.Invoke(stoppedWeather);
                }
                break;
            case WallPaperType.BorderlessFullScreen:
                break;
        }
    }

    /// <summary>
    /// Rebuilt from the inspector flags; any earlier pool contents are discarded.
    /// </summary>
    private void InitRandomWeatherPoolData()
    {
        randomWeatherPool.Clear();
        for (int i = 0; i < weatherEffects.Count; i++)
        {
            var weatherData = weatherEffects[i];
            if (weatherData.isInRandomPool)
            {
                randomWeatherPool.Add(weatherData.weatherType);
            }
        }
    }

    public void ToggleEnable()
    {
        SetEnable(!m_bEnableAllWindowModeCanPlay);
    }

    /// <summary>
    /// Disabling stops weather only when the current wallpaper mode also blocks it. The setting is
    /// saved either way.
    /// </summary>
    public void SetEnable(bool enable)
    {
        m_bEnableAllWindowModeCanPlay = enable;
        if (!CanPlayWeather())
        {
            EffectEnum stoppedWeather = currentWeather;
            StopCurrentWeather(true);
            OnWeatherStop?.Invoke(stoppedWeather);
        }
        OnSave();
    }

    public bool GetEnable()
    {
        return m_bEnableAllWindowModeCanPlay;
    }

    public bool CanPlayWeather()
    {
        if (m_bEnableAllWindowModeCanPlay)
        {
            return true;
        }
        // Reached only with the master flag off.
        return MonoSingleton<WindowController>.Instance.currentWallPaperType == WallPaperType.BorderlessFullScreen;
    }

    /// <summary>
    /// Scales the emitter shape's x size and y position by screen width over baseResolution.x. For
    /// example, a 3840-wide screen gives ratio 2, scale 80 and y 24. A 1280-wide screen gives ratio
    /// about 0.67, which clamps the scale up to 40 and puts y at about 8.
    /// </summary>
    private void ResolutionScaleAdapter()
    {
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;
        float ratio = screenWidth / baseResolution.x;
        float scaleX = baseScale * ratio;
        if (scaleX < baseScale)
        {
            scaleX = baseScale;
        }
        float posY = baseY * ratio;
        for (int i = 0; i < weatherEffects.Count; i++)
        {
            var weatherData = weatherEffects[i];
            var shape = weatherData.particleSystem.shape;
            shape.scale = new Vector3(scaleX, shape.scale.y, shape.scale.z);
            Vector3 localPosition = weatherData.particleSystem.transform.localPosition;
            weatherData.particleSystem.transform.localPosition = new Vector3(localPosition.x, posY, localPosition.z);
        }
        LogManager.Log(string.Format("当前计算的屏幕分辨率: {0}x{1}", screenWidth, screenHeight));
    }

    private void Update()
    {
        // Nothing counts while weather is blocked or continuous, so the random cycle resumes from
        // its old timer values.
        if (isContinuousWeather || !CanPlayWeather())
        {
            return;
        }
        RandomWeather();
    }

    /// <summary>
    /// Works in two phases. While a weather runs, it times that weather out and then draws a new
    /// interval. While none runs, it counts toward the interval and starts a random pick.
    /// </summary>
    private void RandomWeather()
    {
        if (currentWeather != EffectEnum.None)
        {
            currentWeatherTimer += Time.deltaTime;
            if (currentWeatherTimer >= currentWeatherDuration)
            {
                EffectEnum stoppedWeather = currentWeather;
                StopWeather(currentWeather);
                currentWeather = EffectEnum.None;
                SetRandomWeatherInterval();
                OnWeatherStop?.Invoke(stoppedWeather);
            }
        }
        else
        {
            randomWeatherTimer += Time.deltaTime;
            // With an empty pool the timer keeps growing, so the first weather added to the pool
            // plays on the next frame.
            if (randomWeatherTimer >= randomWeatherInterval && randomWeatherPool.Count > 0)
            {
                PlayRandomWeather();
                // Drawing the interval here resets the timer, but nothing counts it until the
                // started weather times out.
                SetRandomWeatherInterval();
                OnRandomWeatherStart?.Invoke();
            }
        }
    }

    /// <summary>
    /// Maps a 1..10 density step linearly onto the emission range. With range (10, 1000), step 1
    /// gives 10, step 10 gives 1000 and step 5 gives 450. Mathf.Lerp clamps t, so steps outside
    /// 1..10 stick to the ends.
    /// </summary>
    public void SetWeatherParticleCount(EffectEnum weatherType, int count)
    {
        var weatherData = weatherEffects.Find(w => w.weatherType == weatherType);
        if (weatherData != null)
        {
            weatherData.particleEmissionCount = Mathf.Lerp(weatherData.particleEmissionCountRange.x,
                weatherData.particleEmissionCountRange.y, (count - 1) / 9f);
            UpdateParticleSystem(weatherData);
            OnSave();
        }
    }

    public int GetWeatherParticleCountPercent(EffectEnum weatherType)
    {
        var weatherData = weatherEffects.Find(w => w.weatherType == weatherType);
        if (weatherData != null)
        {
            // The inverse of the mapping above, rounded up: 450 becomes 4.44, then 5. A value at
            // the minimum is raised to 1, and an unknown type returns 0.
            int percent = Mathf.CeilToInt((weatherData.particleEmissionCount - weatherData.particleEmissionCountRange.x) /
                                          (weatherData.particleEmissionCountRange.y - weatherData.particleEmissionCountRange.x) * 10f);
            if (percent <= 0)
            {
                percent = 1;
            }
            return percent;
        }
        return 0;
    }

    /// <summary>
    /// Returns the rate now in use. Turning random on rolls a new rate at once and stores it as the
    /// count.
    /// </summary>
    public float ToggleRandomParticleCount(EffectEnum weatherType)
    {
        var weatherData = weatherEffects.Find(w => w.weatherType == weatherType);
        if (weatherData != null)
        {
            weatherData.useRandomParticleCount = !weatherData.useRandomParticleCount;
            float emissionCount = UpdateParticleSystem(weatherData);
            OnSave();
            return emissionCount;
        }
        return 0f;
    }

    public void AddToRandomPool(EffectEnum weatherType, bool isSave = true)
    {
        var weatherData = weatherEffects.Find(w => w.weatherType == weatherType);
        // The flag check stops the same type from being added to the pool twice.
        if (weatherData != null && !weatherData.isInRandomPool)
        {
            weatherData.isInRandomPool = true;
            randomWeatherPool.Add(weatherType);
            if (isSave)
            {
                OnSave();
            }
        }
    }

    public void RemoveFromRandomPool(EffectEnum weatherType, bool isSave = true)
    {
        var weatherData = weatherEffects.Find(w => w.weatherType == weatherType);
        if (weatherData != null)
        {
            weatherData.isInRandomPool = false;
            // List.Remove deletes the first match and does nothing when the type is absent.
            randomWeatherPool.Remove(weatherType);
            if (isSave)
            {
                OnSave();
            }
        }
    }

    /// <summary>
    /// Stops any running weather first, continuous included, then starts a timed run. When weather
    /// is blocked, a tip is shown instead.
    /// </summary>
    public void PlayWeatherOnce(EffectEnum weatherType, bool isSave = true)
    {
        if (!CanPlayWeather())
        {
            ShowTips();
            return;
        }

        StopCurrentWeather(isSave);
        var weatherData = PlayWeather(weatherType);
        if (weatherData != null)
        {
            currentWeatherDuration = UnityEngine.Random.Range(weatherData.randomWeatherDurationRange.x, weatherData.randomWeatherDurationRange.y);
        }
        else
        {
            // Fallback when PlayWeather returns null, which happens for an unknown type.
            currentWeatherDuration = UnityEngine.Random.Range(60, 120);
        }
        currentWeatherTimer = 0f;
        // Set even for an unknown type, so RandomWeather still times it out and resumes the random
        // cycle.
        currentWeather = weatherType;
        if (isSave)
        {
            OnSave();
        }
    }

    public void ToggleContinuousWeather(EffectEnum weatherType)
    {
        if (!CanPlayWeather())
        {
            ShowTips();
            return;
        }

        if (isContinuousWeather && continuousWeather == weatherType)
        {
            StopWeather(weatherType);
            isContinuousWeather = false;
            continuousWeather = EffectEnum.None;
        }
        else
        {
            StopCurrentWeather(true);
            PlayWeather(weatherType);
            isContinuousWeather = true;
            continuousWeather = weatherType;
        }
        OnSave();
    }

    /// <summary>
    /// While continuous weather is on, currentWeather is ignored.
    /// </summary>
    public bool IsPlayingWeather(EffectEnum weatherType)
    {
        if (isContinuousWeather && continuousWeather == weatherType)
        {
            return true;
        }
        if (!isContinuousWeather && currentWeather == weatherType)
        {
            return true;
        }
        return false;
    }

    public bool IsPlaying(EffectEnum weatherType)
    {
        var weatherData = weatherEffects.Find(w => w.weatherType == weatherType);
        return weatherData != null && weatherData.isActive;
    }

    private void PlayRandomWeather()
    {
        if (randomWeatherPool.Count == 0)
        {
            return;
        }
        // The int overload excludes the maximum, so the index is always valid for the non-empty
        // pool.
        int index = UnityEngine.Random.Range(0, randomWeatherPool.Count);
        EffectEnum weatherType = randomWeatherPool[index];
        PlayWeatherOnce(weatherType, true);
    }

    /// <summary>
    /// Starts only the particle system; callers set currentWeather, the timers or the continuous
    /// fields. The emitters are resized on each play.
    /// </summary>
    private WeatherEffectData PlayWeather(EffectEnum weatherType)
    {
        if (!CanPlayWeather())
        {
            return null;
        }

        ResolutionScaleAdapter();
        var weatherData = weatherEffects.Find(w => w.weatherType == weatherType);
        if (weatherData != null)
        {
            weatherData.isActive = true;
            // The rate is applied before Play, so the first particles already use it.
            UpdateParticleSystem(weatherData);
            weatherData.particleSystem.Play();
            OnWeatherStart?.Invoke(weatherType);
            LogManager.Log(string.Format("播放天气特效: {0}", weatherType));
            return weatherData;
        }
        return null;
    }

    /// <summary>
    /// Leaves currentWeather and the continuous fields alone; StopCurrentWeather clears those.
    /// </summary>
    public void StopWeather(EffectEnum weatherType)
    {
        var weatherData = weatherEffects.Find(w => w.weatherType == weatherType);
        if (weatherData != null)
        {
            weatherData.isActive = false;
            weatherData.particleSystem.Stop();
            OnWeatherStop?.Invoke(weatherType);
        }
    }

    public void StopCurrentWeather(bool isSave = true)
    {
        if (currentWeather != EffectEnum.None)
        {
            StopWeather(currentWeather);
            currentWeather = EffectEnum.None;
        }
        // Handled separately from currentWeather, because continuous weather does not set it.
        if (isContinuousWeather && continuousWeather != EffectEnum.None)
        {
            StopWeather(continuousWeather);
            isContinuousWeather = false;
            continuousWeather = EffectEnum.None;
        }
        if (isSave)
        {
            OnSave();
        }
    }

    private float UpdateParticleSystem(WeatherEffectData weatherData)
    {
        if (weatherData == null || weatherData.particleSystem == null)
        {
            return 0f;
        }

        var emission = weatherData.particleSystem.emission;
        float emissionCount = 0f;
        if (weatherData.useRandomParticleCount)
        {
            // The float Random.Range includes both ends. The roll is also written to
            // particleEmissionCount, so the saved count is the last random rate.
            emissionCount = UnityEngine.Random.Range(weatherData.particleEmissionCountRange.x, weatherData.particleEmissionCountRange.y);
            emission.rateOverTime = emissionCount;
            weatherData.particleEmissionCount = emissionCount;
        }
        else
        {
            emissionCount = weatherData.particleEmissionCount;
            emission.rateOverTime = weatherData.particleEmissionCount;
        }
        return emissionCount;
    }

    private void SetRandomWeatherInterval()
    {
        // Int overload, so (5, 20) gives a 5 to 19 second wait. The timer restarts from zero.
        randomWeatherInterval = UnityEngine.Random.Range(randomWeatherIntervalRange.x, randomWeatherIntervalRange.y);
        randomWeatherTimer = 0f;
    }

    public void ToggleUI()
    {
        if (WeatherCanvas == null)
        {
            return;
        }

        // Toggles visibility. The refresh below runs only when this call opened the canvas.
        WeatherCanvas.gameObject.SetActive(!WeatherCanvas.gameObject.activeSelf);
        if (WeatherCanvas.gameObject.activeSelf)
        {
            if (!m_bIsInitialized)
            {
                m_bIsInitialized = true;
                WeatherCanvas.Init(this);
            }
            WeatherCanvas.RefreshUI();
        }
    }

    public bool IsInPool(EffectEnum weatherType)
    {
        var weatherData = weatherEffects.Find(w => w.weatherType == weatherType);
        return weatherData != null && weatherData.isInRandomPool;
    }

    public bool IsRandomParticleCount(EffectEnum weatherType)
    {
        var weatherData = weatherEffects.Find(w => w.weatherType == weatherType);
        return weatherData != null && weatherData.useRandomParticleCount;
    }

    private void ShowTips()
    {
        MonoSingleton<Tips>.Instance.ShowTip(MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization(73u));
    }

    /// <summary>
    /// Only the Leaf system is recolored. main.startColor applies to newly emitted particles, not
    /// to ones already alive.
    /// </summary>
    internal void ApplySceneColor(Color gardenMaskColor)
    {
        var weatherData = weatherEffects.Find(w => w.weatherType == EffectEnum.Leaf);
        if (weatherData != null)
        {
            var main = weatherData.particleSystem.main;
            main.startColor = gardenMaskColor;
        }
    }

    /// <summary>
    /// Rebuilds the rain from scratch: it records the playback time, stops emission, clears the
    /// live particles, simulates from a restart to one second short of that time, then plays. For
    /// example, a time of 5 is simulated as 4 seconds.
    /// </summary>
    public void RefreshRainPartical()
    {
        var weatherData = weatherEffects.Find(w => w.weatherType == EffectEnum.Rain);
        if (weatherData != null)
        {
            float time = weatherData.particleSystem.time;
            weatherData.particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            weatherData.particleSystem.Clear();
            weatherData.particleSystem.Simulate(time - 1f, true, true);
            weatherData.particleSystem.Play();
        }
    }
}
