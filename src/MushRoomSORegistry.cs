/*
 * Indexes mushroom assets two ways when the asset is enabled: by objectID for direct lookup, and
 * by rarity for random selection. The random and list queries also filter by DLC ownership through
 * GameManager, so their results depend on purchase state at call time. All queries report through
 * callbacks that match DataEventChannel's delegates. A random query that finds nothing eligible
 * returns without calling its callback, so callers cannot expect a reply.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptObject/Events/MushRoomSORegistry")]
public class MushRoomSORegistry : ScriptableObject
{
    // 所有蘑菇的初始白名单
    public List<MushRoomSO> allMushrooms;
    // 核心数据结构：ID到蘑菇数据的字典
    private Dictionary<string, MushRoomSO> _mushroomDictionary;
    
    // 根据稀有度分类的缓存
    private Dictionary<MushRoomRarity, List<MushRoomSO>> _mushroomsByRarity;

    // 在游戏开始时自动初始化
    void OnEnable()
    {
        // Rebuilds both indexes from the serialized list on every enable.
        Initialize(allMushrooms);
    }

    
    /// <summary>
    /// 初始化注册表。应该在游戏开始时调用此方法。
    /// 通常由一个GameManager或DataManager类在启动时调用。
    /// </summary>
    /// <param name="allMushrooms">包含所有玩家可解锁/购买的MushroomSO资源列表。</param>
    public void Initialize(List<MushRoomSO> allMushrooms)
    {
        // 初始化主字典和按稀有度分类的字典
        _mushroomDictionary = new Dictionary<string, MushRoomSO>();
        // Both indexes are created anew, so calling Initialize again drops everything registered
        // before.
        _mushroomsByRarity = new Dictionary<MushRoomRarity, List<MushRoomSO>>();
        
        // 初始化稀有度缓存列表
        foreach (MushRoomRarity rarity in System.Enum.GetValues(typeof(MushRoomRarity)))
        {
            // Every enum value gets an empty list up front, so the Add below never misses a bucket
            // for a defined rarity, and lookups by rarity always find a list.
            _mushroomsByRarity[rarity] = new List<MushRoomSO>();
        }

        // 遍历传入的列表，同时填充两个数据结构
        foreach (var mushroom in allMushrooms)
        {
            // 1. 填充主字典 (ID -> MushroomSO)
            string mushroomID = mushroom.objectID;
            // The rarity bucket is filled before the ID check, so mushrooms with no ID, or with a
            // duplicate ID, still take part in random picks.
            _mushroomsByRarity[mushroom.rarity].Add(mushroom);
            if (string.IsNullOrEmpty(mushroomID))
            {
                // 处理没有ID的蘑菇数据
                Debug.LogWarning("发现一个MushRoomSO的ObjectID为空或Null，已跳过。名称: " + mushroom.name);
                continue; // 跳过此项，防止 KeyNotFoundException
            }

            // The first asset with a given ID wins, and later ones are reachable only through
            // rarity or GetAllMushrooms.
            if (!_mushroomDictionary.ContainsKey(mushroomID))
            {
                _mushroomDictionary[mushroomID] = mushroom;
            }
            
        }
        
        Debug.Log($"MushRoomSORegistry初始化完成，共注册 {_mushroomDictionary.Count} 个MushRoomSO。");
    }

    /// <summary>
    /// [核心API] 根据ID快速获取一个MushroomSO。
    /// 未来所有需要“通过ID获取SO”的地方都应调用此方法。
    /// </summary>
    /// <param name="id">蘑菇的唯一ID。</param>
    /// <param name="genericCallback">找到时传入对应的MushroomSO；否则传入null。</param>
    public void GetMushroomByID(string id, System.Action<ScriptableObject> genericCallback)
    {
        // A missing id invokes the callback with null.
        if (_mushroomDictionary.TryGetValue(id, out MushRoomSO mushroom))
        {
            genericCallback?.Invoke(mushroom);
        }
        else
        {
            genericCallback?.Invoke(null);
        }
    }
    
    /// <summary>
    /// [核心API] 根据稀有度获取一个随机MushroomSO。
    /// </summary>
    /// <param name="targetRarity">目标稀有度。</param>
    /// <param name="genericCallback">传入随机选出的MushroomSO。</param>
    public void GetRandomMushroomByRarity(MushRoomRarity targetRarity, System.Action<ScriptableObject> genericCallback)
    {
        // 检查注册表是否已初始化
        if (_mushroomsByRarity == null)
        {
            // Only logs, and the callback is never invoked on this path.
            Debug.LogError("Registry not initialized. Call Initialize() first.");
        }
        else if (_mushroomsByRarity.TryGetValue(targetRarity, out List<MushRoomSO> list))
        {
            if (list.Count == 0)
            {
                // An empty bucket returns without invoking the callback.
                return;
            }
            List<MushRoomSO> targetList = new List<MushRoomSO>();
            foreach (var mushRoomSO in list)
            {
                // Keeps non-empty cards that are either base content or in a DLC the player owns.
                if (mushRoomSO.isEmpty == false && (mushRoomSO.dlcGroup == DLCGroup.None ||
                                                    MonoSingleton<GameManager>.Instance.CheckIsBoughtDLC(mushRoomSO.dlcGroup)))
                {
                    targetList.Add(mushRoomSO);
                }
            }
            if (targetList.Count == 0)
            {
                // When the filter removes everything, the callback is likewise never invoked.
                return;
            }
            // The integer Random.Range excludes the maximum, so with 3 eligible mushrooms the
            // index is 0, 1 or 2, each equally likely.
            int randomIndex = Random.Range(0, targetList.Count);
            genericCallback?.Invoke(targetList[randomIndex]);
        }
    }
    
    /// <summary>
    /// [核心API] 获取按稀有度分类的随机MushroomSO。
    /// 未来所有需要“获取随机蘑菇”的地方都应调用此方法。
    /// </summary>
    /// <param name="targetRarity">目标稀有度。</param>
    /// <param name="genericCallback">传入随机选出的MushroomSO。</param>
    public void GetRandomMushroomRarity(MushRoomRarity targetRarity, System.Action<ScriptableObject> genericCallback)
    {
        // 检查注册表是否已初始化
        if (_mushroomsByRarity == null)
        {
            Debug.LogError("Registry not initialized. Call Initialize() first.");
        }
        else if (_mushroomsByRarity.TryGetValue(targetRarity, out List<MushRoomSO> list))
        {
            if (list.Count == 0)
            {
                return;
            }
            List<MushRoomSO> targetList = new List<MushRoomSO>();
            foreach (var mushRoomSO in list)
            {
                if (mushRoomSO.isEmpty == false && (mushRoomSO.dlcGroup == DLCGroup.None ||
                                                    MonoSingleton<GameManager>.Instance.CheckIsBoughtDLC(mushRoomSO.dlcGroup)))
                {
                    targetList.Add(mushRoomSO);
                }
            }
            if (targetList.Count == 0)
            {
                return;
            }
            int randomIndex = Random.Range(0, targetList.Count);
            genericCallback?.Invoke(targetList[randomIndex]);
        }
    }
    
    /// <summary>
    /// [核心API] 获取所有的MushroomSO。
    /// </summary>
    /// <param name="callback">所有蘑菇</param>
    public void GetAllMushrooms(System.Action<List<ScriptableObject>> callback)
    {
        List<ScriptableObject> mushroomList = new List<ScriptableObject>();
        // Reads the serialized list rather than the indexes, so it includes empty cards and assets
        // with missing or duplicate IDs, leaving out only mushrooms from DLCs that are not owned.
        foreach (var mushRoomSO in allMushrooms)
        {
            if (mushRoomSO.dlcGroup == DLCGroup.None || MonoSingleton<GameManager>.Instance.CheckIsBoughtDLC(mushRoomSO.dlcGroup))
            {
                mushroomList.Add(mushRoomSO);
            }
        }
        // Always invokes the callback, possibly with an empty list.
        callback?.Invoke(mushroomList);
    }
}
