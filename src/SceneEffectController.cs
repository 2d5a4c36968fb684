/*
 * Schedules and tracks scene effects. Each SceneEffectGroup holds one effect type's timers and
 * flags, and Update moves it through a cycle. The group waits a random 1 to 300 s, plays for 40 to
 * 60 s through the garden's smooth play and close coroutines, then cools down for 60 s. A disabled
 * type stays in the waiting phase, and a continuous one keeps playing. Separately, the controller
 * holds the instantiated SceneEffect objects, plays and stops them by type, and saves and loads
 * the enabled, playing and continuous state of the firefly and Tyndall effects through the save
 * manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SceneEffectGroup
{
    /// <summary>
    /// SetEffectContinuous and IsEffectContinuous act only on the first group with a given value,
    /// while Update runs every group.
    /// </summary>
    public EffectEnum effectEnum;

    /// <summary>
    ///     当前剩余的冷却时间
    /// </summary>
    [NonSerialized]
    public float effectTimer;

    /// <summary>
    ///     到达多少时间开始播放特效
    /// </summary>
    [NonSerialized]
    public float startPlayTime;


    /// <summary>
    ///     特效持续时间
    /// </summary>
    [NonSerialized]
    public float playingTime;

    /// <summary>
    ///     是否正在播放
    /// </summary>
    [NonSerialized]
    public bool isPlaying;

    /// <summary>
    ///     在冷却中
    /// </summary>
    [NonSerialized]
    public bool isColdDowning;

    /// <summary>
    ///     是否一直播放(一般特效不会一直播放)
    /// </summary>
    [NonSerialized]
    public bool isContinuous;

    /// <summary>
    ///     是否仅在夜晚展示
    /// </summary>
    public bool isOnlyPlayAtNight;

    /// <summary>
    /// Serialized but not read by any code.
    /// </summary>
    public bool stopPlay;
}

/// <summary>
/// Group timing in Update does not call PlayEffectByEnum itself; it starts the garden's smooth play
/// and close coroutines, and tracks playing per group apart from each SceneEffect's isPlaying.
/// </summary>
public class SceneEffectController : MonoBehaviour
{
    // 存储所有特效的列表
    private readonly List<SceneEffect> _sceneEffects;

    /// <summary>
    ///     天气效果组
    /// </summary>
    public List<SceneEffectGroup> sceneEffectGroup;

    [SerializeField]
    private GameObject effectPrefab;

    [SerializeField]
    private Transform effectsParent;

    //每个特效对应有没有开启
    public Dictionary<EffectEnum, bool> effectEnabledStatus = new()
    {
        { EffectEnum.Firefly, true },
        { EffectEnum.Tyndall, true }
    };

    private float _playTimer;

    /// <summary>
    /// Creates both lists here, so they are never null when the methods below run.
    /// </summary>
    public SceneEffectController()
    {
        _sceneEffects = new List<SceneEffect>();
        sceneEffectGroup = new List<SceneEffectGroup>();
    }

    // 特效开始播放时触发的事件
    public event Action<EffectEnum> OnEffectPlayStart;

    // 特效结束播放时触发的事件
    public event Action<EffectEnum> OnEffectPlayEnd;

    private void Start()
    {
        MonoSingleton<WindowController>.Instance.OnChangeWallPaper += OnChangeWallPaper;

        // Each group's first wait is random: float Range, 1 to 300 seconds.
        foreach (var group in sceneEffectGroup)
            group.startPlayTime = UnityEngine.Random.Range(1f, 300f);
    }

    /// <summary>
    /// Reads only the firefly and Tyndall entries, keyed by their enum names; a missing entry keeps
    /// that effect's current settings. isSave is false so that restoring does not write the save
    /// again.
    /// </summary>
    public void OnLoaded(GameData data)
    {
        if (data.sceneEffectSaveData != null)
        {
            if (data.sceneEffectSaveData.TryGetValue(EffectEnum.Firefly.ToString(), out var fireflyData))
            {
                SetEffectEnabled(EffectEnum.Firefly, fireflyData.isEnabled, false);
                SetEffectContinuous(EffectEnum.Firefly, fireflyData.isContinuous, false);
                // This plays the effect objects directly but leaves the group's isPlaying
                // unchanged, so Update still treats that group as waiting.
                if (fireflyData.isPlaying) PlayEffectByEnum(EffectEnum.Firefly);
            }

            if (data.sceneEffectSaveData.TryGetValue(EffectEnum.Tyndall.ToString(), out var tyndallData))
            {
                SetEffectEnabled(EffectEnum.Tyndall, tyndallData.isEnabled, false);
                SetEffectContinuous(EffectEnum.Tyndall, tyndallData.isContinuous, false);
                if (tyndallData.isPlaying) PlayEffectByEnum(EffectEnum.Tyndall);
            }
        }
    }

    /// <summary>
    /// The dictionary is cleared first, so any entry other than firefly and Tyndall is lost on each
    /// save. The saved playing flag comes from the SceneEffect objects, not from the group timers.
    /// </summary>
    public void OnSave()
    {
        // 清空当前保存的数据，重新存储
        MonoSingleton<SaveManager>.Instance.gameData.sceneEffectSaveData.Clear();

        // 保存萤火虫特效数据
        var fireflyData = new SceneEffectSaveData
        {
            isEnabled = IsEffectEnabled(EffectEnum.Firefly),
            isPlaying = isEffectPlaying(EffectEnum.Firefly),
            isContinuous = IsEffectContinuous(EffectEnum.Firefly)
        };
        MonoSingleton<SaveManager>.Instance.gameData.sceneEffectSaveData[EffectEnum.Firefly.ToString()] = fireflyData;

        // 保存光束特效数据
        var tyndallData = new SceneEffectSaveData
        {
            isEnabled = IsEffectEnabled(EffectEnum.Tyndall),
            isPlaying = isEffectPlaying(EffectEnum.Tyndall),
            isContinuous = IsEffectContinuous(EffectEnum.Tyndall)
        };
        MonoSingleton<SaveManager>.Instance.gameData.sceneEffectSaveData[EffectEnum.Tyndall.ToString()] = tyndallData;
    }

    private void Update()
    {
        if (MonoSingleton<WindowController>.Instance.currentWallPaperType == WallPaperType.None)
            return; // 不允许在小游戏界面

        // Per-frame hook, given only to effects marked playing.
        foreach (var effect in _sceneEffects)
            if (effect.isPlaying)
                effect.UpdateEffect();

        foreach (var sceneEffect in sceneEffectGroup)
        {
            // Night-only groups are frozen during the day; their timers do not advance, except that
            // a run still playing when day comes goes on to its end.
            if (sceneEffect.isOnlyPlayAtNight && !MonoSingleton<Garden>.Instance.IsAtNight() && !sceneEffect.isPlaying)
                continue;

            // Example: with startPlayTime 120 the effect starts after 120 s of counted time. With
            // playingTime 50 it then ends 50 s later, and a 60 s cooldown follows before a new
            // random wait.
            sceneEffect.effectTimer += Time.deltaTime;

            // 判断是否处于冷却时间
            if (sceneEffect.isColdDowning)
            {
                if (sceneEffect.effectTimer >= 60) // 冷却1分钟
                {
                    sceneEffect.startPlayTime = UnityEngine.Random.Range(1f, 300f);
                    sceneEffect.effectTimer = 0;
                    sceneEffect.isColdDowning = false; // 终止冷却
                }

                continue;
            }

            if (sceneEffect.isPlaying)
            {
                if (sceneEffect.effectTimer >= sceneEffect.playingTime)
                {
                    // Continuous groups never cool down. When their period ends they roll a new 40
                    // to 60 s period and keep playing.
                    if (!sceneEffect.isContinuous)
                    {
                        StartCoroutine(MonoSingleton<Garden>.Instance.CloseEffectByEnumSmooth(sceneEffect.effectEnum));
                        sceneEffect.effectTimer = 0;
                        sceneEffect.isPlaying = false;
                        sceneEffect.isColdDowning = true;
                        // The only place this class raises OnEffectPlayEnd, so it marks timed ends
                        // only.
                        OnEffectPlayEnd?.Invoke(sceneEffect.effectEnum);
                    }
                    else
                    {
                        // 如果是一直播放的特效，重新生成剩余的播放时间
                        sceneEffect.effectTimer = 0;
                        sceneEffect.playingTime = UnityEngine.Random.Range(40f, 60f);
                    }
                }

                continue;
            }

            // Checked after the playing branch, so disabling a type lets a run already playing go
            // on to its end. A disabled type keeps its timer at zero and rerolls its wait every
            // frame, so re-enabling it starts a fresh 1 to 300 s wait. Types missing from the
            // dictionary count as enabled here, unlike in IsEffectEnabled.
            if (effectEnabledStatus.ContainsKey(sceneEffect.effectEnum) &&
                !effectEnabledStatus[sceneEffect.effectEnum])
            {
                sceneEffect.effectTimer = 0;
                sceneEffect.startPlayTime = UnityEngine.Random.Range(1f, 300f);
            }
            else
            {
                if (sceneEffect.effectTimer >= sceneEffect.startPlayTime)
                {
                    StartCoroutine(MonoSingleton<Garden>.Instance.PlayEffectByEnumSmooth(sceneEffect.effectEnum, 1f));

                    sceneEffect.playingTime = UnityEngine.Random.Range(40f, 60f);
                    sceneEffect.effectTimer = 0;
                    // The timer restarts at zero here, so playingTime is measured from the frame
                    // the play coroutine was started.
                    sceneEffect.isPlaying = true;
                }
            }
        }
    }

    /// <summary>
    /// 设置特效是否一直播放（重新生成随机时间播放）
    /// </summary>
    /// <param name="effectEnum"></param>
    /// <param name="continuous">是否一直播放下去</param>
    /// <param name="isSave"></param>
    public void SetEffectContinuous(EffectEnum effectEnum, bool continuous, bool isSave = true)
    {
        // Only the first matching group changes. With no matching group nothing changes and no
        // save happens.
        foreach (var sceneEffect in sceneEffectGroup)
            if (sceneEffect.effectEnum == effectEnum)
            {
                sceneEffect.isContinuous = continuous;
                if (isSave) OnSave();
                break;
            }
    }

    /// <summary>
    /// 获取某个特效是否一直播放
    /// </summary>
    /// <param name="effectEnum"></param>
    /// <returns></returns>
    public bool IsEffectContinuous(EffectEnum effectEnum)
    {
        foreach (var sceneEffect in sceneEffectGroup)
            if (sceneEffect.effectEnum == effectEnum)
                return sceneEffect.isContinuous;

        // Reached when no group has this type.
        return false;
    }

    /// <summary>
    ///     当切换壁纸时，所有特效关闭
    /// </summary>
    /// <param name="wallPaperType"></param>
    private void OnChangeWallPaper(WallPaperType wallPaperType)
    {
        // Only the Tyndall effect is closed, and only when the new wallpaper type is None; Update
        // stays idle while that type is current.
        if (wallPaperType == WallPaperType.None)
            // 关掉特效
            StartCoroutine(MonoSingleton<Garden>.Instance.CloseEffectByEnumSmooth(EffectEnum.Tyndall));
    }

    // 新增特效的方法
    public void AddSceneEffect(SceneEffectData sceneEffect)
    {
        // Spawned at this controller's position under effectsParent. The data's localPosition is
        // only stored in lcPosition, not applied to the transform here.
        var effectObject = Instantiate(sceneEffect.effectPrefab, transform.position, Quaternion.identity,
            effectsParent);

        var ef = effectObject.GetComponent<SceneEffect>();

        // A prefab without a SceneEffect component is destroyed and never added to the list.
        if (ef == null)
        {
            Destroy(effectObject);
            Debug.LogError("场景效果没有添加场景效果脚本组件");
            return;
        }

        // Sort order and position are set before EnterEffect, so the hook can already use them.
        ef.SetOrderLayer(sceneEffect.layerSortOrder);
        ef.lcPosition = sceneEffect.localPosition;
        _sceneEffects.Add(ef);
        ef.EnterEffect(); // 调用特效的添加时钩子
    }

    public void SetEffectEnabled(EffectEnum effectEnum, bool enabled, bool isSave = true)
    {
        // Unknown types are added, so any EffectEnum can be toggled, not only the two preset ones.
        if (effectEnabledStatus.ContainsKey(effectEnum))
            effectEnabledStatus[effectEnum] = enabled;
        else
            effectEnabledStatus.Add(effectEnum, enabled);

        if (isSave)
            OnSave();
    }


    /// <summary>
    ///     判断某个特效是否开启
    /// </summary>
    /// <param name="effectEnum"></param>
    /// <returns></returns>
    public bool IsEffectEnabled(EffectEnum effectEnum)
    {
        // Missing types read as disabled.
        return effectEnabledStatus.ContainsKey(effectEnum) && effectEnabledStatus[effectEnum];
    }

    // 播放特定类型的特效
    public void PlayEffectByEnum(EffectEnum effectEnum)
    {
        // A disabled type returns without raising OnEffectPlayStart, while types missing from the
        // dictionary still play.
        if (effectEnabledStatus.ContainsKey(effectEnum) && !effectEnabledStatus[effectEnum]) return;

        foreach (var effect in _sceneEffects)
            if (effect.effectEnum == effectEnum)
            {
                effect.PlayEffect();
                effect.isPlaying = true;
            }

        // Raised even when no object of this type exists, and even when matching objects were
        // already playing and got PlayEffect again.
        OnEffectPlayStart?.Invoke(effectEnum);
    }

    // 停止特定类型的特效
    public void StopEffectByEnum(EffectEnum effectEnum)
    {
        // Only effects marked playing get StopEffect, so a repeat call does nothing.
        foreach (var effect in _sceneEffects)
            if (effect.effectEnum == effectEnum && effect.isPlaying)
            {
                effect.StopEffect();
                effect.isPlaying = false;
            }
    }

    public void StopAllEffects()
    {
        foreach (var effect in _sceneEffects)
            if (effect.isPlaying)
            {
                effect.StopEffect();
                effect.isPlaying = false;
            }
    }


    // 删除特效场景的方法
    public void RemoveSceneEffect(SceneEffect sceneEffect)
    {
        // StopEffect runs even when the effect is not playing, unlike in StopEffectByEnum.
        sceneEffect.StopEffect();
        _sceneEffects.Remove(sceneEffect);
        Destroy(sceneEffect.gameObject);
    }

    // 清理所有在场景中添加的特效
    public void ClearSceneEffects()
    {
        // Playing effects are stopped before ExitEffect runs. The list is cleared only after the
        // loop, since an exit may destroy its object, as FlyFires does.
        StopAllEffects();
        foreach (var effect in _sceneEffects)
            effect.ExitEffect();
        _sceneEffects.Clear();
    }


    /// <summary>
    ///     封装各种特效都查有没有播放的方法
    /// </summary>
    /// <returns></returns>
    public bool isEffectPlaying(EffectEnum effectEnum)
    {
        // True if any object of this type is playing, false when none exist.
        var isPlaying = false;

        foreach (var effect in _sceneEffects)
            if (effect.effectEnum == effectEnum)
                isPlaying |= effect.isPlaying;

        return isPlaying;
    }

    // 修改特效颜色的方法，适用于所有类型的特效
    public void SetEffectsColor(Color color)
    {
        // Every effect gets the colour, including stopped ones; how it is used depends on the
        // subclass.
        foreach (var effect in _sceneEffects)
            effect.SetEffectColor(color);
    }
}
