/*
 * Asset holding contrast and post exposure values, plus a transition duration, for one effect
 * entry.
 */
using UnityEngine;

//场景白天夜晚后处理参数
[CreateAssetMenu(menuName = "ScriptObject/Scenes/DayTimeEffectVolumeData")]
public class DayTimeEffectVolumeData : ScriptableObject
{
    public EffectEnum effectEnum;
    [Header("后处理过度时间")]
    public float changeDuration;
    public float contrast;
    public float postExposure;
}
