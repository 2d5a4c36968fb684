/*
 * Plays all game audio from one singleton component: background music on a single AudioSource, and
 * short effects, hold effects, crossfaded loops and white noise on two pools of AudioSources built
 * in Awake. Clips come from the inspector arrays bgmAudios and sfxAudios, and unlocked entries are
 * indexed by name in dictionaries. Every effect and white-noise path looks its clip up in the
 * effect dictionary. Volume and mute write exposed mixer parameters in decibels and copy the
 * values into the save manager's settings data, which OnLoad reads back. Playback that outlives a
 * call is driven by coroutines that poll isPlaying every frame and hand sources back to their pool
 * when done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;

public class AudioManager : MonoSingleton<AudioManager>
{
    /// <summary>
    /// Playlist order for background music. currentBgmIndex, next, previous and random selection
    /// all index into this array, locked entries included, while the name dictionary skips locked
    /// ones.
    /// </summary>
    public Audio[] bgmAudios;
    /// <summary>
    /// Effect and white-noise clips. Only entries whose isLock is false are reachable, through
    /// _sfxAudioDictionary by audioName.
    /// </summary>
    public Audio[] sfxAudios;
    /// <summary>
    /// Index into bgmAudios of the track last requested. PlayBgmArray sets it before the
    /// already-playing check, so it moves even when that call returns early.
    /// </summary>
    [HideInInspector] public int currentBgmIndex = 0;

    /// <summary>
    /// The mixer is driven through the exposed parameters named BGMVolume, SFXVolume and
    /// MasterVolume and through the groups BGM, SFX and, optionally, WhiteNoise.
    /// </summary>
    [Header("音频设置")]
    public AudioMixer mixer;
    /// <summary>
    /// The single music source, created in Awake. Its clip, volume and loop are rewritten on each
    /// track change and by the fades.
    /// </summary>
    private AudioSource _bgmAudioSource;

    // BGM循环模式
    public enum BgmLoopMode
    {
        SingleLoop,    // 单曲循环
        PlaylistLoop   // 列表循环
    }

    /// <summary>
    /// SingleLoop sets the music source to loop, so it never stops by itself. PlaylistLoop leaves
    /// it non-looping and relies on MonitorBgmPlayback to advance when a track ends.
    /// </summary>
    [Header("BGM循环设置")]
    public BgmLoopMode bgmLoopMode;

    /// <summary>
    /// True while a MonitorBgmPlayback coroutine is meant to run. StartBgmMonitoring checks it
    /// before starting one, and clearing it makes a running monitor exit at its next frame.
    /// </summary>
    private bool _isMonitoringBgm = false;

    /// <summary>
    /// Only StopBGM sets this flag; every BGM play call clears it.
    /// </summary>
    private bool _isBgmManuallyStopped = false; // 标记BGM是否被手动停止

    protected override void Awake()
    {
        base.Awake();

        // OnLoad applies saved volumes and mute whenever the save manager raises OnDataLoaded.
        MonoSingleton<SaveManager>.Instance.OnDataLoaded += OnLoad;      // 监听保存数据加载

        // BGM音轨
        _bgmAudioSource = gameObject.AddComponent<AudioSource>();
        // FindMatchingGroups returns an array, and indexing [0] throws IndexOutOfRangeException
        // when the mixer has no matching BGM group. The SFX lookup below has the same requirement,
        // while WhiteNoise is checked first.
        _bgmAudioSource.outputAudioMixerGroup = mixer.FindMatchingGroups("BGM")[0];
        _bgmAudioSource.playOnAwake = false;

        // SFX音轨
        for (int i = 0; i < poolNums; i++)
        {
            // 1. 创建普通音效音频源
            AudioSource sfxAudioSource = gameObject.AddComponent<AudioSource>();
            // Each pass adds one effect source and one white-noise source, so both pools start
            // with poolNums entries each. The sources stay disabled until taken from a pool.
            _availableSFXAudioSources.Enqueue(sfxAudioSource);
            sfxAudioSource.outputAudioMixerGroup = mixer.FindMatchingGroups("SFX")[0];
            sfxAudioSource.playOnAwake = false;
            sfxAudioSource.enabled = false;

            // 2. 创建白噪音音频源
            AudioSource whiteNoiseAudioSource = gameObject.AddComponent<AudioSource>();
            _availableWhiteNoiseAudioSources.Enqueue(whiteNoiseAudioSource);
            // A missing WhiteNoise group is tolerated: the source then has no mixer group and is
            // not routed through the mixer.
            var groups = mixer.FindMatchingGroups("WhiteNoise");
            if (groups.Length > 0)
            {
                whiteNoiseAudioSource.outputAudioMixerGroup = groups[0];
            }
            whiteNoiseAudioSource.playOnAwake = false;
            whiteNoiseAudioSource.enabled = false;
        }

        // 缓存所有BGM和SFX到字典
        foreach (var bgm in bgmAudios)
        {
            // Dictionary.Add throws ArgumentException when two unlocked entries share an
            // audioName, so names must be unique among unlocked entries. Locked entries are left
            // out entirely.
            if (!bgm.isLock) _bgmAudioDictionary.Add(bgm.audioName, bgm);
        }

        foreach (var sfx in sfxAudios)
        {
            // Same rule for effects. Any later indexer lookup of a locked or missing effect name
            // throws KeyNotFoundException.
            if (!sfx.isLock) _sfxAudioDictionary.Add(sfx.audioName, sfx);
        }

        // Starts a random track with a 2-second crossfade as soon as the manager wakes. Nothing is
        // playing yet, so CrossFadeBGM skips the fade-out half and fades the track in over 1
        // second.
        PlayRandomBGM();
    }

    /// <summary>
    /// Applies stored settings. The saved volumes are already the mixer decibel values written by
    /// SetBGMVolume and SetSFXVolume, so they go to the mixer unchanged.
    /// </summary>
    void OnLoad(GameData data)
    {
        mixer.SetFloat("BGMVolume", data.settingData.bgmVolume);
        mixer.SetFloat("SFXVolume", data.settingData.sfxVolume);
        // Mute also writes isMute back into the save data and raises OnMute, so listeners update
        // after a load.
        Mute(data.settingData.isMute);
    }

    #region 音量管理

    /// <summary>
    /// Raised by every Mute call with the new state, even when the state did not change.
    /// </summary>
    public System.Action<bool> OnMute;
    public bool isMute = false;   // 是否静音
    /// <summary>
    /// Sets the master mixer level to 0 dB for sound or to -80 dB, which is effectively silent, and
    /// returns the resulting state.
    /// </summary>
    public bool Mute(bool mute)
    {
        if (!mute)
        {
            mixer.SetFloat("MasterVolume", 0);
            isMute = false;
        }
        else
        {
            mixer.SetFloat("MasterVolume", -80);
            isMute = true;
        }

        // Only updates the in-memory save data; nothing in this method writes it out.
        MonoSingleton<SaveManager>.Instance.gameData.settingData.isMute = isMute;

        OnMute?.Invoke(isMute);

        return isMute;
    }

    /// <summary>
    /// Maps a slider value to mixer decibels with two linear pieces: values above 1 use
    /// volume/10*36-30, and values up to 1 use volume/2*50-80. For example, 10 gives 6 dB, 5 gives
    /// -12 dB, 1 gives -55 dB and 0 gives -80 dB. The result is applied and stored in the save
    /// data, so OnLoad can reapply it as is.
    /// </summary>
    public void SetBGMVolume(float volume)
    {
        // Plays the AudioSetting effect as feedback, so sfxAudios needs an unlocked entry of that
        // name or this call throws KeyNotFoundException. The feedback is skipped when the effect
        // pool is empty.
        MonoSingleton<AudioManager>.Instance.PlaySFX("AudioSetting");

        float logarithmicValue = 0;

        if (volume > 1)
        {
            logarithmicValue = volume / 10 * 36 - 30;
        }
        else
        {
            logarithmicValue = volume / 2 * 50 - 80;
        }

        mixer.SetFloat("BGMVolume", logarithmicValue);

        MonoSingleton<SaveManager>.Instance.gameData.settingData.bgmVolume = logarithmicValue;
    }

    /// <summary>
    /// Same two-piece mapping as SetBGMVolume, written to the SFXVolume parameter; for example, 2.5
    /// gives 2.5/10*36-30 = -21 dB.
    /// </summary>
    public void SetSFXVolume(float volume)
    {
        MonoSingleton<AudioManager>.Instance.PlaySFX("AudioSetting");

        float logarithmicValue = 0;

        if (volume > 1)
        {
            logarithmicValue = volume / 10 * 36 - 30;
        }
        else
        {
            logarithmicValue = volume / 2 * 50 - 80;
        }

        mixer.SetFloat("SFXVolume", logarithmicValue);

        MonoSingleton<SaveManager>.Instance.gameData.settingData.sfxVolume = logarithmicValue;
    }

    #endregion

    #region 背景音乐(BGM)播放设置
    private Dictionary<string, Audio> _bgmAudioDictionary = new Dictionary<string, Audio>();

    // 通过索引播放BGM
    public void PlayBgmArray(int index, bool restart = false, float fadeTime = 0f)
    {
        // index is not range-checked, so values outside bgmAudios throw IndexOutOfRangeException.
        // The next, previous and random callers in this class wrap it into range first.
        Audio bgm = bgmAudios[index];

        currentBgmIndex = index;
        // Any play request clears the manual stop, so the playlist monitor can run again.
        _isBgmManuallyStopped = false; // 重置为非手动停止状态

        // 如果已经播放就直接返回
        if (_bgmAudioSource.clip == bgm.clip && !restart)
        {
            // With restart false, a request for the clip already on the source only logs and
            // returns, leaving playback, volume and loop untouched. With restart true the clip is
            // replayed from the start.
            Debug.LogWarning($"{bgm.audioName} 正在播放");
            return;
        }

        // 支持淡入淡出切换
        if (fadeTime > 0f)
        {
            // The crossfade runs as a coroutine, so the new clip reaches the source only after the
            // fade-out half finishes. Code that runs right after this call still sees the old
            // clip.
            StartCoroutine(CrossFadeBGM(bgm.clip, bgm.volume, fadeTime));
        }
        else
        {
            _bgmAudioSource.clip = bgm.clip;
            _bgmAudioSource.volume = bgm.volume;
            // Loop follows the current mode: SingleLoop repeats the track, while PlaylistLoop lets
            // it end so the monitor can advance.
            _bgmAudioSource.loop = bgmLoopMode == BgmLoopMode.SingleLoop;
            _bgmAudioSource.Play();
        }

        // Starts the end-of-track monitor in PlaylistLoop mode if none is running. In SingleLoop
        // mode it does nothing.
        StartBgmMonitoring();
    }


    // 字典方法
    public void PlayBgmDic(string audioName, bool restart, float fadeTime = 0f)
    {
        // Looks the track up by name, so unknown or locked names throw KeyNotFoundException.
        // Array.IndexOf recovers the index, so next and previous continue from this track's place
        // in bgmAudios.
        Audio bgm = _bgmAudioDictionary[audioName];

        currentBgmIndex = System.Array.IndexOf(bgmAudios, bgm);
        _isBgmManuallyStopped = false; // 重置为非手动停止状态

        // 如果已经播放就直接返回
        if (_bgmAudioSource.clip == _bgmAudioDictionary[audioName].clip && !restart)
        {
            Debug.LogWarning($"{audioName} 正在播放");
            return;
        }

        if (fadeTime > 0f)
        {
            // Same crossfade path as PlayBgmArray, reading clip and volume from the dictionary
            // entry.
            StartCoroutine(CrossFadeBGM(_bgmAudioDictionary[audioName].clip, _bgmAudioDictionary[audioName].volume, fadeTime));
        }
        else
        {
            _bgmAudioSource.clip = _bgmAudioDictionary[audioName].clip;
            _bgmAudioSource.volume = _bgmAudioDictionary[audioName].volume;
            _bgmAudioSource.loop = bgmLoopMode == BgmLoopMode.SingleLoop;
            _bgmAudioSource.Play();
        }

        StartBgmMonitoring();
    }

    // 简化的渐变协程
    private IEnumerator CrossFadeBGM(AudioClip newClip, float targetVolume, float fadeTime)
    {
        // 第一步：淡出当前BGM
        if (_bgmAudioSource.isPlaying)
        {
            // Fades the current track to 0 over half of fadeTime, and FadeBGMVolume stops the
            // source when it reaches 0. When nothing is playing this half is skipped and only the
            // fade-in runs. For fadeTime 2 that is 1 second out, then 1 second in.
            yield return StartCoroutine(FadeBGMVolume(0f, fadeTime / 2));
        }

        // 第二步：切换音轨并淡入
        _bgmAudioSource.clip = newClip;
        // Loop is read from the mode at switch time, so a mode change during the fade-out applies
        // to the new track.
        _bgmAudioSource.loop = bgmLoopMode == BgmLoopMode.SingleLoop;
        // The new track starts silent, and the fade-in then lerps from 0 up to the target.
        _bgmAudioSource.volume = 0f;
        _bgmAudioSource.Play();
        
        // Called after Play, so a new monitor first sees the new clip playing.
        StartBgmMonitoring();
        
        // The second half ramps from 0 up to the track's own volume over fadeTime/2.
        yield return StartCoroutine(FadeBGMVolume(targetVolume, fadeTime / 2));
    }

    /// <summary>
    /// Linearly ramps the music volume from its value at start to targetVolume over fadeTime
    /// seconds of scaled frame time, then sets the exact target. With a start of 0.8, a target of
    /// 0, fadeTime 1 and frames of 0.25 s, the volume steps 0.6, 0.4, 0.2, 0. A fadeTime of 0 or
    /// less skips the loop and jumps straight to the target. With Time.timeScale at 0 the ramp does
    /// not advance.
    /// </summary>
    private IEnumerator FadeBGMVolume(float targetVolume, float fadeTime)
    {
        var startVolume = _bgmAudioSource.volume;
        var elapsed = 0f;

        while (elapsed < fadeTime)
        {
            elapsed += Time.deltaTime;
            var t = Mathf.Clamp01(elapsed / fadeTime);
            _bgmAudioSource.volume = Mathf.Lerp(startVolume, targetVolume, t);
            yield return null;
        }

        _bgmAudioSource.volume = targetVolume;

        // Reaching 0 also stops playback rather than leaving a silent track running.
        if (targetVolume <= 0f && _bgmAudioSource.isPlaying)
        {
            _bgmAudioSource.Stop();
        }
    }

    // 开始监测BGM播放状态
    private void StartBgmMonitoring()
    {
        // Only PlaylistLoop needs a monitor, because in SingleLoop the source loops and never
        // stops on its own.
        if (!_isMonitoringBgm && bgmLoopMode == BgmLoopMode.PlaylistLoop)
        {
            _isMonitoringBgm = true;
            StartCoroutine(MonitorBgmPlayback());
        }
    }

    // 监测BGM播放状态的协程
    private IEnumerator MonitorBgmPlayback()
    {
        // Polls once per frame. The loop ends when StopBGM or SetBgmLoopMode clears
        // _isMonitoringBgm, or when StopBGM marks a manual stop. A stopped source that still has a
        // clip assigned, with no manual stop, counts as a finished track.
        while (_isMonitoringBgm && !_isBgmManuallyStopped)
        {
            // 如果BGM播放完成且不是手动停止状态
            if (!_bgmAudioSource.isPlaying && _bgmAudioSource.clip != null)
            {
                // 播放下一首歌
                PlayNextBGMImmediately();
            }

            yield return null;
        }

        // Clears the flag on exit, so a later StartBgmMonitoring can start a fresh monitor.
        _isMonitoringBgm = false;
    }

    // 停止BGM播放
    public void StopBGM()
    {
        // The manual-stop flag makes the monitor exit instead of treating this stop as the end of
        // a track and playing the next one.
        _isBgmManuallyStopped = true; // 设置为手动停止状态
        _bgmAudioSource.Stop();
        _isMonitoringBgm = false;
    }

    // 设置BGM循环模式
    public void SetBgmLoopMode(BgmLoopMode mode)
    {
        bgmLoopMode = mode;
        // Applies to the track already playing: switching to SingleLoop makes it repeat, and
        // switching to PlaylistLoop lets it end.
        _bgmAudioSource.loop = (mode == BgmLoopMode.SingleLoop);

        // 如果切换到列表循环模式且当前有BGM在播放，开始监测
        if (mode == BgmLoopMode.PlaylistLoop && _bgmAudioSource.isPlaying)
        {
            StartBgmMonitoring();
        }
        else
        {
            // In SingleLoop, or in PlaylistLoop with nothing playing, a running monitor exits at
            // its next frame. The next play call starts a new one when the mode needs it.
            _isMonitoringBgm = false;
        }
    }

    /// <summary>
    /// Advances one place in bgmAudios with wrap-around and always restarts, even when the next
    /// entry holds the same clip. With three tracks and currentBgmIndex 2, the next index is 0.
    /// </summary>
    public void PlayNextBGM(float fadeTime = 0f)
    {
        int nextIndex = currentBgmIndex + 1;
        if (nextIndex >= bgmAudios.Length)
        {
            nextIndex = 0;
        }

        // A fadeTime of 0 or less becomes 0, which gives a hard switch; otherwise both branches
        // make the same call.
        if (fadeTime > 0f)
        {
            PlayBgmArray(nextIndex, true, fadeTime);
        }
        else
        {
            PlayBgmArray(nextIndex, true, 0f);
        }
    }

    /// <summary>
    /// Steps back with wrap-around: with three tracks and currentBgmIndex 0, the previous index is
    /// 2.
    /// </summary>
    public void PlayPrevBGM(float fadeTime = 0f)
    {
        int prevIndex = currentBgmIndex - 1;
        if (prevIndex < 0)
        {
            prevIndex = bgmAudios.Length - 1;
        }
        if (fadeTime > 0f)
        {
            PlayBgmArray(prevIndex, true, fadeTime);
        }
        else
        {
            PlayBgmArray(prevIndex, true, 0f);
        }
    }

    // 随机播放BGM（支持淡入淡出效果）
    public void PlayRandomBGM()
    {
        // Random.Range with int bounds excludes the upper bound, so the index covers 0 to
        // Length-1, and the array needs at least one entry. The pick can be the track already
        // playing, which restart=true replays.
        int randomIndex = Random.Range(0, bgmAudios.Length);
        PlayBgmArray(randomIndex, true, 2f);
    }

    /// <summary>
    /// Called by the playlist monitor when a track ends. The hard switch starts the next track in
    /// the same frame that the end is seen.
    /// </summary>
    public void PlayNextBGMImmediately()
    {
        // Same wrap-around as PlayNextBGM, with restart=true and no fade.
        int nextIndex = currentBgmIndex + 1;
        if (nextIndex >= bgmAudios.Length)
        {
            nextIndex = 0;
        }

        PlayBgmArray(nextIndex, true, 0f);
    }

    /// <summary>
    /// Unlike PlayPrevBGM, this passes restart=false. If the previous entry holds the clip already
    /// on the source, the call only moves currentBgmIndex and logs a warning.
    /// </summary>
    public void PlayPrevBGMImmediately()
    {
        int prevIndex = currentBgmIndex - 1;
        if (prevIndex < 0)
        {
            prevIndex = bgmAudios.Length - 1;
        }
        PlayBgmArray(prevIndex, false, 0f);
    }
    #endregion

    #region 音效(SFX)播放设置
    private Dictionary<string, Audio> _sfxAudioDictionary = new Dictionary<string, Audio>();

    /// <summary>
    /// Read once in Awake to size both pools; changing it later does not resize them.
    /// </summary>
    public int poolNums = 10;
    /// <summary>
    /// Holds the last Time.time at which each Audio passed the cooldown check in
    /// PlaySFXWithColdDown. Entries are never removed.
    /// </summary>
    private Dictionary<Audio, float> _audioColdDictionary = new Dictionary<Audio, float>();
    /// <summary>
    /// Free effect sources. A source leaves this queue when a play call takes it and returns
    /// through CheckFinishOfSFX, StopHoldSFX, a fade-loop restart or a fade-loop stop.
    /// </summary>
    private Queue<AudioSource> _availableSFXAudioSources = new Queue<AudioSource>();

    #region 音效池管理
    /// <summary>
    /// 从音效池获取一个可用的AudioSource
    /// </summary>
    /// <returns>返回一个可用的AudioSource，如果没有可用的则返回null</returns>
    public AudioSource GetSFXAudioSource()
    {
        if (_availableSFXAudioSources.Count > 0)
        {
            return _availableSFXAudioSources.Dequeue();
        }

        // Callers in this class check Count before calling, so they never get null here; outside
        // callers must handle it.
        return null;
    }

    /// <summary>
    /// 将AudioSource返回到音效池
    /// </summary>
    /// <param name="audioSource">要返回的AudioSource</param>
    public void ReturnSFXAudioSource(AudioSource audioSource)
    {
        // Stopping and disabling before enqueueing keeps every source returned this way idle. A
        // null argument is ignored.
        if (audioSource != null)
        {
            audioSource.Stop();
            audioSource.enabled = false;
            _availableSFXAudioSources.Enqueue(audioSource);
        }
    }
    #endregion

    #region 获取音效
    /// <summary>
    /// 根据音效名称获取Audio
    /// </summary>
    /// <param name="audioName">音效名称</param>
    /// <returns>返回对应的Audio，如果未找到则返回null</returns>
    public Audio GetSFXAudio(string audioName)
    {
        // Unlike the play methods, which use the indexer and throw on unknown names, this lookup
        // logs a warning and returns null.
        if (_sfxAudioDictionary.TryGetValue(audioName, out Audio audio))
        {
            return audio;
        }

        Debug.LogWarning($"未找到音效: {audioName}");
        return null;
    }
    #endregion

    #region 基础播放方法
    /// <summary>
    /// 播放带冷却时间的音效
    /// </summary>
    /// <param name="audioName">音效名称</param>
    /// <param name="coldDownTime">冷却时间</param>
    /// <param name="minPitch">最小音调</param>
    /// <param name="maxPitch">最大音调</param>
    public void PlaySFXWithColdDown(
        string audioName,
        float coldDownTime = 0,
        float minPitch = 1,
        float maxPitch = 1,
        UnityAction finishCallBack = null)
    {
        // An empty pool drops the request silently, before the cooldown is checked or recorded.
        if (_availableSFXAudioSources.Count <= 0)
        {
            return;
        }

        Audio sfx = _sfxAudioDictionary[audioName];

        // 检查冷却时间
        float time = Time.time;
        // With coldDownTime 0.5, a last play at 10.0 and Time.time at 10.3, 0.3 < 0.5, so nothing
        // plays. At 10.6 it plays and 10.6 is stored. A cooldown of 0 never blocks. The time is
        // kept per Audio, so all callers of the same name share it.
        if (_audioColdDictionary.TryGetValue(sfx, out float lastPlayTime))
        {
            if (time - lastPlayTime < coldDownTime)
            {
                return; // 仍在冷却中
            }
        }

        // Recorded before playing, so the cooldown starts at this call.
        _audioColdDictionary[sfx] = time;

        // 获取并播放音效
        AudioSource sfxAudioSource = GetSFXAudioSource();
        // Random.Range with float bounds includes both ends, and the defaults of 1 and 1 give
        // normal pitch.
        sfxAudioSource.pitch = Random.Range(minPitch, maxPitch);
        sfxAudioSource.enabled = true;
        sfxAudioSource.clip = sfx.clip;
        sfxAudioSource.volume = sfx.volume;
        // Play starts from the beginning. CheckFinishOfSFX then waits for the end, returns the
        // source and invokes finishCallBack.
        sfxAudioSource.Play();

        // 等待播放完成后返回到池中
        StartCoroutine(CheckFinishOfSFX(sfxAudioSource, finishCallBack));
    }

    /// <summary>
    /// 播放音效(固定音调)
    /// </summary>
    /// <param name="audioName">音效名称</param>
    /// <param name="isLoop">是否循环播放</param>
    public void PlaySFX(string audioName, bool isLoop = false, UnityAction finishCallBack = null)
    {
        if (_availableSFXAudioSources.Count <= 0)
        {
            return;
        }

        // Throws KeyNotFoundException for unknown or locked names. The pool was already checked,
        // so a source is available.
        Audio sfx = _sfxAudioDictionary[audioName];

        // 获取并播放音效
        AudioSource sfxAudioSource = GetSFXAudioSource();
        sfxAudioSource.pitch = 1f; // 固定音调
        sfxAudioSource.enabled = true;
        sfxAudioSource.clip = sfx.clip;
        sfxAudioSource.volume = sfx.volume;
        // With isLoop true the source does not stop on its own. It stays out of the pool, and
        // finishCallBack does not run until the source is stopped.
        sfxAudioSource.loop = isLoop;
        sfxAudioSource.Play();

        // 非循环音效播放完成后返回到池中
        StartCoroutine(CheckFinishOfSFX(sfxAudioSource, finishCallBack));
    }

    /// <summary>
    /// 播放音效(指定音调范围)
    /// </summary>
    /// <param name="audioName">音效名称</param>
    /// <param name="minPitch">最小音调</param>
    /// <param name="maxPitch">最大音调</param>
    /// <param name="isLoop">是否循环播放</param>
    public void PlaySFX(string audioName,
                        float minPitch,
                        float maxPitch,
                        bool isLoop = false,
                        UnityAction finishCallBack = null)
    {
        if (_availableSFXAudioSources.Count <= 0)
        {
            return;
        }

        Audio sfx = _sfxAudioDictionary[audioName];

        // 获取并播放音效
        AudioSource sfxAudioSource = GetSFXAudioSource();
        // Pitch is drawn once per call from [minPitch, maxPitch]; for example, 0.9 and 1.1 shift
        // each play by up to 10 percent either way.
        sfxAudioSource.pitch = Random.Range(minPitch, maxPitch); // 指定音调范围
        sfxAudioSource.enabled = true;
        sfxAudioSource.clip = sfx.clip;
        sfxAudioSource.volume = sfx.volume;
        sfxAudioSource.loop = isLoop;
        sfxAudioSource.Play();

        // 非循环音效播放完成后返回到池中
        StartCoroutine(CheckFinishOfSFX(sfxAudioSource, finishCallBack));
    }
    #endregion

    #region 延迟播放
    /// <summary>
    /// 延迟播放音效
    /// </summary>
    /// <param name="audioName">音效名称</param>
    /// <param name="delayTime">延迟时间</param>
    /// <param name="isLoop">是否循环播放</param>
    public void PlaySFXDelayed(string audioName,
                               float delayTime,
                               bool isLoop = false,
                               UnityAction finishCallBack = null)
    {
        // This overload delays with AudioSource.PlayDelayed. The source is taken from the pool
        // now, so the pool check and name lookup happen at call time.
        PlaySFXDelayedCoroutine(audioName, delayTime, isLoop, finishCallBack);
    }

    /// <summary>
    /// 延迟播放音效(指定音调范围)
    /// </summary>
    /// <param name="audioName">音效名称</param>
    /// <param name="delayTime">延迟时间</param>
    /// <param name="minPitch">最小音调</param>
    /// <param name="maxPitch">最大音调</param>
    /// <param name="isLoop">是否循环播放</param>
    public void PlaySFXDelayed(string audioName,
                               float delayTime,
                               float minPitch,
                               float maxPitch,
                               bool isLoop = false,
                               UnityAction finishCallBack = null)
    {
        // This overload waits in a coroutine first, so the pool check, lookup and source take all
        // happen after the delay.
        StartCoroutine(PlaySFXDelayedCoroutine(audioName, delayTime, minPitch, maxPitch, isLoop, finishCallBack));
    }

    // 延迟播放音效(固定音调)
    private void PlaySFXDelayedCoroutine(string audioName,
                                         float delayTime,
                                         bool isLoop = false,
                                         UnityAction finishCallBack = null)
    {
        // Shares its name with the coroutine below but returns void and runs at once; the two
        // differ only in their parameter lists.
        if (_availableSFXAudioSources.Count <= 0)
        {
            return;
        }

        Audio sfx = _sfxAudioDictionary[audioName];

        // 获取并播放音效
        AudioSource sfxAudioSource = GetSFXAudioSource();
        sfxAudioSource.pitch = 1f; // 固定音调
        sfxAudioSource.enabled = true;
        sfxAudioSource.clip = sfx.clip;
        sfxAudioSource.volume = sfx.volume;
        sfxAudioSource.loop = isLoop;
        // PlayDelayed takes the delay in seconds and starts the clip once it has elapsed.
        sfxAudioSource.PlayDelayed(delayTime);

        // 非循环音效播放完成后返回到池中
        StartCoroutine(CheckFinishOfSFX(sfxAudioSource, finishCallBack));
    }

    // 延迟播放音效的协程(指定音调范围)
    private IEnumerator PlaySFXDelayedCoroutine(string audioName,
                                                float delayTime,
                                                float minPitch,
                                                float maxPitch,
                                                bool isLoop = false,
                                                UnityAction finishCallBack = null)
    {
        // 等待指定的延迟时间
        yield return new WaitForSeconds(delayTime);

        // Checked after the wait, so a pool that empties during the delay drops the sound.
        if (_availableSFXAudioSources.Count <= 0)
        {
            yield break;
        }

        Audio sfx = _sfxAudioDictionary[audioName];

        // 获取并播放音效
        AudioSource sfxAudioSource = GetSFXAudioSource();
        sfxAudioSource.pitch = Random.Range(minPitch, maxPitch); // 指定音调范围
        sfxAudioSource.enabled = true;
        sfxAudioSource.clip = sfx.clip;
        sfxAudioSource.volume = sfx.volume;
        sfxAudioSource.loop = isLoop;
        sfxAudioSource.Play();

        // 非循环音效播放完成后返回到池中
        StartCoroutine(CheckFinishOfSFX(sfxAudioSource, finishCallBack));
    }
    #endregion

    #region 音效完成检查
    /// <summary>
    /// 检查音效是否播放完成，完成后返回到音效池
    /// </summary>
    /// <param name="audioSource">正在播放音效的AudioSource</param>
    private IEnumerator CheckFinishOfSFX(AudioSource audioSource, UnityAction finishCallBack = null)
    {
        // Polls once per frame until the source is no longer playing. The source is then enqueued
        // and disabled, and the callback is invoked.
        while (audioSource.isPlaying)
        {
            yield return null;
        }

        _availableSFXAudioSources.Enqueue(audioSource);
        audioSource.enabled = false;

        finishCallBack?.Invoke();
    }
    #endregion
    #endregion

    #region 长按音效(HoldSFX)处理
    [Header("长按音效设置")]
    private Dictionary<string, AudioSource> _holdSFXAudioSources = new Dictionary<string, AudioSource>();
    /// <summary>
    /// _holdSFXAudioSources maps a name to its playing source, and this map holds the play-time
    /// limit. Entries in both are added and removed together.
    /// </summary>
    private Dictionary<string, float> _holdSFXEndTimes = new Dictionary<string, float>();

    /// <summary>
    /// 开始长按音效
    /// </summary>
    /// <param name="audioName">音效名称</param>
    public void StartHoldSFX(string audioName)
    {
        // Needs one free source. At most one hold sound per name plays at a time, because a name
        // already in _holdSFXAudioSources returns early.
        if (_availableSFXAudioSources.Count <= 0)
        {
            return;
        }

        // 如果已经有相同的音效在播放，直接返回
        if (_holdSFXAudioSources.ContainsKey(audioName))
        {
            return;
        }

        Audio sfx = _sfxAudioDictionary[audioName];

        // 获取并播放音效
        AudioSource sfxAudioSource = GetSFXAudioSource();
        sfxAudioSource.pitch = 1f; // 固定音调
        sfxAudioSource.enabled = true;
        sfxAudioSource.clip = sfx.clip;
        sfxAudioSource.volume = sfx.volume;
        sfxAudioSource.loop = false; // 长按音效不循环
        sfxAudioSource.Play();

        // 计算长按结束时间
        float endTime = sfx.clip.length;

        // 存储正在播放的长按音效
        _holdSFXAudioSources[audioName] = sfxAudioSource;
        // The limit is the clip length in seconds, which HoldSFXCoroutine compares against the
        // source's playback position.
        _holdSFXEndTimes[audioName] = endTime;

        // 启动监测协程
        StartCoroutine(HoldSFXCoroutine(sfxAudioSource, audioName, endTime));
    }

    /// <summary>
    /// 停止长按音效
    /// </summary>
    /// <param name="audioName">音效名称</param>
    public void StopHoldSFX(string audioName)
    {
        // Unknown names are ignored. The source goes straight back to the pool here, not through
        // CheckFinishOfSFX.
        if (_holdSFXAudioSources.TryGetValue(audioName, out AudioSource audioSource))
        {
            audioSource.Stop();
            _availableSFXAudioSources.Enqueue(audioSource);
            audioSource.enabled = false;
            _holdSFXAudioSources.Remove(audioName);
            _holdSFXEndTimes.Remove(audioName);
        }
    }

    // 长按音效监测协程
    private IEnumerator HoldSFXCoroutine(AudioSource audioSource, string audioName, float endTime)
    {
        // Each frame while the source plays, reaching endTime hands the source back through
        // StopHoldSFX. The loop then ends at the next check because the source was stopped.
        while (audioSource.isPlaying)
        {
            // 如果播放时间超过了指定的结束时间，则停止长按音效
            if (audioSource.time >= endTime)
            {
                StopHoldSFX(audioName);
            }
            yield return null;
        }
    }
    #endregion

    #region 渐变循环音效(FadeLoopSFX)处理
    [Header("渐变循环音效设置")]
    private Dictionary<string, List<AudioSource>> _fadeLoopSFXAudioSources = new Dictionary<string, List<AudioSource>>();
    private Dictionary<string, float> _fadeLoopSFXTransitionTimes = new Dictionary<string, float>();
    private Dictionary<string, bool> _fadeLoopSFXIsRunning = new Dictionary<string, bool>();
    private Dictionary<string, Coroutine> _fadeLoopSFXCoroutines = new Dictionary<string, Coroutine>();

    /// <summary>
    /// 检查是否正在播放指定的渐变循环音效
    /// </summary>
    /// <param name="audioName">音效名称</param>
    /// <returns>是否正在播放</returns>
    public bool IsPlayingFadeSFX(string audioName)
    {
        // Tests key presence, not the flag. It stays true while the fade-out started by
        // StopFadeLoopSFX runs and turns false only once FadeOutLoopSFXCoroutine removes the
        // entry. IsPlayingWhiteNoise reads the flag instead.
        return _fadeLoopSFXIsRunning.ContainsKey(audioName);
    }

    /// <summary>
    /// Returns the live pair used by the loop, or null when the name has no entry. Changes a caller
    /// makes to these sources affect the running crossfade.
    /// </summary>
    public List<AudioSource> GetFadeLoopSFXAudioSource(string audioName)
    {
        if (_fadeLoopSFXAudioSources.TryGetValue(audioName, out List<AudioSource> audioSources))
        {
            if (audioSources.Count > 0)
            {
                return audioSources;
            }
        }

        return null;
    }

    /// <summary>
    /// 开始渐变循环音效
    /// </summary>
    /// <param name="audioName">音效名称</param>
    /// <param name="transitionTime">渐变过渡时间(秒)</param>
    public void StartFadeLoopSFX(string audioName, float transitionTime = 0.7f, bool isFadeVolume = true)
    {
        // A crossfaded loop takes two sources, so one or zero free sources drop the request.
        if (_availableSFXAudioSources.Count <= 1)
        {
            return;
        }
        // If the name is still registered, for example during a fade-out, setting the flag true
        // makes a pending FadeOutLoopSFXCoroutine for this name abort at its next check. It then
        // does not stop the sources or remove the entries.
        if (_fadeLoopSFXIsRunning.ContainsKey(audioName))
        {
            _fadeLoopSFXIsRunning[audioName] = true;
        }

        Audio sfx = _sfxAudioDictionary[audioName];

        // 如果已经有相同的渐变循环音效在播放，先停止它
        if (_fadeLoopSFXAudioSources.ContainsKey(audioName))
        {
            // The old loop ends here, so it does not play on the sources given back below.
            StopCoroutine(_fadeLoopSFXCoroutines[audioName]);
            // The old pair is stopped and returned before the new pair is taken, so a restart
            // reuses freed sources instead of holding four.
            foreach (var source in _fadeLoopSFXAudioSources[audioName])
            {
                if (source != null)
                {
                    source.Stop();
                    _availableSFXAudioSources.Enqueue(source);
                    source.enabled = false;
                }
            }
        }

        // 创建两个AudioSource用于渐变循环
        List<AudioSource> fadeLoopAudioSources = new List<AudioSource>();
        // The two sources alternate. The first starts at the audio's volume, and the second waits,
        // silent and idle, until the first reaches the crossfade point.
        for (int i = 0; i < 2; i++)
        {
            if (_availableSFXAudioSources.Count > 0)
            {
                AudioSource audioSource = GetSFXAudioSource();
                audioSource.pitch = 1f; // 固定音调
                audioSource.enabled = true;
                audioSource.clip = sfx.clip;
                audioSource.volume = (i == 0) ? sfx.volume : 0f; // 第一个源正常音量，第二个源静音
                audioSource.loop = false; // 不使用Unity的循环功能，手动控制渐变循环
                if (i == 0)
                {
                    audioSource.Play(); // 只播放第一个源作为起始
                }
                fadeLoopAudioSources.Add(audioSource);
            }
        }

        // Registration happens only when both sources were obtained. The handle stored in
        // _fadeLoopSFXCoroutines lets a later restart stop this loop.
        if (fadeLoopAudioSources.Count >= 2)
        {
            _fadeLoopSFXAudioSources[audioName] = fadeLoopAudioSources;
            _fadeLoopSFXTransitionTimes[audioName] = transitionTime;
            _fadeLoopSFXIsRunning[audioName] = true;

            LogManager.Log($"添加渐变循环音效: {audioName}");

            // 启动渐变循环协程
            if(isFadeVolume)
            {
                // isFadeVolume true gives a volume crossfade; false gives a plain overlap at full
                // volume.
                _fadeLoopSFXCoroutines[audioName] = StartCoroutine(FadeLoopSFXCoroutine(audioName, sfx));
            }
            else
            {
                _fadeLoopSFXCoroutines[audioName] = StartCoroutine(FadeLoopSFXNonVolumFadeCoroutine(audioName, sfx));
            }
        }
    }

    /// <summary>
    /// 停止渐变循环音效
    /// </summary>
    /// <param name="audioName">音效名称</param>
    /// <param name="fadeOutTime">淡出时间(秒)</param>
    public void StopFadeLoopSFX(string audioName, float fadeOutTime = 0.5f)
    {
        // Acts only on a running loop, so a second call during the fade-out finds the flag false
        // and does nothing. Clearing the flag ends the loop coroutine at its next check without
        // swapping sources. FadeOutLoopSFXCoroutine then ramps down and releases them.
        if (_fadeLoopSFXIsRunning.TryGetValue(audioName, out bool isRunning) && isRunning)
        {
            // 先停止循环
            _fadeLoopSFXIsRunning[audioName] = false;

            // 如果有音效在播放，则进行淡出处理
            StartCoroutine(FadeOutLoopSFXCoroutine(audioName, fadeOutTime));
        }
    }
    // 渐变循环音效协程
    private IEnumerator FadeLoopSFXCoroutine(string audioName, Audio audioSFX)
    {
        // Reads the registered pair and transition time once at start, so later changes to those
        // dictionaries do not reach this run.
        List<AudioSource> audioSources = _fadeLoopSFXAudioSources[audioName];
        float transitionTime = _fadeLoopSFXTransitionTimes[audioName];
        // With a 5-second clip and transitionTime 0.7, the crossfade starts when the active source
        // reaches 4.3 s, so the 0.7 s ramp ends as that copy runs out. A transitionTime at or
        // above the clip length makes the threshold 0 or less, so each crossfade begins as soon as
        // the active copy plays.
        float clipLength = audioSFX.clip.length;

        // 计算渐变开始的时间点：clip长度 - 过渡时间
        float fadeStartThreshold = clipLength - transitionTime;

        int activeIndex = 0; // 当前活跃的AudioSource索引

        while (_fadeLoopSFXIsRunning.TryGetValue(audioName, out bool running) && running)
        {
            AudioSource currentSource = audioSources[activeIndex];
            // (activeIndex + 1) % 2 picks the other source of the pair: 0 gives 1, and 1 gives 0.
            AudioSource nextSource = audioSources[(activeIndex + 1) % 2];

            // 检查当前音效是否播放到预定的渐变点
            if (currentSource.isPlaying)
            {
                // 当前音效播放到指定时间，开始渐变
                if (currentSource.time >= fadeStartThreshold && !nextSource.isPlaying)
                {
                    // 开始播放下一个音效并渐变
                    nextSource.volume = 0f;
                    // The next copy starts from the beginning at 0 volume.
                    nextSource.Play();

                    // 淡出当前音效，淡入下一个音效
                    float elapsed = 0f;
                    float currentVolume = currentSource.volume;

                    // Each frame of the ramp moves the current copy from its volume at the
                    // crossfade point down to 0, and the next copy from 0 up to the audio's
                    // volume. At t=0.5 with an audio volume of 0.8, both sit at 0.4. A stop
                    // request ends the ramp early with both copies still playing.
                    while (elapsed < transitionTime && _fadeLoopSFXIsRunning.TryGetValue(audioName, out running) && running)
                    {
                        elapsed += Time.deltaTime;
                        float t = Mathf.Clamp01(elapsed / transitionTime);

                        // 当前音效淡出
                        currentSource.volume = Mathf.Lerp(currentVolume, 0f, t);
                        // 下一个音效淡入
                        nextSource.volume = Mathf.Lerp(0f, audioSFX.volume, t);

                        yield return null;
                    }

                    // 确保循环继续进行
                    if (_fadeLoopSFXIsRunning.TryGetValue(audioName, out running) && running)
                    {
                        // Runs only after a completed ramp: the old copy is stopped, its volume is
                        // restored for its next turn and the roles swap. After a stop request none
                        // of this happens, so both copies are left for the fade-out.
                        currentSource.Stop();
                        currentSource.volume = audioSFX.volume;
                        activeIndex = (activeIndex + 1) % 2; // 切换活跃索引
                    }
                }
            }
            else
            {
                // 如果当前音效已经结束，但下一个音效还没有开始，则立即开始
                if (!nextSource.isPlaying && _fadeLoopSFXIsRunning.TryGetValue(audioName, out running) && running)
                {
                    // When neither copy is playing, the active copy restarts at the audio's volume
                    // and the loop carries on.
                    currentSource.volume = audioSFX.volume;
                    currentSource.Play();
                }
            }

            // One step per frame. The loop ends once the flag is false or the name is gone from
            // _fadeLoopSFXIsRunning.
            yield return null;
        }
    }

    /// <summary>
    /// Same alternation without a volume ramp: the next copy starts at the audio's volume, and the
    /// two overlap for transitionTime before the old one stops.
    /// </summary>
    private IEnumerator FadeLoopSFXNonVolumFadeCoroutine(string audioName, Audio audioSFX)
    {
        List<AudioSource> audioSources = _fadeLoopSFXAudioSources[audioName];
        float transitionTime = _fadeLoopSFXTransitionTimes[audioName];
        float clipLength = audioSFX.clip.length;

        // 计算渐变开始的时间点：clip长度 - 过渡时间
        float fadeStartThreshold = clipLength - transitionTime;

        int activeIndex = 0; // 当前活跃的AudioSource索引

        while (_fadeLoopSFXIsRunning.TryGetValue(audioName, out bool running) && running)
        {
            AudioSource currentSource = audioSources[activeIndex];
            AudioSource nextSource = audioSources[(activeIndex + 1) % 2];

            // 检查当前音效是否播放到预定的渐变点
            if (currentSource.isPlaying)
            {
                // 当前音效播放到指定时间，开始切换
                if (currentSource.time >= fadeStartThreshold && !nextSource.isPlaying)
                {
                    // 开始播放下一个音效
                    nextSource.volume = audioSFX.volume;
                    // Unlike the ramped version, the next copy starts at the audio's volume, so
                    // both copies sound at full level for transitionTime.
                    nextSource.Play();

                    // 等待过渡时间
                    float elapsed = 0f;

                    // The wait uses scaled frame time, like the ramp. A stop request ends it early
                    // and leaves both copies playing.
                    while (elapsed < transitionTime && _fadeLoopSFXIsRunning.TryGetValue(audioName, out running) && running)
                    {
                        elapsed += Time.deltaTime;
                        yield return null;
                    }

                    // 确保循环继续进行
                    if (_fadeLoopSFXIsRunning.TryGetValue(audioName, out running) && running)
                    {
                        currentSource.Stop();
                        currentSource.volume = audioSFX.volume;
                        activeIndex = (activeIndex + 1) % 2; // 切换活跃索引
                    }
                }
            }
            else
            {
                // 如果当前音效已经结束，但下一个音效还没有开始，则立即开始
                if (!nextSource.isPlaying && _fadeLoopSFXIsRunning.TryGetValue(audioName, out running) && running)
                {
                    currentSource.volume = audioSFX.volume;
                    currentSource.Play();
                }
            }

            yield return null;
        }
    }

    // 停止渐变循环音效的淡出协程
    private IEnumerator FadeOutLoopSFXCoroutine(string audioName, float fadeOutTime)
    {
        // Does nothing when the name has no entry. Volumes are captured per source at the start,
        // so each one ramps down from whatever level the loop left it at.
        if (_fadeLoopSFXAudioSources.TryGetValue(audioName, out List<AudioSource> audioSources))
        {
            // 记录每个音频源的初始音量
            List<float> initialVolumes = new List<float>();
            foreach (var source in audioSources)
            {
                initialVolumes.Add(source.volume);
            }

            float elapsed = 0f;

            // 逐步降低音量至0
            while (elapsed < fadeOutTime)
            {
                // A restart sets the flag true again. The fade-out then stops touching these
                // sources and leaves the entries in place.
                if (_fadeLoopSFXIsRunning.TryGetValue(audioName, out bool running) && running)
                {
                    yield break;
                }

                elapsed += Time.deltaTime;
                // With fadeOutTime 0.5 and a starting volume of 0.6, t is 0.5 after 0.25 s and the
                // volume is 0.3. Stopped sources are skipped, so an idle copy of the pair is not
                // changed.
                float t = Mathf.Clamp01(elapsed / fadeOutTime);

                // 对每个音频源进行音量淡出
                for (int i = 0; i < audioSources.Count; i++)
                {
                    if (audioSources[i] != null && audioSources[i].isPlaying)
                    {
                        // 使用线性插值降低音量
                        audioSources[i].volume = Mathf.Lerp(initialVolumes[i], 0f, t);
                    }
                }

                yield return null;
            }

            // 确保所有音频源都静音后停止
            if (_fadeLoopSFXIsRunning.TryGetValue(audioName, out bool stillRunning) && stillRunning)
            {
                // The flag is checked once more after the last frame, because a restart may have
                // come in between.
                yield break;
            }
            foreach (var source in audioSources)
            {
                if (source != null)
                {
                    source.Stop();
                    // Both copies go back to the shared effect pool.
                    _availableSFXAudioSources.Enqueue(source);
                    source.enabled = false;
                }
            }

            LogManager.Log($"停止移除渐变循环音效: {audioName}");

            // 清理资源
            _fadeLoopSFXAudioSources.Remove(audioName);
            // The coroutine handle in _fadeLoopSFXCoroutines is left behind. A restart reads it
            // only when _fadeLoopSFXAudioSources still has the name, and that entry is removed
            // here.
            _fadeLoopSFXTransitionTimes.Remove(audioName);
            _fadeLoopSFXIsRunning.Remove(audioName);
        }
    }
    #endregion

    #region 白噪音(WhiteNoise)处理
    [Header("白噪音设置")]
    private Queue<AudioSource> _availableWhiteNoiseAudioSources = new Queue<AudioSource>();
    /// <summary>
    /// White-noise loops mirror the effect fade loops field for field but draw from their own
    /// queue, filled in Awake with poolNums sources. They therefore never compete with effects for
    /// sources.
    /// </summary>
    private Dictionary<string, List<AudioSource>> _fadeLoopWhiteNoiseAudioSources = new Dictionary<string, List<AudioSource>>();
    private Dictionary<string, float> _fadeLoopWhiteNoiseTransitionTimes = new Dictionary<string, float>();
    private Dictionary<string, bool> _fadeLoopWhiteNoiseIsRunning = new Dictionary<string, bool>();
    private Dictionary<string, Coroutine> _fadeLoopWhiteNoiseCoroutines = new Dictionary<string, Coroutine>();

    /// <summary>
    /// 从白噪音池获取一个可用的AudioSource
    /// </summary>
    /// <returns>返回一个可用的AudioSource，如果没有可用的则返回null</returns>
    public AudioSource GetWhiteNoiseAudioSource()
    {
        if (_availableWhiteNoiseAudioSources.Count > 0)
        {
            return _availableWhiteNoiseAudioSources.Dequeue();
        }

        // Returns null when empty; StartFadeLoopWhiteNoise checks Count first.
        return null;
    }

    /// <summary>
    /// 将AudioSource返回到白噪音池
    /// </summary>
    /// <param name="audioSource">要返回的AudioSource</param>
    public void ReturnWhiteNoiseAudioSource(AudioSource audioSource)
    {
        // Same reset as ReturnSFXAudioSource, for the white-noise queue.
        if (audioSource != null)
        {
            audioSource.Stop();
            audioSource.enabled = false;
            _availableWhiteNoiseAudioSources.Enqueue(audioSource);
        }
    }

    /// <summary>
    /// 检查是否正在播放指定的白噪音
    /// </summary>
    /// <param name="audioName">音效名称</param>
    /// <returns>是否正在播放</returns>
    public bool IsPlayingWhiteNoise(string audioName)
    {
        // Unlike IsPlayingFadeSFX, this returns the flag. It reports false as soon as
        // StopFadeLoopWhiteNoise starts the fade-out, while the sources may still be audible.
        if (_fadeLoopWhiteNoiseIsRunning.TryGetValue(audioName, out bool isPlaying))
        {
            return isPlaying;
        }
        return false;
    }

    public List<AudioSource> GetFadeLoopWhiteNoiseAudioSource(string audioName)
    {
        if (_fadeLoopWhiteNoiseAudioSources.TryGetValue(audioName, out List<AudioSource> audioSources))
        {
            if (audioSources.Count > 0)
            {
                return audioSources;
            }
        }

        return null;
    }

    /// <summary>
    /// 开始渐变循环音效
    /// </summary>
    /// <param name="audioName">音效名称</param>
    /// <param name="transitionTime">渐变过渡时间(秒)</param>
    public void StartFadeLoopWhiteNoise(string audioName, float transitionTime = 0.7f, bool isFadeVolume = true)
    {
        // Needs two free white-noise sources, or the request is dropped.
        if (_availableWhiteNoiseAudioSources.Count <= 1)
        {
            return;
        }
        // 更新播放状态
        if (_fadeLoopWhiteNoiseIsRunning.ContainsKey(audioName))
        {
            // Stops a pending FadeOutLoopWhiteNoiseCoroutine from releasing the sources, as in
            // StartFadeLoopSFX.
            _fadeLoopWhiteNoiseIsRunning[audioName] = true;
        }

        // The clip is still looked up in the effect dictionary, so white-noise names come from
        // sfxAudios, and unknown or locked names throw KeyNotFoundException.
        Audio sfx = _sfxAudioDictionary[audioName];

        // 如果已经有相同的渐变循环音效在播放，先停止它
        if (_fadeLoopWhiteNoiseAudioSources.ContainsKey(audioName))
        {
            // The old loop ends here, so it does not play on the sources given back below.
            StopCoroutine(_fadeLoopWhiteNoiseCoroutines[audioName]);
            // The old pair is stopped and returned to the white-noise queue before two sources are
            // taken.
            foreach (var source in _fadeLoopWhiteNoiseAudioSources[audioName])
            {
                if (source != null)
                {
                    source.Stop();
                    _availableWhiteNoiseAudioSources.Enqueue(source);
                    source.enabled = false;
                }
            }
        }

        // 创建两个AudioSource用于渐变循环
        List<AudioSource> fadeLoopAudioSources = new List<AudioSource>();
        for (int i = 0; i < 2; i++)
        {
            if (_availableWhiteNoiseAudioSources.Count > 0)
            {
                AudioSource audioSource = GetWhiteNoiseAudioSource();
                audioSource.enabled = true;
                audioSource.clip = sfx.clip;
                audioSource.volume = (i == 0) ? sfx.volume : 0f; // 第一个源正常音量，第二个源静音
                audioSource.loop = false; // 不使用Unity的循环功能，手动控制渐变循环
                if (i == 0)
                {
                    audioSource.Play(); // 只播放第一个源作为起始
                }
                fadeLoopAudioSources.Add(audioSource);
            }
        }

        // Same registration as the effect loop, using the white-noise dictionaries.
        if (fadeLoopAudioSources.Count >= 2)
        {
            _fadeLoopWhiteNoiseAudioSources[audioName] = fadeLoopAudioSources;
            _fadeLoopWhiteNoiseTransitionTimes[audioName] = transitionTime;
            _fadeLoopWhiteNoiseIsRunning[audioName] = true;

            LogManager.Log($"添加白噪音渐变循环音效: {audioName}");

            // 启动渐变循环协程
            if (isFadeVolume)
            {
                _fadeLoopWhiteNoiseCoroutines[audioName] = StartCoroutine(FadeLoopWhiteNoiseCoroutine(audioName, sfx));
            }
            else
            {
                _fadeLoopWhiteNoiseCoroutines[audioName] = StartCoroutine(FadeLoopWhiteNoiseNonVolumFadeCoroutine(audioName, sfx));
            }
        }
    }

    /// <summary>
    /// 停止渐变循环音效
    /// </summary>
    /// <param name="audioName">音效名称</param>
    /// <param name="fadeOutTime">淡出时间(秒)</param>
    public void StopFadeLoopWhiteNoise(string audioName, float fadeOutTime = 0.5f)
    {
        // Same stop sequence as StopFadeLoopSFX: clearing the flag ends the loop coroutine, and
        // the fade-out then releases the pair to the white-noise queue.
        if (_fadeLoopWhiteNoiseIsRunning.TryGetValue(audioName, out bool isRunning) && isRunning)
        {
            // 先停止循环
            _fadeLoopWhiteNoiseIsRunning[audioName] = false;

            // 如果有音效在播放，则进行淡出处理
            StartCoroutine(FadeOutLoopWhiteNoiseCoroutine(audioName, fadeOutTime));
        }
    }

    // 渐变循环音效协程
    private IEnumerator FadeLoopWhiteNoiseCoroutine(string audioName, Audio audioSFX)
    {
        // Same algorithm as FadeLoopSFXCoroutine over the white-noise dictionaries; with a
        // 10-second clip and transitionTime 0.7, the crossfade starts at 9.3 s.
        List<AudioSource> audioSources = _fadeLoopWhiteNoiseAudioSources[audioName];
        float transitionTime = _fadeLoopWhiteNoiseTransitionTimes[audioName];
        float clipLength = audioSFX.clip.length;

        // 计算渐变开始的时间点：clip长度 - 过渡时间
        float fadeStartThreshold = clipLength - transitionTime;

        int activeIndex = 0; // 当前活跃的AudioSource索引

        while (_fadeLoopWhiteNoiseIsRunning.TryGetValue(audioName, out bool running) && running)
        {
            AudioSource currentSource = audioSources[activeIndex];
            AudioSource nextSource = audioSources[(activeIndex + 1) % 2];

            // 检查当前音效是否播放到预定的渐变点
            if (currentSource.isPlaying)
            {
                // 当前音效播放到指定时间，开始渐变
                if (currentSource.time >= fadeStartThreshold && !nextSource.isPlaying)
                {
                    // 开始播放下一个音效并渐变
                    nextSource.volume = 0f;
                    nextSource.Play();

                    // 淡出当前音效，淡入下一个音效
                    float elapsed = 0f;
                    float currentVolume = currentSource.volume;

                    // Ramps as in the effect loop: the current copy goes down to 0 and the next up
                    // to the audio's volume. A stop request ends the ramp early with both copies
                    // playing.
                    while (elapsed < transitionTime && _fadeLoopWhiteNoiseIsRunning.TryGetValue(audioName, out running) && running)
                    {
                        elapsed += Time.deltaTime;
                        float t = Mathf.Clamp01(elapsed / transitionTime);

                        // 当前音效淡出
                        currentSource.volume = Mathf.Lerp(currentVolume, 0f, t);
                        // 下一个音效淡入
                        nextSource.volume = Mathf.Lerp(0f, audioSFX.volume, t);

                        yield return null;
                    }

                    // 确保循环继续进行
                    if (_fadeLoopWhiteNoiseIsRunning.TryGetValue(audioName, out running) && running)
                    {
                        // Runs only after a completed ramp: stop the old copy, restore its volume
                        // and swap roles.
                        currentSource.Stop();
                        currentSource.volume = audioSFX.volume;
                        activeIndex = (activeIndex + 1) % 2; // 切换活跃索引
                    }
                }
            }
            else
            {
                // 如果当前音效已经结束，但下一个音效还没有开始，则立即开始
                if (!nextSource.isPlaying && _fadeLoopWhiteNoiseIsRunning.TryGetValue(audioName, out running) && running)
                {
                    // Restarts the active copy when neither copy is playing.
                    currentSource.volume = audioSFX.volume;
                    currentSource.Play();
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Overlap variant for white noise: the next copy starts at full volume, and both play for
    /// transitionTime before the old one stops.
    /// </summary>
    private IEnumerator FadeLoopWhiteNoiseNonVolumFadeCoroutine(string audioName, Audio audioSFX)
    {
        List<AudioSource> audioSources = _fadeLoopWhiteNoiseAudioSources[audioName];
        float transitionTime = _fadeLoopWhiteNoiseTransitionTimes[audioName];
        float clipLength = audioSFX.clip.length;

        // 计算渐变开始的时间点：clip长度 - 过渡时间
        float fadeStartThreshold = clipLength - transitionTime;

        int activeIndex = 0; // 当前活跃的AudioSource索引

        while (_fadeLoopWhiteNoiseIsRunning.TryGetValue(audioName, out bool running) && running)
        {
            AudioSource currentSource = audioSources[activeIndex];
            AudioSource nextSource = audioSources[(activeIndex + 1) % 2];

            // 检查当前音效是否播放到预定的渐变点
            if (currentSource.isPlaying)
            {
                // 当前音效播放到指定时间，开始切换
                if (currentSource.time >= fadeStartThreshold && !nextSource.isPlaying)
                {
                    // 开始播放下一个音效
                    nextSource.volume = audioSFX.volume;
                    nextSource.Play();

                    // 等待过渡时间
                    float elapsed = 0f;

                    while (elapsed < transitionTime && _fadeLoopWhiteNoiseIsRunning.TryGetValue(audioName, out running) && running)
                    {
                        elapsed += Time.deltaTime;
                        yield return null;
                    }

                    // 确保循环继续进行
                    if (_fadeLoopWhiteNoiseIsRunning.TryGetValue(audioName, out running) && running)
                    {
                        currentSource.Stop();
                        currentSource.volume = audioSFX.volume;
                        activeIndex = (activeIndex + 1) % 2; // 切换活跃索引
                    }
                }
            }
            else
            {
                // 如果当前音效已经结束，但下一个音效还没有开始，则立即开始
                if (!nextSource.isPlaying && _fadeLoopWhiteNoiseIsRunning.TryGetValue(audioName, out running) && running)
                {
                    currentSource.volume = audioSFX.volume;
                    currentSource.Play();
                }
            }

            yield return null;
        }
    }

    // 停止渐变循环音效的淡出协程
    private IEnumerator FadeOutLoopWhiteNoiseCoroutine(string audioName, float fadeOutTime)
    {
        // Same fade-out as FadeOutLoopSFXCoroutine. It aborts if StartFadeLoopWhiteNoise sets the
        // flag true again; otherwise it returns both sources to the white-noise queue.
        if (_fadeLoopWhiteNoiseAudioSources.TryGetValue(audioName, out List<AudioSource> audioSources))
        {
            // 记录每个音频源的初始音量
            List<float> initialVolumes = new List<float>();
            foreach (var source in audioSources)
            {
                initialVolumes.Add(source.volume);
            }

            float elapsed = 0f;

            // 逐步降低音量至0
            while (elapsed < fadeOutTime)
            {
                // A restart during the fade ends this coroutine without touching the sources or
                // entries again.
                if (_fadeLoopWhiteNoiseIsRunning.TryGetValue(audioName, out bool running) && running)
                {
                    yield break;
                }

                elapsed += Time.deltaTime;
                float t = Mathf.Clamp01(elapsed / fadeOutTime);

                // 对每个音频源进行音量淡出
                for (int i = 0; i < audioSources.Count; i++)
                {
                    if (audioSources[i] != null && audioSources[i].isPlaying)
                    {
                        // 使用线性插值降低音量
                        audioSources[i].volume = Mathf.Lerp(initialVolumes[i], 0f, t);
                    }
                }

                yield return null;
            }

            // 确保所有音频源都静音后停止
            if (_fadeLoopWhiteNoiseIsRunning.TryGetValue(audioName, out bool stillRunning) && stillRunning)
            {
                yield break;
            }
            foreach (var source in audioSources)
            {
                if (source != null)
                {
                    source.Stop();
                    // The sources go back to the white-noise queue, not the effect pool.
                    _availableWhiteNoiseAudioSources.Enqueue(source);
                    source.enabled = false;
                }
            }

            LogManager.Log($"停止移除白噪音渐变循环音效: {audioName}");

            // 清理资源
            _fadeLoopWhiteNoiseAudioSources.Remove(audioName);
            // As with effects, the coroutine handle entry stays behind. A restart reads it only
            // when _fadeLoopWhiteNoiseAudioSources still has the name.
            _fadeLoopWhiteNoiseTransitionTimes.Remove(audioName);
            _fadeLoopWhiteNoiseIsRunning.Remove(audioName);
        }
    }
    #endregion
}
