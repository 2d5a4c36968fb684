using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Small storage helpers: typed PlayerPrefs access (saved at once), the save backups beside the
/// save file, and the log zip of the persistent data folder.
/// </summary>
public static class StorageSystem
{
    private const string LogZipFileName = "Log.zip";

    public static void SaveIntToPlayerPrefs(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    public static int LoadIntFromPlayerPrefs(string key)
    {
        return PlayerPrefs.GetInt(key, 0);
    }

    public static void SaveFloatToPlayerPrefs(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
        PlayerPrefs.Save();
    }

    /// <summary>Bools are stored as the ints 1 and 0.</summary>
    public static void SaveBoolToPlayerPrefs(bool value, string key)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static bool LoadBoolFromPlayerPrefs(string key)
    {
        return PlayerPrefs.GetInt(key, 0) == 1;
    }

    public static void DeleteKeyFromPlayerPrefs(string key)
    {
        PlayerPrefs.DeleteKey(key);
        PlayerPrefs.Save();
    }

    /// <summary>Paths of the backups made by SaveManager.BackupFile, newest first.</summary>
    public static string[] GetAvailableBackups()
    {
        string savePath = SaveManager.CurrentSavePath;
        return Directory.GetFiles(Path.GetDirectoryName(savePath),
                Path.GetFileName(savePath) + ".*" + SaveManager.BackupExtension)
            .OrderByDescending(path => path, StringComparer.Ordinal)
            .ToArray();
    }

    /// <summary>
    /// Copies a backup over the save file. Returns false when the backup is gone or cannot be
    /// copied; the save file is then unchanged.
    /// </summary>
    public static bool RestoreFromBackup(string backupFilePath, string savePath)
    {
        if (!File.Exists(backupFilePath)) return false;
        try
        {
            File.Copy(backupFilePath, savePath, true);
            return true;
        }
        catch (IOException e)
        {
            Debug.LogError("Restore failed: " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// Zips every file of the persistent data folder (save, backups, log) into Log.zip in that
    /// folder, off the main thread. onCompleted gets the zip's path, or null when it failed.
    /// </summary>
    public static async void CompressPersistentDataToLogZipAsync(Action<string> onCompleted)
    {
        string folder = Application.persistentDataPath;
        string zipPath = Path.Combine(folder, LogZipFileName);
        bool done = await Task.Run(() =>
        {
            try
            {
                string tempPath = zipPath + ".tmp";
                using (var archive = new ZipArchive(File.Create(tempPath), ZipArchiveMode.Create))
                {
                    foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                    {
                        if (file == zipPath || file == tempPath) continue;
                        var entry = archive.CreateEntry(file.Substring(folder.Length + 1).Replace('\\', '/'));
                        using (var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        using (var target = entry.Open())
                        {
                            source.CopyTo(target);
                        }
                    }
                }

                File.Delete(zipPath);
                File.Move(tempPath, zipPath);
                return true;
            }
            catch (IOException e)
            {
                Debug.LogError("Log zip failed: " + e.Message);
                return false;
            }
        });
        onCompleted?.Invoke(done ? zipPath : null);
    }
}
