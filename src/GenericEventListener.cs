/*
 * Answers data requests raised on DataEventChannel by routing them to the mushroom, garden or
 * ornament ScriptableObject registry. The registry is chosen from the prefix of the ID or list
 * name. Handlers are attached in OnEnable and detached in OnDisable, and results go back through
 * the caller's callback instead of being returned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GenericEventListener : MonoBehaviour
{
    [SerializeField] private MushRoomSORegistry _mushRoomSORegistry;
    [SerializeField] private GardenSORegistry _gardenSORegistry;
    [SerializeField] private OrnamentSORegistry _ornamentSORegistry;

    private void OnEnable()
    {
        MonoSingleton<DataEventChannel>.Instance.OnIDEventRaised += HandleGenericRequest;
        MonoSingleton<DataEventChannel>.Instance.OnRarityEventRaised += HandleRarityRequest;
        MonoSingleton<DataEventChannel>.Instance.OnRarityEventRaisedRandomAll += HandleMushroomRarityRequest;
        MonoSingleton<DataEventChannel>.Instance.OnAllSOEventRaised += HandleListSORequest;
    }

    private void OnDisable()
    {
        // The channel singleton may already be gone when this component is disabled; in that case
        // unsubscribing is skipped.
        if (MonoSingleton<DataEventChannel>.Instance)
        {
            MonoSingleton<DataEventChannel>.Instance.OnIDEventRaised -= HandleGenericRequest;
            MonoSingleton<DataEventChannel>.Instance.OnRarityEventRaised -= HandleRarityRequest;
            MonoSingleton<DataEventChannel>.Instance.OnRarityEventRaisedRandomAll -= HandleMushroomRarityRequest;
            MonoSingleton<DataEventChannel>.Instance.OnAllSOEventRaised -= HandleListSORequest;
        }
    }

    private void HandleGenericRequest(string objectId, Action<ScriptableObject> callback)
    {
        // IDs need the full prefix including the underscore, for example "MUSHROOM_01". If the
        // matching registry field is unassigned, the ?. skips the lookup and the callback is never
        // called.
        if (objectId.StartsWith("MUSHROOM_"))
        {
            _mushRoomSORegistry?.GetMushroomByID(objectId, callback);
        }
        else if (objectId.StartsWith("GARDEN_"))
        {
            _gardenSORegistry?.GetGardenByID(objectId, callback);
        }
        else if (objectId.StartsWith("ORNAMENT_"))
        {
            _ornamentSORegistry?.GetOrnamentByID(objectId, callback);
        }
        else
        {
            Debug.LogWarning("No registry found for ID: " + objectId);
            // IDs with an unknown prefix answer the callback with null.
            callback?.Invoke(null);
        }
    }

    private void HandleRarityRequest(MushRoomRarity rarity, Action<ScriptableObject> callback)
    {
        _mushRoomSORegistry.GetRandomMushroomByRarity(rarity, callback);
    }

    private void HandleMushroomRarityRequest(MushRoomRarity rarity, Action<ScriptableObject> callback)
    {
        _mushRoomSORegistry.GetRandomMushroomRarity(rarity, callback);
    }

    private void HandleListSORequest(string listName, Action<List<ScriptableObject>> callback)
    {
        // List names match on the bare prefix, so any name starting with MUSHROOM, GARDEN or
        // ORNAMENT is accepted. An unmatched name only logs a warning, and the callback is not
        // called.
        if (listName.StartsWith("MUSHROOM"))
        {
            _mushRoomSORegistry.GetAllMushrooms(callback);
        }
        else if (listName.StartsWith("GARDEN"))
        {
            _gardenSORegistry.GetAllGardens(callback);
        }
        else if (listName.StartsWith("ORNAMENT"))
        {
            _ornamentSORegistry.GetAllOrnaments(callback);
        }
        else
        {
            Debug.LogWarning("No registry found for listName: " + listName);
        }
    }
}
