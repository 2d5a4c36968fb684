/*
 * Builds an id-to-OrnamentSO lookup from the serialized list when the asset is enabled and returns
 * results through callbacks, passing null for an unknown id. GetAllOrnaments reads the raw list
 * rather than the lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptObject/Events/OrnamentSORegistry")]
public class OrnamentSORegistry : ScriptableObject
{
    // 存储OrnamentSO的字典，以ObjectID为键
    private Dictionary<string, OrnamentSO> _ornamentDictionary;

    public List<OrnamentSO> allOrnamentSOs = new List<OrnamentSO>();


    // 初始化字典
    private void OnEnable()
    {
        // 遍历所有OrnamentSO资源，添加到字典中
        Initialize(allOrnamentSOs);
    }

    public void Initialize(List<OrnamentSO> allOrnaments)
    {
        // The dictionary is rebuilt from scratch on every call.
        _ornamentDictionary = new Dictionary<string, OrnamentSO>();
        foreach (var ornament in allOrnaments)
        {
            string id = ornament.objectID;
            // Ornaments with a null or empty id are skipped with a warning.
            if (string.IsNullOrEmpty(id))
            {
                Debug.LogWarning("发现一个OrnamentSO的ObjectID为空或Null，已跳过。名称: " + ornament.name);
                continue;
            }

            // For duplicate ids, the first ornament in the list wins.
            if (!_ornamentDictionary.ContainsKey(id))
            {
                _ornamentDictionary[id] = ornament;
            }
        }

        Debug.Log($"OrnamentSORegistry初始化完成，共注册 {_ornamentDictionary.Count} 个OrnamentSO。");
    }
    
    // 根据ID获取OrnamentSO
    public void GetOrnamentByID(string id, Action<ScriptableObject> genericCallback)
    {
        // Needs Initialize to have run, which OnEnable does.
        if (_ornamentDictionary.TryGetValue(id, out var ornamentSO))
        {
            genericCallback?.Invoke(ornamentSO);
        }
        else
        {
            genericCallback?.Invoke(null);
        }
    }

    // 获取所有OrnamentSO
    public void GetAllOrnaments(Action<List<ScriptableObject>> callback)
    {
        // Passes a copy of the list, which also includes ornaments skipped from the lookup.
        callback?.Invoke(new List<ScriptableObject>(allOrnamentSOs));
    }
}
