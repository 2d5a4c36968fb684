/*
 * Holds the list of garden assets and builds an ID-to-GardenSO lookup from it when the asset is
 * enabled. Lookups return their result through a callback instead of a return value, so they fit
 * the DataEventChannel delegate shapes.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptObject/Events/GardenSORegistry")]
public class GardenSORegistry : ScriptableObject
{
    // 所有温室的初始白名单
    public List<GardenSO> allGardens;
    // 核心数据结构：ID到温室数据的字典
    private Dictionary<string, GardenSO> _gardenDictionary;

    // 在游戏开始时自动初始化
    void OnEnable()
    {
        // Rebuilds the dictionary from the serialized list on every enable.
        Initialize(allGardens);
    }

    
    /// <summary>
    /// 初始化温室数据。应该在游戏开始时调用此方法。
    /// 通常由一个GameManager或DataManager类在启动时调用。
    /// </summary>
    /// <param name="allGardens">包含所有玩家可解锁/购买的GardenSO资源列表。</param>
    public void Initialize(List<GardenSO> allGardens)
    {
        // 初始化主字典
        _gardenDictionary = new Dictionary<string, GardenSO>();

        // 遍历传入的列表，填充字典
        foreach (var g in allGardens)
        {
            // 填充主字典 (ID -> GardenSO)
            string gardenID = g.gardenID;
            // Entries with no ID are logged and left out of the lookup.
            if (string.IsNullOrEmpty(gardenID))
            {
                // 处理没有ID的温室数据
                Debug.LogWarning("发现一个GardenSO的ObjectID为空或Null，已跳过。名称: " + g.name);
                continue;
            }

            // If two gardens share an ID, the first one in the list wins and later ones are
            // dropped silently.
            if (!_gardenDictionary.ContainsKey(gardenID))
            {
                _gardenDictionary[gardenID] = g;
            }

        }
        
        Debug.Log($"GardenSORegistry初始化完成，共注册 {_gardenDictionary.Count} 个GardenSO。");
    }

    public void GetAllGardens(System.Action<List<ScriptableObject>> callback)
    {
        // Passes a new list built from allGardens, so it includes gardens skipped for a missing or
        // duplicate ID, and the caller can change the list without changing the field.
        callback?.Invoke(new List<ScriptableObject>(allGardens));
    }


    /// <summary>
    /// [核心API] 根据ID快速获取一个GardenSO。
    /// 未来所有需要“通过ID获取SO”的地方都应调用此方法。
    /// </summary>
    /// <param name="id">温室的唯一ID。</param>
    /// <param name="genericCallback">找到时传入对应的GardenSO；否则传入null。</param>
    public void GetGardenByID(string id, System.Action<ScriptableObject> genericCallback)
    {
        // An unknown id still invokes the callback, passing null, so callers must check for null.
        if (_gardenDictionary.TryGetValue(id, out GardenSO garden))
        {
            genericCallback?.Invoke(garden);
        }
        else
        {
            genericCallback?.Invoke(null);
        }
    }
}
