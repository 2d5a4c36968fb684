using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 3: a new game, save and load, autosave and backups, the backup list, coins and the log
/// zip, played through the typed commands.
/// </summary>
public class CoreTests : GameTest
{
    private const string Box = "Game/Canvas/GameUI";
    private const string Page = Box + "/SettingPage";
    private const string Backups = Page + "/BackupList";

    /// <summary>The debug chord: 300 coins for each frame it is held.</summary>
    private const string Coins300 = "key LeftAlt+LeftControl+LeftShift+M+CapsLock";

    private static GameData Save => SaveManager.Instance.gameData;

    private static int Coins => GameManager.Instance.coins;

    /// <summary>The balance the wood box shows.</summary>
    private static string CoinText => GameManager.Instance.transform.parent.Find("Canvas/GameUI/CoinNums").GetComponent<TMPro.TMP_Text>().text;

    /// <summary>The coins in the save file on disk.</summary>
    private static int SavedCoins => JsonConvert.DeserializeObject<GameData>(File.ReadAllText(SaveManager.CurrentSavePath)).currentCoins;

    /// <summary>The growth of the garden's mushrooms together.</summary>
    private static float Growth => Garden.Instance.currentMushrooms.Sum(m => m.currentGrowth);

    private void OpenSettings() => Do("click Game/World/Garden/WoodBox", "wait 0.5", "click " + Box + "/Setting", "wait 0.5");

    /// <summary>The mushrooms and ornaments of the garden, by name and x, y.</summary>
    private string GardenObjects() =>
        string.Join("\n", Regex.Matches(Do("ls Game/World/Garden"), @"(MushRoom_\d+|ORNAMENT_\w+\(Clone\)) \(([-\d.]+), ([-\d.]+)")
            .Cast<Match>().Select(m => m.Groups[1].Value + " " + m.Groups[2].Value + " " + m.Groups[3].Value).OrderBy(s => s));

    [Fact]
    public void ANewGameStartsWith200CoinsTheStarterGardenAndTheWelcome()
    {
        Assert.True(GameManager.Instance.isNewGame);
        Assert.Equal("200", CoinText);
        Assert.Equal(200, Save.totalCoinsCollectedNew);
        Assert.Contains("MushRoom_", GardenObjects());
        string welcome = Do("ls Game/Canvas/Announcement");
        Assert.Contains("text=\"" + GameManager.Instance.localizationMgr.GetLocalization(60) + "\"", welcome);
        Assert.Contains("Content (960, 540): text=\"<#E45A3F>* </color>", welcome);
        Assert.Equal(Application.version, Save.gameVersion);
    }

    [Fact]
    public void CoinsGardenMushroomsOrnamentsAndSettingsComeBackOnTheNextStart()
    {
        Do(Coins300, "wait 5");
        string garden = GardenObjects();
        OpenSettings();
        Do("set " + Page + "/OnTop on", "set " + Page + "/Language 1");
        float growth = Growth;

        Restart();
        Assert.False(GameManager.Instance.isNewGame);
        Assert.Equal(growth, Growth, 0.1f);
        Assert.Equal(500, Coins);
        Assert.Equal("GARDEN_1", Save.currentGarden);
        Assert.Equal(garden, GardenObjects());
        Assert.True(Save.settingData.isTop);
        Assert.Equal(Z.Core.Localization.LocalizationManager.ELanguageType.ChineseSimplified,
            GameManager.Instance.localizationMgr.CurrentLanguage);

        // The settings page's "quit and save" writes the garden and quits.
        Do(Coins300);
        OpenSettings();
        Do("click " + Page + "/QUIT_AND_SAVE");
        Assert.Equal(800, SavedCoins);
        Start();
        Assert.Equal(800, Coins);
        Assert.Equal(garden, GardenObjects());

        // A save whose garden list lacks its current garden starts that garden afresh.
        Do("quit");
        var saved = JsonConvert.DeserializeObject<GameData>(File.ReadAllText(SaveManager.CurrentSavePath));
        saved.GardenDataDic.Clear();
        File.WriteAllText(SaveManager.CurrentSavePath, JsonConvert.SerializeObject(saved));
        Start();
        Assert.Equal(10, Garden.Instance.maxMushroom);
        Assert.Empty(Save.GardenDataDic["GARDEN_1"].currentMushrooms);
    }

