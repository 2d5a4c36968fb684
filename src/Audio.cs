using System;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Serializable so it shows in the Inspector; the Range limits bind only there, so code can still
/// set volume or pitch outside them.
/// </summary>
[Serializable]
public class Audio
{
    public AudioTypeEnum audioTypeEnum;
    [HideInInspector]
    public AudioSource source;
    public AudioClip clip;
    public AudioMixerGroup mixerGroup;
    public string audioName;
    /// <summary>
    /// 音量
    /// </summary>
    [Range(0, 1)]
    public float volume;

    /// <summary>
    /// 音高
    /// </summary>
    [Range(0.1f, 5)]
    public float pitch; 

    /// <summary>
    /// 是否循环播放
    /// </summary>
    public bool isLoop;

    /// <summary>
    /// 是否自己唤醒自己播放
    /// </summary>
    public bool isPlayOnAwake; 

    /// <summary>
    /// 循环播放时正在播放的时候，再次播放该音效是否允许
    /// </summary>
    public bool isLock;
}
