/*
 * Lists save backups in a ListView and restores the chosen one over the current save, then quits
 * the game. Each enable re-reads the backup paths into a cached list that row rendering indexes
 * into. Autosave is switched off while the list is enabled and back on when it is disabled, in
 * both cases only if a SaveManager instance exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Z.UI;

public class SaveBackupList : MonoBehaviour
{
    [SerializeField]
    ListView listView;

    readonly List<string> backupFilePaths = new List<string>();

    void Awake()
    {
        listView.onItemRender.AddListener(OnItemRender);
    }

    void OnEnable()
    {
        RefreshBackupList();

        if (MonoSingleton<SaveManager>.HasInstance)
        {
            MonoSingleton<SaveManager>.Instance.SetAutoSaveEnabled(false);
        }
    }

    void OnDisable()
    {
        if (MonoSingleton<SaveManager>.HasInstance)
        {
            MonoSingleton<SaveManager>.Instance.SetAutoSaveEnabled(true);
        }
    }

    void RefreshBackupList()
    {
        backupFilePaths.Clear();
        backupFilePaths.AddRange(StorageSystem.GetAvailableBackups());

        listView.numItems = (uint)backupFilePaths.Count;
    }

    void OnItemRender(int index, UIReferenceComponent uiReferenceComponent)
    {
        Button restoreButton = uiReferenceComponent.GetUI<Button>("SaveBackup_Button");
        TextMeshProUGUI fileNameText = uiReferenceComponent.GetUI<TextMeshProUGUI>("FileName_TextMeshProUGUI");

        // Rows are reused, so an index outside the cached list, or a file deleted since the
        // refresh, clears the label and the old listener and disables the button.
        if (index < 0 || index >= backupFilePaths.Count)
        {
            fileNameText.text = string.Empty;
            restoreButton.onClick.RemoveAllListeners();
            restoreButton.interactable = false;
            return;
        }

        string backupFilePath = backupFilePaths[index];
        FileInfo backupFileInfo = new FileInfo(backupFilePath);
        if (!backupFileInfo.Exists)
        {
            fileNameText.text = string.Empty;
            restoreButton.onClick.RemoveAllListeners();
            restoreButton.interactable = false;
            return;
        }

        // Labels count from one, so index 0 renders as "SaveBack1" followed by the file's write
        // time and size.
        fileNameText.text = $"SaveBack{index + 1} {backupFileInfo.LastWriteTime:yyyy-MM-dd HH:mm:ss} {FormatFileSize(backupFileInfo.Length)}";
        restoreButton.interactable = true;
        restoreButton.onClick.RemoveAllListeners();
        // The lambda captures this row's path, so each button restores the file that was shown
        // when the row rendered.
        restoreButton.onClick.AddListener(() => RestoreBackup(backupFilePath));
    }

    void RestoreBackup(string backupFilePath)
    {
        // If the restore fails, the game keeps running; only a successful restore quits.
        if (!StorageSystem.RestoreFromBackup(backupFilePath, SaveManager.CurrentSavePath))
        {
            return;
        }

        QuitGame();
    }

    static string FormatFileSize(long bytes)
    {
        // Uses 1024-based units with up to two decimals: 1536 bytes gives "1.5 KB", 2097152 gives
        // "2 MB" and 500 gives "500 B".
        if (bytes >= 1048576)
        {
            return $"{bytes / 1048576f:0.##} MB";
        }

        if (bytes >= 1024)
        {
            return $"{bytes / 1024f:0.##} KB";
        }

        return $"{bytes} B";
    }

    static void QuitGame()
    {
        Application.Quit();
    }
}
