/*
 * Plain data classes for saved game state. GameData holds progress, coins, string-keyed
 * dictionaries for gardens, library, ornaments, weather and scene effects, the current animals and
 * per-type animal switches, settings, and many one-time tip flags. AnimalData records one animal
 * by id, type and position. The dictionaries have initializers, so a new GameData starts with
 * empty collections instead of null.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimalData
{
    public string instanceId;       // 动物实例ID
    public AnimalType animalType;   // 动物类型（必需，用于恢复时获取预制体）
    /// <summary>
    /// Stored as three floats; rebuild the position with new Vector3(positionX, positionY,
    /// positionZ).
    /// </summary>
    public float positionX;         // 最后位置X
    public float positionY;         // 最后位置Y
    public float positionZ;         // 最后位置Z

    public AnimalData(string instanceId, AnimalType animalType, float positionX, float positionY, float positionZ)
    {
        this.instanceId = instanceId;
        this.animalType = animalType;
        this.positionX = positionX;
        this.positionY = positionY;
        this.positionZ = positionZ;
    }
}

public class GameData
{
    public string gameVersion;
    public bool isFinishedTutorial;
    public int currentTutorialStep;
    public string currentGarden;
    public int currentCoins;
    public int totalCoinsCollected;
    public int totalCoinsCollectedNew;
    public int recentNewMushroomIndex;
    public Dictionary<string, GardenData> GardenDataDic = new Dictionary<string, GardenData>();

    public Dictionary<string, LibraryMushroomData> LibraryMushroomDataDic =
        new Dictionary<string, LibraryMushroomData>();

    public Dictionary<string, OrnamentDataInLibrary> OrnamentDatasInLibrary =
        new Dictionary<string, OrnamentDataInLibrary>();

    public Dictionary<string, WeatherEffectSaveData> weatherEffectSaveData =
        new Dictionary<string, WeatherEffectSaveData>();

    public Dictionary<string, SceneEffectSaveData> sceneEffectSaveData =
        new Dictionary<string, SceneEffectSaveData>();

    // 当前场景中的动物
    public Dictionary<string, AnimalData> currentAnimals =
        new Dictionary<string, AnimalData>();
    // 全局动物类型开关状态（影响所有场景）
    public Dictionary<AnimalType, bool> animalTypeEnabledStates =
        new Dictionary<AnimalType, bool>();

    /// <summary>
    /// Has no initializer, so it is null on a newly constructed GameData until something assigns
    /// it.
    /// </summary>
    public SettingData settingData;
    /// <summary>
    /// All of these flags are false on a new GameData.
    /// </summary>
    public bool neverShowMushroomCollectTip;
    public bool neverShowMushroomLibraryTip;
    public bool neverShowMushroomEggTip;
    public bool neverShowMushroomBuyEgg5TimesTip;
    public bool neverShowMaxMushroomTip;
    public bool neverShowMessageTip;
    public bool neverShowweatherTip;
    public bool neverShowNotEnoughSpaceToPlantMushroomTip; 
    public bool neverShowCreditsDollTip; 
    public bool isUnlockedMushroomCollector;

    public bool neverShowOrnamentDropTip;
    public bool neverShowMushroomInteractContinuouslyTip;
    public bool neverShowReviewTip;
    public int tipCoinNumTemp;
    public bool neverShowDragAnimalTip;
    public bool isKeepOpenUIWhenPlaceMushroom;
}
