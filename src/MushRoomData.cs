/*
 * Holds the saved state of one planted mushroom as plain serializable fields: identity and colour,
 * position, growth, water and coins, growth stage, display flags and sorting, its parent ornament,
 * and the mushroom's own rates and caps.
 */
using System;

/// <summary>
/// One planted mushroom, keyed by its guid in GardenData.currentMushrooms; the position is local
/// to the garden, lastCheckTime is UTC ticks of the last save.
/// </summary>
[Serializable]
public class MushRoomData
{
    public string mushroomID;
    public int colorIndex;
    public float positionX;
    public float positionY;
    public float positionZ;
    public float currentGrowth;
    public float currentWater;
    public float currentCoins;
    public MushroomGrowthType growthType;
    public long lastCheckTime;
    public bool isFlip;
    public bool isShowLackOfWater;
    public int sortingOrder;
    public string parentOrnamentID;
    public int ornemntSortingLayerIndex;
    public float maxGrowth;
    public int maxCoinNum;
    public float generateCoinPersecond;
    public float growthPerSecond;
    public float lossWaterPerSecend;

    /// <summary>
    /// Sets only the nine values passed in; every other field keeps its default (0, false or null)
    /// until assigned after construction, so lastCheckTime reads 0 on a new entry.
    /// </summary>
    public MushRoomData(string mushroomID, int colorIndex, float positionX, float positionY, float positionZ,
        float currentGrowth, float currentWater, float currentCoins, MushroomGrowthType growthType)
    {
        this.mushroomID = mushroomID;
        this.colorIndex = colorIndex;
        this.positionX = positionX;
        this.positionY = positionY;
        this.positionZ = positionZ;
        this.currentGrowth = currentGrowth;
        this.currentWater = currentWater;
        this.currentCoins = currentCoins;
        this.growthType = growthType;
    }
}
