/*
 * Time-of-day asset: a night flag, mask colors for the scene and the grass, an effect color,
 * post-processing entries and wallpaper sprites.
 */
using UnityEngine;

//场景白天夜晚参考数据
[CreateAssetMenu(menuName = "ScriptObject/Scenes/ScenesTimeDataSO")]
public class SceneDayTimeData : ScriptableObject
{
    [Header("是否是夜晚（夜晚的夜光蘑菇会发光）")]
    public bool isNight;
    public Color timeMaskColor;
    public Color grassTimeMaskColor;
    [Header("场景特效颜色")]
    public Color effectColor;
    [Header("场景后处理参数")]
    public DayTimeEffectVolumeData[] dayTimeEffectVolumes;
    public Sprite[] timeWallPapers;
}
