/*
 * Drives the framework's pages through typed commands and reads the resulting TMP texts straight
 * from the scene with Part, comparing them with LocalizationManager lookups. Drawn counts the item
 * lines that the ls command prints, and Entries asks DataEventChannel how many entries a list has,
 * so the two can be compared. Language tests change the setting or the thread's UI culture and
 * then restart on the same or a deleted save. The last two tests call PriorityQueue and PoolBase
 * directly, without commands.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using TMPro;
using UnityEngine;
using Xunit;
using Z.Core.Localization;
using Z.UI;

/// <summary>
/// Issue 4: the maker's framework. Pages find their parts by name (Z.UI.UIReferenceComponent),
/// lists draw an item per entry (Z.UI.ListView), texts come from the localization table in the
/// chosen language (Z.Core.Localization, Z.Data). Then the shared object pool and priority queue.
/// </summary>
public class FrameworkTests : GameTest
{
    private const string Box = "Game/Canvas/GameUI";
    private const string Page = Box + "/SettingPage";
    /// <summary>
    /// Cards and Detail end in a slash, so item names are appended to them directly.
    /// </summary>
    private const string Cards = Box + "/MushroomsPage/mushroomList/Content/";
    private const string Detail = Box + "/ShoppingPage/OrnamentShop/Detail/";

    /// <summary>
    /// Root stands in for the "Game/" segment of the typed paths; Part strips that prefix and
    /// resolves the rest with Transform.Find below Root, so a missing part fails with a null
    /// reference.
    /// </summary>
    private static Transform Root => GameManager.Instance.transform.parent;
    private static T Part<T>(string path) where T : Component => Root.Find(path.Substring("Game/".Length)).GetComponent<T>();
    private static string TextOf(string path) => Part<TMP_Text>(path).text;
    private static LocalizationManager Texts => GameManager.Instance.localizationMgr;
    /// <summary>
    /// A single CJK unified ideograph anywhere in the text is enough to count it as Chinese.
    /// </summary>
    private static bool IsChinese(string text) => Regex.IsMatch(text, @"\p{IsCJKUnifiedIdeographs}");

    private void Open(string tab) => Do("click Game/World/Garden/WoodBox", "wait 0.5", "click " + Box + "/" + tab, "wait 0.5");

    /// <summary>How many entries the data channel holds for a list ("GARDEN", "MUSHROOM", "ORNAMENT").</summary>
    private static int Entries(string list)
    {
        // The -1 remains if the callback never runs, which makes any comparison with a real count
        // fail; the count is read right after Raise_All_SO returns.
        int count = -1;
        DataEventChannel.Instance.Raise_All_SO(list, all => count = all.Count);
        return count;
    }

    /// <summary>
    /// Counts output lines that start, after indentation, with the item name, digits and " (", e.g.
    /// "  Card12 (" counts for "Card"; the item name goes into the pattern unescaped.
    /// </summary>
    private static int Drawn(string output, string item) =>
        output.Split('\n').Count(line => Regex.IsMatch(line, @"^\s*" + item + @"\d+ \("));

    [Fact]
    public void EveryPageFindsItsPartsByNameAndShowsTheTableTexts()
    {
        // The announcement greeting must equal table id 60 in the current language.
        Assert.Equal(Texts.GetLocalization(60), TextOf("Game/Canvas/Announcement/Hello"));
        Do("click Game/Canvas/Announcement/Close");
        Open("MushroomList");
        Do("click " + Cards + "Card4/MushRoomCard", "click " + Box + "/Gardens", "click " + Box + "/Shopping",
            "set " + Box + "/ShoppingPage/OrnamentListToogle on", "click " + Box + "/ShoppingPage/OrnamentShop/OrnamentList/Content/Ornament0/Ornament",
            "click " + Box + "/Setting");
        // Each settings sub-page is opened in turn, so every page's part lookups run before the
        // log is checked.
        foreach (var button in new[] { "WeatherButton", "MusicButton", "AnimalButton", "SaveBackupList", "GuideButton", "DevelopmentButton" })
            Do("click " + Page + "/" + button, "wait 0.2");
        Do("click Game/Canvas/Credits/Credits3", "wait 0.5", "rclick Game/World/Garden/MushRoom_001", "wait 0.2");

        // "below it" is the error GetUI logs for a missing part, so no page may have failed any
        // lookup.
        Assert.DoesNotContain("below it", Log.ToString());
        Assert.Equal("Green Moss", TextOf("Game/Canvas/MushroomInfoPage/Name"));
        Assert.False(string.IsNullOrEmpty(TextOf("Game/Canvas/MushroomInfoPage/Info")));
        Assert.Equal("Fence", TextOf(Detail + "OrnamentName"));
        Assert.StartsWith("A wooden fence", TextOf(Detail + "OrnamentDescription"));
        Assert.Equal(Texts.GetLocalization(304), TextOf("Game/Canvas/CreditsThanksPage/Title"));
    }

    [Fact]
    public void AnotherLanguageChangesTheShownTextsAtOnceAndIsUsedOnTheNextStart()
    {
        Open("MushroomList");
        Do("click " + Cards + "Card4/MushRoomCard", "click " + Box + "/Shopping", "set " + Box + "/ShoppingPage/OrnamentListToogle on",
            "click " + Box + "/ShoppingPage/OrnamentShop/OrnamentList/Content/Ornament0/Ornament", "click " + Box + "/Setting");
        string[] shown = { Cards + "Card4/Tip/MushroomName", Detail + "OrnamentName", Detail + "OrnamentDescription",
            "Game/Canvas/MushroomInfoPage/Name", "Game/Canvas/MushroomInfoPage/Info" };
        // A fresh game shows none of these texts in Chinese.
        Assert.DoesNotContain(shown, path => IsChinese(TextOf(path)));

        // Language index 1 switches the already-open texts to Chinese at once and records
        // ChineseSimplified in the save's settings.
        Do("set " + Page + "/Language 1");
        foreach (var path in shown) Assert.True(IsChinese(TextOf(path)), path + ": " + TextOf(path));
        Assert.Equal(LocalizationManager.ELanguageType.ChineseSimplified, SaveManager.Instance.gameData.settingData.language);

        // After Restart, the saved language is loaded, and newly drawn cards use it too.
        Restart();
        Assert.Equal(LocalizationManager.ELanguageType.ChineseSimplified, Texts.CurrentLanguage);
        Open("MushroomList");
        Assert.True(IsChinese(TextOf(Cards + "Card4/Tip/MushroomName")));
    }

    [Fact]
    public void ANewGameTakesTheSystemsLanguageWhenTheTableHasIt()
    {
        // The test thread's default culture leads to English for a new game.
        Assert.Equal(LocalizationManager.ELanguageType.English, Texts.CurrentLanguage);
        // The thread's culture outlives the test, so it is restored in finally even when an
        // assertion fails.
        var culture = Thread.CurrentThread.CurrentUICulture;
        try
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
            Do("quit");
            // Deleting the save makes the next Start a new game, which picks its language from the
            // current UI culture.
            File.Delete(SaveManager.CurrentSavePath);
            Start();
            Assert.True(GameManager.Instance.isNewGame);
            Assert.Equal(LocalizationManager.ELanguageType.ChineseSimplified, Texts.CurrentLanguage);
            Assert.True(IsChinese(TextOf("Game/Canvas/Announcement/Hello")));

            // A language the table lacks falls back to English.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
            Do("quit");
            File.Delete(SaveManager.CurrentSavePath);
            Start();
            Assert.Equal(LocalizationManager.ELanguageType.English, Texts.CurrentLanguage);
        }
        finally
        {
            Thread.CurrentThread.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void ListsDrawOneItemPerEntryAndRedrawWhenTheirEntriesChange()
    {
        Open("Gardens");
        // The garden list draws one item more than the gardens owned, but never more than the
        // entries, e.g. 1 owned with 5 entries gives 2, and 5 owned with 5 entries gives 5.
        int gardens = Mathf.Min(SaveManager.Instance.gameData.GardenDataDic.Count + 1, Entries("GARDEN"));
        Assert.Equal(gardens, Drawn(Do("ls " + Box + "/GardensPage/GardenList/Content"), "Garden"));
        Do("click " + Box + "/MushroomList");
        Assert.Equal(Entries("MUSHROOM"), Drawn(Do("ls " + Box + "/MushroomsPage/mushroomList/Content"), "Card"));
        Do("click " + Box + "/Shopping", "set " + Box + "/ShoppingPage/OrnamentListToogle on");
        Assert.Equal(Entries("ORNAMENT"), Drawn(Do("ls " + Box + "/ShoppingPage/OrnamentShop/OrnamentList/Content"), "Ornament"));
        Do("click " + Box + "/Setting", "click " + Page + "/DevelopmentButton", "click Game/Canvas/Credits/Credits3", "wait 0.5");
        // The credits thanks page draws three Name items.
        Assert.Equal(3, Drawn(Do("ls Game/Canvas/CreditsThanksPage"), "Name"));

        // The backup list: none, then two, then (one deleted) one; the spare item is hidden, not left showing.
        Open("Setting");
        // A new HOME has no backups, so nothing is drawn.
        Assert.Equal(0, Drawn(Do("click " + Page + "/SaveBackupList", "wait 0.1", "ls " + Page + "/BackupList"), "Backup"));
        Do("click " + Page + "/SaveBackupList");
        // The data is saved first, then backed up twice; the short sleep keeps the two BackupFile
        // calls apart in time, and the next assertion expects two entries.
        SaveManager.Instance.SaveData();
        SaveManager.BackupFile();
        Thread.Sleep(5);
        SaveManager.BackupFile();
        Assert.Equal(2, Drawn(Do("click " + Page + "/SaveBackupList", "wait 0.1", "ls " + Page + "/BackupList"), "Backup"));
        Do("click " + Page + "/SaveBackupList");
        // Deleting the first available backup leaves one; it is drawn as SaveBack1.
        File.Delete(StorageSystem.GetAvailableBackups()[0]);
        string one = Do("click " + Page + "/SaveBackupList", "wait 0.1", "ls " + Page + "/BackupList");
        Assert.Equal(1, Drawn(one, "Backup"));
        Assert.Contains("SaveBack1 ", one);

        // RefreshList draws at once, with every item handed to the renderer.
        var drawn = new List<int>();
        var list = Part<ListView>(Page + "/BackupList");
        // The listener records each index handed to the renderer; right after RefreshList returns,
        // only index 0 is present, for the single backup.
        list.onItemRender.AddListener((i, item) => drawn.Add(i));
        list.RefreshList();
        Assert.Equal(new[] { 0 }, drawn);
    }

    [Fact]
    public void AnUnknownIdGivesAnEmptyTextAndAnUnknownPartNameNothing()
    {
        // An id missing from the table gives an empty string and logs a warning naming the
        // language and the id.
        Assert.Equal("", Texts.GetLocalization(4242424));
        Assert.Contains("Warning: No English text for id 4242424", Log.ToString());

        var page = Part<UIReferenceComponent>(Page);
        // A part is found by its full name or its base name, and only when it holds that component.
        Assert.NotNull(page.GetUI<UnityEngine.UI.Button>("QUIT_Button"));
        Assert.Same(page.GetUI<UnityEngine.UI.Button>("QUIT_Button"), page.GetUI<UnityEngine.UI.Button>("QUIT"));
        Assert.Null(page.GetUI<UnityEngine.UI.Slider>("QUIT_Slider"));
        Assert.Null(page.GetUI<UnityEngine.UI.Button>("Nothing_Button"));
        Assert.Contains("Error: SettingPage: no Nothing_Button below it", Log.ToString());
        // The page's own object is not one of its parts.
        Assert.Null(page.GetUI<UIReferenceComponent>("SettingPage_UIReferenceComponent"));
    }

    [Fact]
    public void AQueueWithDuplicatesStillHoldsAnElementWhileACopyOfItRemains()
    {
        // With duplicates allowed, "a" is held twice, at priorities 1 and 3.
        var queue = new PriorityQueue<string, int>(allowDuplicates: true);
        queue.Enqueue("a", 1);
        queue.Enqueue("b", 2);
        queue.Enqueue("a", 3);
        queue.Enqueue("c", 4);
        // Dequeue removes only the priority-1 copy; the priority-3 copy keeps Contains true.
        Assert.Equal("a", queue.Dequeue());
        Assert.True(queue.Contains("a"));
        // Moving the remaining "a" to priority 0 gives a 0, b 2, c 4, so the queue enumerates in
        // that order.
        queue.UpdatePriority("a", 0);
        Assert.Equal(new[] { "a", "b", "c" }, queue);
    }

    [Fact]
    public void AFullPoolOnAParentSharedWithAnotherObjectHandsOutItsOwnObjectAgain()
    {
        var shared = new GameObject("Shared");
        new GameObject("Other").transform.SetParent(shared.transform);
        // The pool's parent also holds an unrelated child named Other, which is not one of the
        // pool's objects.
        var pool = new PoolBase<Coin>(CoinPool.Instance.coinPrefab, 0, 2, shared.transform);
        Coin coin = pool.GetObject(Vector3.zero);
        // The second GetObject hands back the same coin, and only one object counts as active.
        Assert.Same(coin, pool.GetObject(Vector3.zero));
        Assert.Equal(1, pool.ActiveCount);
    }
}
