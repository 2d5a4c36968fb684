using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Owns the save: reads GameData from a JSON file under persistentDataPath in Start (after every
/// Awake has subscribed) and raises OnDataLoaded; writes it on SaveData and at quit. A missing file
/// gives an empty GameData (no currentGarden), which GameManager treats as a new game. Backups are
/// timestamped copies beside the file.
/// </summary>
public class SaveManager : MonoSingleton<SaveManager>
{
    private const string SaveFileName = "GameData.json";
    internal const string BackupExtension = ".bak";

    /// <summary>Null until Start has loaded it.</summary>
    [HideInInspector] public GameData gameData;

    public event Action<GameData> OnDataLoaded;

    private bool _autoSaveEnabled = true;

    public static string CurrentSavePath => Path.Combine(Application.persistentDataPath, SaveFileName);

    private void Start()
    {
        gameData = File.Exists(CurrentSavePath)
            ? JsonConvert.DeserializeObject<GameData>(File.ReadAllText(CurrentSavePath))
            : null;
        gameData ??= new GameData();
        OnDataLoaded?.Invoke(gameData);
    }

    /// <summary>
    /// Writes gameData to the save file. Skipped while saving is switched off (the backup list is
    /// open), so a restored backup is not overwritten before the game quits.
    /// </summary>
    public void SaveData()
    {
        if (!_autoSaveEnabled || gameData == null) return;
        File.WriteAllText(CurrentSavePath, JsonConvert.SerializeObject(gameData, Formatting.Indented));
    }

    public void SetAutoSaveEnabled(bool enabled)
    {
        _autoSaveEnabled = enabled;
    }

    /// <summary>
    /// Copies the save file to "GameData.json.yyyyMMdd_HHmmss_fff.bak" beside it. Does nothing
    /// before the first save.
    /// </summary>
    public static void BackupFile()
    {
        if (!File.Exists(CurrentSavePath)) return;
        File.Copy(CurrentSavePath, CurrentSavePath + "." + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + BackupExtension, true);
    }

    private void OnApplicationQuit()
    {
        MonoSingleton<Garden>.Instance.SaveCurrentMushroomsAll();
        SaveData();
    }
}
