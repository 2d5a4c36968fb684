/*
 * Authoring data for a mushroom type. MushRoomSO holds the values that apply to the whole type,
 * such as ID, rarity, colours and DLC group, and keeps one MushroomPerLevel entry for each growth
 * stage, covering price, growth rate, lighting, sprites and the IMushroomInteract assets that run
 * at that stage. MushRoomSORegistry indexes these assets by objectID and rarity.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One entry per growth stage. The list position in mushroomPerLevels matches the stage.
/// </summary>
[System.Serializable]
public class MushroomPerLevel
{
    [Header("土堆遮罩")]
    public Texture2D perMudTexture;
    [Header("当前阶段售价")]
    public int mushroomPrice;
    [Header("生长到下一阶段所需的生长值")]
    public float growthToNextLevel = 100f;
    [Header("每秒默认增加的生长值")]
    public float growthUpPerSecond = 1f;
    [Header("生产金币时间间隔")]
    public float generateCoinInterval = 0f;
    [Header("最大金币存量")]
    public int maxSaveCoinsAmount;
    [Header("夜晚 光照强度")]
    public float lightIntensity = 5f;
    [Header("夜晚 光照范围")]
    public float lightRadius = 1f;
    [Header("白天 光照强度")]
    public float dayLightIntensity = 5f;
    [Header("白天 光照范围")]
    public float dayLightRadius = 1f;
    [Header("是否启用交互shader")]
    public bool interactShader = true;
    [Header("蘑菇生长阶段")]
    public MushroomGrowthType growthType;
    [Header("蘑菇sprite花色（拿起）")]
    public List<Sprite> sprites = new List<Sprite>();
    [Header("交互时间间隔")]
    public float intervalInteractTime;
    [Header("蘑菇自定义交互")]
    public List<IMushroomInteract> mushroomPerInteracts;
    [Header("是否禁用默认交互声")]
    public bool isMuteMushroomDefaultInteractAudio;
    [Header("是否禁用触摸声")]
    public bool isMuteMushroomTouchAudio;
    [Header("蘑菇产出金币的局部坐标")]
    public Vector2 coinPosition;
    [Header("蘑菇的范围大小")]
    public float mushroomColliderWidth;
}

/// <summary>
/// 自定义蘑菇数据
/// </summary>
[CreateAssetMenu(menuName = "ScriptObject/MushRoomSO")]
public class MushRoomSO : ScriptableObject
{
    [Header("蘑菇名字ID")]
    public uint objectNameID;
    [Header("蘑菇ID")]
    public string objectID;
    [Header("是否发光")]
    public MushroomAttributeTypes mushroomAttributeTypes;
    [Header("交互控制发光")]
    public bool interactLight = false;
    [Header("是否常亮（白天也发光）")]
    public bool isAlwaysLight;
    [Header("夜晚 光晕纹理（如果没有就是整体发出光晕）")]
    public Texture2D lightTexture;
    [Header("夜晚 光晕颜色（自己发光）")]
    [ColorUsageAttribute(true, true)]
    public Color bloomColor;
    [Header("夜晚 光照颜色（照亮其他物体）")]
    public Color lightColor;
    [Header("白天 光晕颜色（自己发光）")]
    [ColorUsageAttribute(true, true)]
    public Color dayBloomColor;
    [Header("白天 光照颜色（照亮其他物体）")]
    public Color dayLightColor;
    [Header("蘑菇图鉴图片")]
    public Sprite spriteInLibrary;
    [Header("每个生长阶段数据")]
    public List<MushroomPerLevel> mushroomPerLevels;
    [Header("稀有度")]
    public MushRoomRarity rarity;
    [Header("蘑菇吸收的水分的强弱")]
    public float wateringAbsorptivity;
    [Header("水分流失速度")]
    public float waterLoss;
    [Header("是否禁用自动交互")]
    public bool isStopAutoInteract = false;
    [Header("最小自动交互间隔")]
    public float minAutomaticInteractInterval = 0f;
    [Header("最大自动交互间隔")]
    public float maxAutomaticInteractInterval = 0f;
    [Header("所属DLC组")]
    public DLCGroup dlcGroup;
    [Header("是否为大蘑菇")]
    public bool isBigMushroom;
    [Header("是否为空卡片")]
    public bool isEmpty;
    [Header("大蘑菇详情页图片")]
    public List<Sprite> bigMushroomListSprite;
}
