/*
 * Event hub on a singleton: callers raise a request with a key and a callback, and whichever
 * listener is subscribed answers by invoking that callback. Most Raise methods log a warning when
 * nothing is subscribed, but Raise_All_SO silently does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataEventChannel: MonoSingleton<DataEventChannel>
{
    /// <summary>
    /// Each delegate carries the caller's callback so that a listener can deliver its result
    /// without the channel knowing the listener's type.
    /// </summary>
    public Action<string, Action<ScriptableObject>> OnIDEventRaised;
    public Action<MushRoomRarity, Action<ScriptableObject>> OnRarityEventRaised;
    public Action<MushRoomRarity, Action<ScriptableObject>> OnRarityEventRaisedRandomAll;
    public Action<string,Action<List<ScriptableObject>>> OnAllSOEventRaised;
    // 对外公开的调用方法
    public void Raise_ID(string id, Action<ScriptableObject> callback)
    {
        // 检查是否有任何监听器
        if (OnIDEventRaised != null)
        {
            OnIDEventRaised.Invoke(id, callback);
        }
        else
        {
            // 如果没有监听器，这是一个友好的提示，可以帮助调试
            Debug.LogWarning($"A request ID '{id}' was raised, but nothing listens.");
        }
    }

    public void Raise_Rarity(MushRoomRarity rarity, Action<ScriptableObject> callback)
    {
         if (OnRarityEventRaised != null)
        {
            OnRarityEventRaised.Invoke(rarity, callback);
        }
        else
        {
            // 如果没有监听器，这是一个友好的提示，可以帮助调试
            Debug.LogWarning($"A request ID '{rarity}' was raised, but nothing listens.");
        }
    }
    
    public void Raise_Rarity_RandomAll(MushRoomRarity rarity, Action<ScriptableObject> callback)
    {
        if (OnRarityEventRaisedRandomAll != null)
        {
            OnRarityEventRaisedRandomAll.Invoke(rarity, callback);
        }
        else
        {
            // 如果没有监听器，这是一个友好的提示，可以帮助调试
            Debug.LogWarning($"A request ID '{rarity}' was raised, but nothing listens.");
        }
    }

    /// <summary>
    /// Unlike the other raises, this one gives no warning and never calls the callback when no
    /// listener exists.
    /// </summary>
    public void Raise_All_SO(string id, Action<List<ScriptableObject>> callback)
    {
        OnAllSOEventRaised?.Invoke(id, callback);
    }
}
