/*
 * Manages looping ambient sounds. Each clip in whiteNoiseAudios is known by name and has its own
 * volume from 0 to 1. That volume is multiplied by a master volume, and forced to 0 when the
 * effect is disabled or AudioManager is muted. Playback itself lives in AudioManager; this class
 * sets the volume on both the SFX Audio entry and any fade-loop AudioSources for a name. Settings
 * and the set of playing clips are read from SaveManager in Start and written back through OnSave
 * after each change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class WhiteNoiseManager : MonoSingleton<WhiteNoiseManager>
{
    public AudioClip[] whiteNoiseAudios;

    [Header("音频设置")] public AudioMixer mixer;
    private AudioMixerGroup _sfxMixerGroup;

    [Header("UI控制器")] public WhiteNoiseUIController whiteNoiseUIController;

    // 音频字典优化
    private readonly Dictionary<string, AudioClip> _whiteNoiseDictionary = new();
    private readonly Dictionary<string, AudioSource> _playingWhiteNoises = new();
    private readonly Dictionary<string, float> _whiteNoiseVolumes = new();
    private float _masterVolume = 1f;
    private bool m_bEnable = true;
    private bool m_bIsInitialized;

    protected override void Awake()
    {
        base.Awake();

        // 初始化音频混合器获取SFX组
        if (mixer)
        {
            // Takes the first mixer group that matches "SFX", so the mixer must have at least one
            // such group.
            _sfxMixerGroup = mixer.FindMatchingGroups("SFX")[0];
        }


        // 缓存音频剪辑并设置默认音量
        foreach (var clip in whiteNoiseAudios)
        {
            // Clip names become keys, so two clips with the same name make Dictionary.Add throw.
            // Every clip starts at full volume until saved values are loaded.
            _whiteNoiseDictionary.Add(clip.name, clip);
            _whiteNoiseVolumes[clip.name] = 1f;
        }
    }

    void Start()
    {
        // Saved settings are applied in Start, after this object's Awake has filled the tables
        // they index.
        OnLoaded(MonoSingleton<SaveManager>.Instance.gameData);
    }
    
    private void OnLoaded(GameData data)
    {
        // With no setting data, the enable flag, volumes and playing list all keep their current
        // values.
        if (data == null) return;

        // 优化后的数据加载
        m_bEnable = data.settingData?.enableWhiteNoiseEffect ?? m_bEnable;

        var settings = data.settingData;
        if (settings != null)
        {
            // 恢复音量设置
            if (settings.whiteNoiseVolumes != null)
                foreach (var kvp in settings.whiteNoiseVolumes)
                    if (_whiteNoiseVolumes.ContainsKey(kvp.Key))
                        _whiteNoiseVolumes[kvp.Key] = kvp.Value;

            // The enable flag, the per-clip volumes and the master volume are restored before any
            // clip is resumed, so PlayWhiteNoise computes the saved volume.
            _masterVolume = settings.whiteNoiseMasterVolume;

            // 恢复播放状态
            if (settings.playingWhiteNoises != null)
                foreach (var audioName in settings.playingWhiteNoises)
                    PlayWhiteNoise(audioName);
        }
    }


    public void OnSave()
    {
        MonoSingleton<SaveManager>.Instance.gameData.settingData.enableWhiteNoiseEffect = m_bEnable;

        SettingData settings = MonoSingleton<SaveManager>.Instance.gameData.settingData;
        // Copied into a new dictionary so the saved object does not share this manager's table.
        settings.whiteNoiseVolumes = new Dictionary<string, float>(_whiteNoiseVolumes);
        settings.whiteNoiseMasterVolume = _masterVolume;

        // The playing list is rebuilt from AudioManager's current state, and only for names listed
        // in whiteNoiseAudios.
        settings.playingWhiteNoises = new List<string>();
        foreach (AudioClip clip in whiteNoiseAudios)
        {
            if (MonoSingleton<AudioManager>.Instance.IsPlayingWhiteNoise(clip.name))
            {
                settings.playingWhiteNoises.Add(clip.name);
            }
        }

        MonoSingleton<SaveManager>.Instance.SaveData();
    }

    public void ToggleEnable()
    {
        SetEnable(!m_bEnable);
    }

    public void SetEnable(bool enable)
    {
        m_bEnable = enable;

        // 如果不启用白噪音效果，需要将所有正在播放的白噪音音量设置为0
        if (!m_bEnable)
        {
            // Disabling sets every known clip's volumes to 0 while leaving the stored per-clip
            // values untouched, so enabling again restores them.
            foreach (AudioClip audio in whiteNoiseAudios)
            {
                List<AudioSource> audioSources = MonoSingleton<AudioManager>.Instance
                    .GetFadeLoopWhiteNoiseAudioSource(audio.name);
                
                Audio sfxAudio = MonoSingleton<AudioManager>.Instance
                    .GetSFXAudio(audio.name);
                
                if (sfxAudio != null)
                {
                    sfxAudio.volume = 0f;
                }
                
                if (audioSources != null)
                {
                    foreach (AudioSource source in audioSources)
                    {
                        source.volume = 0f;
                    }
                }
            }
        }
        else
        {
            foreach (AudioClip audio in whiteNoiseAudios)
            {
                List<AudioSource> audioSources = MonoSingleton<AudioManager>.Instance
                    .GetFadeLoopWhiteNoiseAudioSource(audio.name);
                
                Audio sfxAudio = MonoSingleton<AudioManager>.Instance
                    .GetSFXAudio(audio.name);
                
                if (sfxAudio != null)
                {
                    // CalculateVolume still returns 0 here if AudioManager is muted.
                    sfxAudio.volume = CalculateVolume(_whiteNoiseVolumes[audio.name]);
                }
                
                if (audioSources != null)
                {
                    foreach (AudioSource source in audioSources)
                    {
                        source.volume = CalculateVolume(_whiteNoiseVolumes[audio.name]);
                    }
                }
            }
        }

        OnSave();
    }

    public bool GetEnable()
    {
        return m_bEnable;
    }

    public void ToggleUI()
    {
        if (whiteNoiseUIController == null)
        {
            return;
        }
        whiteNoiseUIController.gameObject.SetActive(!whiteNoiseUIController.gameObject.activeSelf);
        if (whiteNoiseUIController.gameObject.activeSelf)
        {
            // Init runs only the first time the panel is shown; RefreshUI runs every time it is
            // shown.
            if (!m_bIsInitialized)
            {
                m_bIsInitialized = true;
                whiteNoiseUIController.Init(this);
            }
            whiteNoiseUIController.RefreshUI();
        }
    }
    
    public bool IsPlaying(string audioName)
    {
        return MonoSingleton<AudioManager>.Instance.IsPlayingWhiteNoise(audioName);
    }
    
    public void ToggleWhiteNoise(string audioName, bool isOn)
    {
        if (isOn)
        {
            PlayWhiteNoise(audioName);
        }
        else
        {
            StopWhiteNoise(audioName);
        }

        OnSave();
    }

    public void PlayWhiteNoise(string audioName)
    {
        // Sets the SFX entry's volume before the loop starts. The name must be a known clip,
        // because the volume table indexer throws KeyNotFoundException otherwise.
        MonoSingleton<AudioManager>.Instance.GetSFXAudio(audioName).volume =
            CalculateVolume(_whiteNoiseVolumes[audioName]);

        MonoSingleton<AudioManager>.Instance.StartFadeLoopWhiteNoise(audioName, 8f, true);
    }

    public void StopWhiteNoise(string audioName)
    {
        MonoSingleton<AudioManager>.Instance.StopFadeLoopWhiteNoise(audioName, 0.5f);
    }

    public void SetWhiteNoiseVolume(string audioName, float volume)
    {
        // Input is divided by 10 and clamped: 7 becomes 0.7 and 15 becomes 1. The table stores
        // this value before the master volume is applied.
        float whiteNoiseVolume = Mathf.Clamp01(volume / 10.0f);

        float finalVolume = CalculateVolume(whiteNoiseVolume);

        _whiteNoiseVolumes[audioName] = whiteNoiseVolume;

        List<AudioSource> audioSources = MonoSingleton<AudioManager>.Instance
            .GetFadeLoopWhiteNoiseAudioSource(audioName);

        Audio audio = MonoSingleton<AudioManager>.Instance
            .GetSFXAudio(audioName);
        
        if (audio != null)
        {
            audio.volume = finalVolume;
        }
        if (audioSources != null)
        {
            foreach (AudioSource audioSource in audioSources)
            {
                audioSource.volume = finalVolume;
            }
        }

        OnSave();
    }

    private float CalculateVolume(float whiteNoiseVolume)
    {
        // Mute and disable both override the stored volumes. Otherwise the result is the product,
        // for example 0.7 times a master volume of 0.5 gives 0.35.
        if (MonoSingleton<AudioManager>.Instance.isMute)
        {
            return 0f;
        }

        if (!m_bEnable)
        {
            return 0f;
        }

        return whiteNoiseVolume * _masterVolume;
    }

    public float GetWhiteNoiseVolume(string audioName)
    {
        if (_whiteNoiseVolumes.TryGetValue(audioName, out var volume))
        {
            return volume;
        }

        // Names without a stored volume report 0.5 on the same 0 to 1 scale.
        return 0.5f;
    }

    public void SetMasterVolume(float volume)
    {
        // The master volume is clamped to 0 to 1, reapplied to every known clip at once, and then
        // saved.
        _masterVolume = Mathf.Clamp01(volume);

        foreach (var audio in whiteNoiseAudios)
        {
            float audioVolume = CalculateVolume(_whiteNoiseVolumes[audio.name]);

            List<AudioSource> audioSources = MonoSingleton<AudioManager>.Instance
                .GetFadeLoopWhiteNoiseAudioSource(audio.name);
            
            Audio sfxAudio = MonoSingleton<AudioManager>.Instance
                .GetSFXAudio(audio.name);
            
            if (sfxAudio != null)
            {
                sfxAudio.volume = audioVolume;
            }
            
            if (audioSources != null)
            {
                foreach (AudioSource source in audioSources)
                {
                    source.volume = audioVolume;
                }
            }
        }

        OnSave();
    }

    public float GetMasterVolume()
    {
        return _masterVolume;
    }

    private void ShowTips()
    {
        // Does nothing once the player has chosen never to see this tip again; the checkbox
        // callback stores that choice in the game data.
        if (MonoSingleton<SaveManager>.Instance.gameData.neverShowweatherTip)
            return;
        MonoSingleton<Tips>.Instance.ShowTip(
            MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization(73u),
            MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization((uint)TipUI.Common), 1f,
            delegate (bool isOn) { MonoSingleton<SaveManager>.Instance.gameData.neverShowweatherTip = isOn; });
    }
}