    [Fact]
    public void TheGameSavesEverySaveTimeAndBacksUpEveryHour()
    {
        // No wild mounds (each saves the garden at once); the new game's first mounds are out by 130 s.
        OpenSettings();
        Do("set " + Page + "/StopGenerrateMud on", "click " + Box + "/Close", "wait 130");
        int saved = SavedCoins;
        Do(Coins300, "wait 466");
        Assert.Equal(saved, SavedCoins);
        Do("wait 6");
        Assert.InRange(SavedCoins, saved + 300, Coins);
        Assert.Empty(StorageSystem.GetAvailableBackups());

        Do("wait 2980");
        Assert.Empty(StorageSystem.GetAvailableBackups());
        Do("wait 20");
        // At 3600 s the save file (of the last autosave) is copied.
        var backup = JsonConvert.DeserializeObject<GameData>(File.ReadAllText(Assert.Single(StorageSystem.GetAvailableBackups())));
        Assert.Equal("GARDEN_1", backup.currentGarden);
        Assert.InRange(backup.currentCoins, saved + 300, Coins);
    }

    [Fact]
    public void TheBackupListRestoresTheChosenBackupAndQuitsAndTheNextStartLoadsIt()
    {
        // Each quit through the settings page leaves a backup: one with 500 coins, then one with 800.
        Do(Coins300);
        OpenSettings();
        Do("click " + Page + "/QUIT");
        Start();
        Do(Coins300);
        OpenSettings();
        Do("click " + Page + "/QUIT_AND_SAVE");
        Start();
        Assert.Equal(2, StorageSystem.GetAvailableBackups().Length);

        OpenSettings();
        string list = Do("click " + Page + "/SaveBackupList", "wait 0.1", "ls " + Backups);
        Assert.Contains("FileName (960, 540): text=\"SaveBack1 ", list);
        Assert.Contains("FileName (960, 540): text=\"SaveBack2 ", list);
        Assert.DoesNotContain("Backup2 (", list);

        // While the list is open nothing is saved; closed with the box, the autosave runs again.
        GameManager.Instance.saveTime = 1f;
        Do(Coins300, "wait 2");
        Assert.Equal(800, SavedCoins);
        Do("click " + Box + "/Close", "wait 2");
        Assert.Equal(1100, SavedCoins);

        // The older backup (500 coins) is restored over the save, and the game quits.
        OpenSettings();
        Do("click " + Backups + "/Content/Backup1/SaveBackup");
        Assert.Equal(500, SavedCoins);
        Start();
        Assert.Equal(500, Coins);
    }

    [Fact]
    public void TheDebugChordAddsCoinsAndBuyingTakesThemOrPointsAtTheBalance()
    {
        Do(Coins300, Coins300);
        Assert.Equal(800, Coins);
        Assert.Equal("800", CoinText);
        Assert.Equal(800, Save.totalCoinsCollectedNew);

        // A price equal to the balance is paid; spending leaves the collected total alone.
        Assert.True(GameManager.Instance.BuyItem(800));
        Assert.Equal(0, Save.currentCoins);
        Assert.Equal(800, Save.totalCoinsCollectedNew);
        Assert.Equal("0", CoinText);
    }

    [Fact]
    public void GetLogZipsThePersistentDataWithTheSystemInfo()
    {
        string zip = Path.Combine(Application.persistentDataPath, "Log.zip");
        OpenSettings();
        // Clicks in the first 5 s (and within 5 s of the last) are ignored.
        Do("click " + Page + "/GetLogButton");
        Thread.Sleep(1000);
        Assert.False(File.Exists(zip));

        Do("wait 5", "click " + Page + "/GetLogButton");
        var clock = Stopwatch.StartNew();
        while (!File.Exists(zip) && clock.ElapsedMilliseconds < 20000) Thread.Sleep(100);
        Do("wait 0.1");
        // The zip names its files in plain text; the log it holds has the machine's line.
        string names = System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(zip));
        Assert.StartsWith("PK", names);
        Assert.Contains("Log.txt", names);
        Assert.DoesNotContain("Log.zip", names);
        Assert.Contains(Application.productName + " " + Application.version + ", OS:",
            File.ReadAllText(Path.Combine(Application.persistentDataPath, "Log.txt")));
    }
}
