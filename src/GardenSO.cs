/*
 * Garden asset with its base price, id, mushroom spawn interval and chance, the scenes it uses,
 * and a list of level entries, each giving a mushroom cap and an upgrade price.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GardenLevel
{
    public int maxMushroomNums;
    public int upgradeLevelPrice;
}

[CreateAssetMenu(menuName = "ScriptObject/GardenSO")]
public class GardenSO : ScriptableObject
{
    public string gardenName_Temp;
    [Header("花园基础价格")]
    public int basePrice;
    public string gardenID;
    [Header("花园每次判断产生蘑菇时间")]
    public float generateMushroomTime;
    [Header("花园每次长出蘑菇概率")]
    public float generateMushroomRate;
    [Header("花园场景")]
    public List<Scenes> scenesList;
    [Header("花园最大蘑菇数量")]
    public List<GardenLevel> sceneMaxMushroomsLevel;
    public GardenSO(int basePrice)
    {
        this.basePrice = basePrice;
    }
}
