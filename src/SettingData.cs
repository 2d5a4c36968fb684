using System;
using System.Collections.Generic;
using Z.Core.Localization;

/// <summary>
/// Player settings saved inside GameData. A new game starts from these field values (NewGame sets
/// scaleSize), so the defaults match the managers' own starting state.
/// </summary>
[Serializable]
public class SettingData
{
    // Volumes in dB (-80..6), mute and the music's loop mode
    public float bgmVolume;
    public float sfxVolume;
    public bool isMute;
    public AudioManager.BgmLoopMode bgmLoopMode;

    // Window and view
    public int scaleSize;
    public float GamePosXOffset;
    public bool isTop;
    public float canvasScaleFactor = 1f;
    public int taskbarInfoOffset;
    public bool enableTaskbarIcon = true;
    public bool edgeScrollingEnabled;
    public bool isShowedWallpaperTips;

    public LocalizationManager.ELanguageType language;

    // Auto scene / day-night interval steps (0 = off)
    public int autoSceneIndex;
    public int autoTimeIndex;
    public bool isOpenAutoTime;

    public bool stopGenerateMud;

    // White noise
    public bool enableWhiteNoiseEffect = true;
    public float whiteNoiseMasterVolume = 1f;
    public Dictionary<string, float> whiteNoiseVolumes;
    public List<string> playingWhiteNoises;

    public bool enableAllWindowModeCanPlayWeatherEffect = true;
}
