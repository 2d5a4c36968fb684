/*
 * Holds the data for one animal and makes sure its guid is set and unique among the loaded
 * AnimalDataSO assets each time it is enabled.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "NewAnimalData", menuName = "Animal System/Animal Data", order = 1)]
public class AnimalDataSO : ScriptableObject
{
    [FieldReadOnly]
    [Header("基本信息")]
    public string guid;
    public string animalName;
    public AnimalType animalType;

    void OnEnable()
    {
        // A duplicated asset shares its source's guid, so whichever copy finds the other while
        // scanning gets a fresh value and the scan stops.
        AnimalDataSO[] allAssets = Resources.FindObjectsOfTypeAll<AnimalDataSO>();
        foreach (AnimalDataSO asset in allAssets)
        {
            if (asset != this && asset.guid == guid)
            {
                // 检测到重复且不是自身 → 重新生成
                guid = System.Guid.NewGuid().ToString();
                break;
            }
        }

        // Covers a new asset whose guid was never filled in.
        if (string.IsNullOrEmpty(guid))
        {
            guid = System.Guid.NewGuid().ToString();
        }
    }
    
    
    
    public float collisionCheckRadius = 0.01f;
}
