/*
 * Drives the running game through text commands passed to Do (clicks, holds, key chords, waits, ls
 * listings) and checks the visible UI text together with the live objects and save data behind it.
 * Most tests first open the wood box on one of its pages with Open, then act and assert on
 * GameManager, Garden and SaveManager state. Restart or Start loads again from the save, so a test
 * can check that a change survives a load. The path constants build UI paths under
 * Game/Canvas/GameUI, and Part drops the leading "Game/" to find a component below the game's root
 * transform. Several tests overwrite live fields (timer tables, check times, the save file) so
 * that slow effects show within seconds.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Issue 7: the garden list, day and night, the scenes, the settings page, the camera and the cursor,
/// played from a new game through the typed commands.
/// </summary>
public class SettingsTests : GameTest
{
    private const string Box = "Game/Canvas/GameUI";
    private const string List = Box + "/GardensPage";
    /// <summary>
    /// A row is addressed by appending its index: Row + "0" is the first garden's row and Row + "1"
    /// the next one, which holds the buy button until garden 2 is bought.
    /// </summary>
    private const string Row = List + "/GardenList/Content/Garden";
    private const string Page = Box + "/SettingPage";
    private const string Garden2 = "GARDEN_2";

    /// <summary>The debug chord: 300 coins for each frame it is held.</summary>
    private const string Coins300 = "key LeftAlt+LeftControl+LeftShift+M+CapsLock";

    /// <summary>
    /// The parent of the GameManager object is the root that the "Game" prefix names, so Part cuts
    /// "Game/" (5 characters) and searches the rest of the path below it; "Game/Canvas" becomes
    /// "Canvas".
    /// </summary>
    private static Transform Root => GameManager.Instance.transform.parent;
    private static T Part<T>(string path) where T : Component => Root.Find(path.Substring("Game/".Length)).GetComponent<T>();
    /// <summary>
    /// The in-memory GameData, so assertions on it see changes right away without reading the save
    /// file.
    /// </summary>
    private static GameData Save => SaveManager.Instance.gameData;
    private static SettingData Settings => Save.settingData;

    /// <summary>Opens the wood box on one of its pages (Gardens, Setting...).</summary>
    private string Open(string tab) =>
        Do("click Game/World/Garden/WoodBox", "wait 0.5", "click " + Box + "/" + tab, "wait 0.5", "ls " + Box + "/" + tab + "Page");

    private void BuyAndEnterGarden2() =>
        Do(Coins300, "click " + Row + "1/BuyGardenButton", "click " + Row + "1/BoughtGarden/EnterGarden", "wait 2");

    [Fact]
    public void GardenListShowsTheOwnedGardenAndABuySlotBuysOneAndEntersIt()
    {
        string list = Open("Gardens");
        Assert.Contains("GardenName_Temp (960, 540): text=\"Garden 1\"", list);
        Assert.Contains("LocationGardenImage", list);
        // The buy slot shows the 300-coin price of the next garden.
        Assert.Contains("Price (960, 540): text=\"300\"", list);

        // 200 coins do not buy a 300-coin garden.
        Do("click " + Row + "1/BuyGardenButton");
        // With only 200 coins the click leaves the garden dictionary without a GARDEN_2 entry.
        Assert.False(Save.GardenDataDic.ContainsKey(Garden2));

        BuyAndEnterGarden2();
        Assert.Equal(200, GameManager.Instance.coins);
        Assert.Equal(Garden2, Save.currentGarden);
        Assert.Empty(Garden.Instance.currentMushrooms);
        // Garden 1's three mushrooms stay in its save entry while the live garden, now garden 2,
        // holds none.
        Assert.Equal(3, Save.GardenDataDic["GARDEN_1"].currentMushrooms.Count);
        string world = Do("ls Game/World/Garden");
        Assert.DoesNotContain("ORNAMENT_Fence", world);
        Assert.Contains("LakePlants(Clone)", world);

        // Entering row 0 again rebuilds garden 1 from its save entry: its three mushrooms and its
        // fence come back.
        Do("click " + Row + "0/BoughtGarden/EnterGarden", "wait 2");
        Assert.Equal("GARDEN_1", Save.currentGarden);
        Assert.Equal(3, Garden.Instance.currentMushrooms.Count);
        Assert.Contains("ORNAMENT_Fence(Clone)", Do("ls Game/World/Garden"));
    }

    [Fact]
    public void AnotherGardensStoredCoinsAreCollectedFromTheList()
    {
        Open("Gardens");
        // The two grown starter mushrooms store a coin each 10 s into the garden's total.
        Do("wait 21");
        // coinsSum is a float; the list and the collected amount use its whole part, so 2.x stored
        // shows and pays 2.
        float stored = Save.GardenDataDic["GARDEN_1"].coinsSum;
        Assert.True(stored >= 2, "stored " + stored);
        BuyAndEnterGarden2();
        Assert.Contains($"coinsNum (960, 540): text=\"{(int)stored}\"", Do("ls " + Row + "0"));

        // Garden 1's coins are collected from its row while the player stands in garden 2.
        Do("click " + Row + "0/BoughtGarden/OtherGarden/GardenCoins");
        Assert.Equal(200 + (int)stored, GameManager.Instance.coins);
        // Collecting clears both the garden's total and every one of its mushrooms' own coin
        // counts.
        Assert.Equal(0, Save.GardenDataDic["GARDEN_1"].coinsSum);
        Assert.All(Save.GardenDataDic["GARDEN_1"].currentMushrooms.Values, m => Assert.Equal(0, m.currentCoins));
        Assert.Contains("coinsNum (960, 540): text=\"0\"", Do("ls " + Row + "0"));
    }

    [Fact]
    public void AGardenOffTheScreenEarnsInTheListAndTheTimeClosedCountsAtTheOfflineScale()
    {
        // Garden 2 gets a mature mushroom from the catalogue (placed at -4, -2) and is left for garden 1.
        Save.LibraryMushroomDataDic["MUSHROOM_Level3_30"].nums = 1;
        Open("Gardens");
        BuyAndEnterGarden2();
        // Opens the mushroom list, picks card 4's placement, drops the mushroom at screen (560,
        // 340) with a click, then moves the pointer away so the next clicks don't land on it.
        Do("click " + Box + "/MushroomList", "click " + Box + "/MushroomsPage/mushroomList/Content/Card4/Info",
            "mouse 560 340", "wait 0.1", "click", "mouse 100 1000");
        Open("Gardens");
        Do("click " + Row + "0/BoughtGarden/EnterGarden", "wait 2");

        // 100 s later by the save's clock the next count (each 10 s of play) stores 10 coins there
        // (one per 10 s); garden 1's mushrooms are live and left to run themselves.
        Save.GardenDataDic[Garden2].currentMushrooms.Values.Single().lastCheckTime -= 100 * TimeSpan.TicksPerSecond;
        var live = Save.GardenDataDic["GARDEN_1"].currentMushrooms.Values;
        foreach (var mushroom in live) mushroom.lastCheckTime = 0;
        Do("wait 11");
        // Row 1 is now garden 2: 100 s at one coin per 10 s gives the 10 shown.
        Assert.Contains("coinsNum (960, 540): text=\"10\"", Do("ls " + Row + "1"));
        Assert.All(live, m => Assert.Equal(0, m.lastCheckTime));

        // Closed 610 s with no coins stored: at the start that time counts at offlineScale (0.2): 12.2
        // coins for the mature one (of 15), the seedling's 5 (full) and its growth full, so it grows up.
        Do("quit");
        // The quit writes the save, which is then read, edited and written back before Start loads
        // it; the edits would be lost if Start ran first.
        var save = JsonConvert.DeserializeObject<GameData>(File.ReadAllText(SaveManager.CurrentSavePath));
        save.GardenDataDic["GARDEN_1"].coinsSum = 0;
        foreach (var mushroom in save.GardenDataDic["GARDEN_1"].currentMushrooms.Values)
        {
            mushroom.currentCoins = 0;
            // 610 s at the offline scale of 0.2 counts as 122 s, which at one coin per 10 s makes
            // 12.2 coins for the mature mushroom.
            mushroom.lastCheckTime = DateTime.UtcNow.Ticks - 610 * TimeSpan.TicksPerSecond;
        }
        File.WriteAllText(SaveManager.CurrentSavePath, JsonConvert.SerializeObject(save));
        Start();
        Do("wait 0.1");
        // MushRoom_002 is the mature one, shown with 12 whole coins of the 12.2.
        Assert.Equal(12, Garden.Instance.currentMushrooms.Single(m => m.name == "MushRoom_002")._currentCoin);
        // MushRoom_003 was the seedling; with its growth full it has moved on to Sapling.
        Assert.Equal(MushroomGrowthType.Sapling, Garden.Instance.currentMushrooms.Single(m => m.name == "MushRoom_003").growthType);
        // 12.2 from the mature one plus the seedling's 5 is 17.2; the range allows float rounding.
        Assert.InRange(Save.GardenDataDic["GARDEN_1"].coinsSum, 17.1f, 17.3f);
    }

    [Fact]
    public void ALongPressUpgradesTheCapacityOnceEvenAfterALoadUntilMax()
    {
        Open("Gardens");
        // Three presses raise 200 to 1100 and the first upgrade costs 300, leaving 800; the limit
        // becomes 15, shown as 3/15 with the three starter mushrooms.
        Do(Coins300, Coins300, Coins300, "hold " + List + "/UpgradeGardenBtn 1.5");
        Assert.Equal(800, GameManager.Instance.coins);
        Assert.Equal(15, Garden.Instance.maxMushroom);
        Assert.Contains("text=\"3/15\"", Do("ls " + Box + "/MushroomNums"));

        // After a load the press is still charged once (it used to be bound again on each load).
        Restart();
        // The same hold after a load must be charged just once.
        Open("Gardens");
        Do("hold " + List + "/UpgradeGardenBtn 1.5");
        // 800 − 200: the second upgrade costs 600.
        Assert.Equal(200, GameManager.Instance.coins);
        Assert.Equal(2, Save.GardenDataDic["GARDEN_1"].level);
        string page = Do("ls " + List);
        Assert.Contains("currentMaxMushroom (960, 540): text=\"20\"", page);
        // Level 2 is the last: the limit reads 20 and the button shows MAX.
        Assert.Contains("text=\"MAX\"", page);

        // 200 + 300 = 500 is kept, since a hold at MAX charges nothing and leaves the level at 2.
        Do(Coins300, "hold " + List + "/UpgradeGardenBtn 1.5");
        Assert.Equal(500, GameManager.Instance.coins);
        Assert.Equal(2, Save.GardenDataDic["GARDEN_1"].level);
    }

    [Fact]
    public void AGardensEditedNameIsKept()
    {
        Open("Gardens");
        string name = Row + "0/BoughtGarden/GardenName";
        // Read-only until its edit button (shown under the pointer) is pressed.
        Assert.Contains("not interactable", Do("set " + name + " My Meadow"));
        // Hovering shows the ChangeName button; the first click makes the field editable and the
        // second, after typing, stores the name in the save.
        Do("hover " + name, "click " + name + "/ChangeName", "set " + name + " My Meadow", "click " + name + "/ChangeName");
        Assert.Equal("My Meadow", Save.GardenDataDic["GARDEN_1"].gardenName);

        Restart();
        // After the load the stored name is shown and the field is read-only again.
        Assert.Contains("GardenName (960, 540): input=\"My Meadow\" interactable=false", Open("Gardens"));
    }

    [Fact]
    public void TheDayNightButtonFadesToNightAndLightsTheMushroomsAndItIsSaved()
    {
        Open("Setting");
        var lit = Garden.Instance.currentMushrooms.Find(m => m.name == "MushRoom_002");
        lit.mushRoomSO.mushroomAttributeTypes |= MushroomAttributeTypes.Light;

        Do("click " + Page + "/TimeChangeButton", "wait 1");
        Assert.True(Garden.Instance.isChangingTime);
        // One second into the fade, the change flag is set and the mask's red channel is between
        // its day and night values.
        Assert.InRange(Garden.Instance.gardenMaskColor.r, 0.46f, 0.99f);
        Assert.Contains("image=Night", Do("ls " + Page + "/TimeChangeImage"));

        Do("wait 5");
        Assert.False(Garden.Instance.isChangingTime);
        Assert.True(Garden.Instance.IsAtNight());
        // Six seconds in, the fade is over and the volume's post exposure sits near −0.5, the
        // night value.
        Assert.InRange(Garden.Instance.gvController.PostExposure, -0.5f, -0.45f);
        // ls marks disabled objects "(off)"; the mushroom's Light child must be on.
        Assert.DoesNotContain("(off)", Do("ls Game/World/Garden/ORNAMENT_Fence(Clone)/Mushrooms/MushRoom_002/Light"));

        Restart();
        Assert.True(Garden.Instance.IsAtNight());
        Assert.Contains("image=Night", Open("Setting"));
    }

    [Fact]
    public void TheAutoTimerChangesTheTimeByItselfAndItsStepIsSaved()
    {
        Open("Setting");
        // A new game starts the timer on its first step; this page offers a 3-second one.
        Part<SettingPage>(Page).timeTimes = new[] { 0f, 0.05f };
        Do("click " + Page + "/TimeChangeTimeIncreaseButton");
        Assert.False(Garden.Instance.isAutoTimeOpen);
        // After one click the timer is off and its text reads 0.
        Assert.Contains("text=\"0\"", Do("ls " + Page + "/TimeChangeTimeText"));

        // The second click selects the 0.05 entry, and 3.5 s is enough for one change to night.
        Do("click " + Page + "/TimeChangeTimeIncreaseButton", "wait 3.5");
        Assert.True(Garden.Instance.IsAtNight());
        Assert.Equal(1, Settings.autoTimeIndex);

        Restart();
        Assert.True(Garden.Instance.isAutoTimeOpen);
        Assert.Equal(300f, Garden.Instance.autoTimeChangeTime);
    }

    [Fact]
    public void ChangingTheSceneSwapsGrassPlantsAndWallpaperAndEachGardenKeepsItsOwn()
    {
        Open("Setting");
        // The scene change takes about a second; the listing must then have forest grass and
        // plants and no meadow parts.
        Do("click " + Page + "/ChangeSceneButton", "wait 1.5");
        string garden = Do("ls Game/World/Garden");
        Assert.Contains("ForestBackGrass2", garden);
        Assert.DoesNotContain("Meadow", garden);
        Assert.Contains("ForestPlants(Clone)", garden);
        // The wallpaper renderer is looked up even when inactive (the true argument) and must show
        // the forest day sprite.
        Assert.Equal("ForestDayWallpaper", Root.Find("World/Garden/Wallpaper").GetComponentInChildren<SpriteRenderer>(true).sprite.name);
        // The scene index is stored on the garden's own save entry, not in the shared settings.
        Assert.Equal(1, Save.GardenDataDic["GARDEN_1"].sceneIndex);

        // The second garden starts on its own first scene; going back restores the first's.
        Do("click " + Box + "/Gardens");
        BuyAndEnterGarden2();
        // A newly bought garden starts on its own lake scene, whatever garden 1 uses.
        Assert.Contains("LakeFrontGrass2", Do("ls Game/World/Garden"));
        Do("click " + Row + "0/BoughtGarden/EnterGarden", "wait 2");
        Assert.Contains("ForestPlants(Clone)", Do("ls Game/World/Garden"));

        Restart();
        Assert.Contains("ForestPlants(Clone)", Do("ls Game/World/Garden"));
        Open("Setting");
        Do("click " + Page + "/ChangeSceneButton", "wait 1.5");
        // One more change after the load moves on from forest to the meadow scene.
        Assert.Contains("MeadowPlants(Clone)", Do("ls Game/World/Garden"));
    }

    [Fact]
    public void TheAutoSceneTimerChangesTheSceneByItself()
    {
        Open("Setting");
        // As in the auto timer test, entry 0 means off and entry 1 is the short 0.05 interval.
        Part<SettingPage>(Page).sceneTimes = new[] { 0f, 0.05f };
        Do("click " + Page + "/AutoChangeSceneButton");
        // The first click turns the scene timer off; the second selects the short interval, which
        // changes the scene within 3.5 s.
        Assert.False(Garden.Instance.isAutoSceneOpen);
        Do("click " + Page + "/AutoChangeSceneButton", "wait 3.5");
        Assert.Contains("ForestPlants(Clone)", Do("ls Game/World/Garden"));
        Assert.Equal(1, Settings.autoSceneIndex);
    }

    [Fact]
    public void EverySettingIsRestoredOnTheNextStart()
    {
        Open("Setting");
        // Up twice and Down once leave the taskbar offset at 1; one ScaleUpBtn click raises the
        // canvas scale from 1 to 2; the toggles, slider and dropdown are set directly.
        Do("set " + Page + "/OnTop on", "click " + Page + "/Button2", "click " + Page + "/Up", "click " + Page + "/Up",
            "click " + Page + "/Down", "click " + Page + "/ScaleUpBtn", "set " + Page + "/StopGenerrateMud on",
            "set " + Page + "/StopScrollScene on", "set " + Page + "/ShowTaskbarIconToggle off", "set " + Page + "/LoopBgm off",
            "set " + Page + "/BGM 2", "set " + Page + "/Language 1", "click " + Page + "/NextBgm");
        // Audio sources are listed under Game/Late; NextBgm has moved to Track2.
        Assert.Contains("audio=Track2 playing", Do("ls Game/Late"));
        // With the loop toggle off the music plays through the playlist instead of one track.
        Assert.Equal(AudioManager.BgmLoopMode.PlaylistLoop, AudioManager.Instance.bgmLoopMode);
        // Turning on StopScrollScene turns camera edge scrolling off at once.
        Assert.False(Part<CameraController>("Game/MainCamera").edgeScrollingEnabled);

        Restart();
        // Gives the loaded settings half a second to reach the UI before it is read.
        Do("wait 0.5");
        Assert.True(Settings.isTop);
        Assert.True(Part<Toggle>(Page + "/OnTop").isOn);
        Assert.Equal(2, CameraController.currentPxScale);
        Assert.Equal(1, Part<ScreenBoundCollider>("Game/World/ScreenBound").taskbarInfoOffset);
        Assert.Equal(2f, Part<CanvasScaler>("Game/Canvas").scaleFactor);
        Assert.True(Garden.Instance.stopGenerateMud);
        Assert.False(Part<CameraController>("Game/MainCamera").edgeScrollingEnabled);
        Assert.False(Part<Toggle>(Page + "/ShowTaskbarIconToggle").isOn);
        Assert.False(Part<Toggle>(Page + "/LoopBgm").isOn);
        Assert.Equal(AudioManager.BgmLoopMode.PlaylistLoop, AudioManager.Instance.bgmLoopMode);
        // The slider value is compared to 3 decimal places.
        Assert.Equal(2f, Part<Slider>(Page + "/BGM").value, 3);
        Assert.Equal(1, Part<TMP_Dropdown>(Page + "/Language").value);
    }

    [Fact]
    public void TheUiScaleAndTheTaskbarOffsetKeepTheirRange()
    {
        Open("Setting");
        // From 1, three clicks reach 4 and the last two are refused, so the scale stays at 4.
        for (int i = 0; i < 5; i++) Do("click " + Page + "/ScaleUpBtn");
        Assert.Equal(4f, Settings.canvasScaleFactor);
        for (int i = 0; i < 5; i++) Do("click " + Page + "/ScaleDownBtn");
        // The same holds downwards: five clicks from 4 stop at 1.
        Assert.Equal(1f, Settings.canvasScaleFactor);

        Do("click " + Page + "/Down");
        // Reset brings the offset back to 0 after Down moved it.
        Do("click " + Page + "/Reset");
        Assert.Equal(0, Settings.taskbarInfoOffset);
    }

    [Fact]
    public void ThePanelButtonsOpenTheirPanelsAndQuitSaves()
    {
        Open("Setting");
        Do("click " + Page + "/WeatherButton", "click " + Page + "/MusicButton", "click " + Page + "/AnimalButton",
            "click " + Page + "/SaveBackupList");
        string canvas = Do("ls Game/Canvas");
        foreach (var panel in new[] { "WeatherPanel", "WhiteNoise", "AnimalPanel" })
            Assert.Contains("\n  " + panel + " (", canvas);
        Assert.Contains("\n  BackupList (", Do("ls " + Page));
        // The backup list holds the saves while it is open; its button closes it again.
        Do("click " + Page + "/SaveBackupList", "click " + Page + "/TimeChangeButton", "wait 3");
        Assert.DoesNotContain("\n  BackupList (", Do("ls " + Page));

        Do("click " + Page + "/DevelopmentButton");
        Assert.Contains("\n  Credits (", Do("ls Game/Canvas"));
        // Opening the credits leaves the wood box inactive.
        Assert.Contains("(inactive)", Do("ls " + Box));

        Open("Setting");
        Do("click " + Page + "/QUIT");
        Start();
        Assert.True(Garden.Instance.IsAtNight());
    }

    [Fact]
    public void TheCameraScrollsAtTheBottomCornersPansOnARightDragAndZoomsWithTheWheel()
    {
        var camera = Part<Camera>("Game/MainCamera");
        // At 1x the garden fills the screen: nothing to scroll to.
        Do("mouse 1915 10", "wait 1");
        // The pointer sits in the bottom-right corner for a second, yet at 1x the camera stays at
        // x = 0.
        Assert.Equal(0f, camera.transform.position.x);

        // The wheel over the garden zooms 2x and 4x (no further) and back, centred on the mouse.
        Do("hover Game/World/Garden/WoodBox", "scroll 1", "wait 0.1", "hover Game/World/Garden/WoodBox", "scroll 1", "wait 0.1",
            "hover Game/World/Garden/WoodBox", "scroll 1", "wait 0.1");
        // Three scroll steps over the wood box stop at 4x; the scale is saved as scaleSize.
        Assert.Equal(4, CameraController.currentPxScale);
        Assert.Equal(4, Settings.scaleSize);
        // The orthographic size halves with each doubling: 2.7 at 2x, 1.35 at 4x.
        Assert.Equal(1.35f, camera.orthographicSize, 3);
        Do("hover Game/World/Garden/WoodBox", "scroll -1", "wait 0.1");
        Assert.Equal(2, CameraController.currentPxScale);
        Assert.Equal(2.7f, camera.orthographicSize, 3);
        // The pixel-perfect reference width follows the scale: 1920 / 2 = 960.
        Assert.Equal(960, Part<PixelPerfectCamera>("Game/MainCamera").refResolutionX);
        Assert.Equal(0f, camera.transform.position.x, 3);

        // A right-drag on empty ground pans against the mouse: 200 px at 2x is 2 units.
        Do("rdrag Game/World/Garden/GroundBack 200 0", "wait 0.1");
        // Dragging right by 200 px moves the camera left, to x = −2.
        Assert.Equal(-2f, camera.transform.position.x, 3);
        // Half the garden's width (9.6) minus half the view's (4.8): the camera stops at 4.8.
        Do("mouse 1915 10", "wait 3");
        Assert.Equal(4.8f, camera.transform.position.x, 3);
        // The stored offset only has to lie near the 4.8 limit, between 4.8 and 5.
        Assert.InRange(Settings.GamePosXOffset, 4.8f, 5f);
        Do("mouse 5 10", "wait 3");
        Assert.Equal(-4.8f, camera.transform.position.x, 3);

        Restart();
        Do("wait 0.5");
        Assert.Equal(2, CameraController.currentPxScale);
        // After the load the 2x scale and its 2.7 size are back.
        Assert.Equal(2.7f, Part<Camera>("Game/MainCamera").orthographicSize, 3);
    }

    [Fact]
    public void TheSceneScaleFollowsTheWindowWidthUpAndBackDown()
    {
        // Twice the scene's width (3840 px) doubles the scene and the shared scale; back, both are 1.
        Screen.SetResolution(7680, 1080, false);
        Do("wait 0.1");
        Assert.Equal(2f, GameObjectScaleControl.CurrentScale);
        Screen.SetResolution(1920, 1080, false);
        Do("wait 0.1");
        // At 1920 px wide the garden's scale goes back to one on every axis.
        Assert.Equal(Vector3.one, Part<GameObjectScaleControl>("Game/World/Garden").transform.localScale);
        Assert.Equal(1f, GameObjectScaleControl.CurrentScale);
    }

    [Fact]
    public void TheCursorShowsTheUiAndPressedCursorsOverTheUiAndTheDefaultElsewhere()
    {
        Open("Gardens");
        // ls prints the current cursor's name; over the button it is the UI cursor.
        Assert.Contains("cursor: Cursor_UI (", Do("hover " + List + "/UpgradeGardenBtn", "ls"));

        // Reads the static, non-public texture field of Cursor by reflection, so GetValue gets
        // null as its target.
        var cursor = typeof(Cursor).GetField("texture", BindingFlags.NonPublic | BindingFlags.Static);
        string pressed = null;
        // The listener saves the texture name at the moment the long press fires, while the button
        // is still held.
        Part<LongPressButton>(List + "/UpgradeGardenBtn").onLongPress.AddListener(_ => pressed = ((Texture2D)cursor.GetValue(null)).name);
        Do("hold " + List + "/UpgradeGardenBtn 0.5");
        Assert.Equal("Cursor_UIDown", pressed);
        // Once released, the cursor goes back to Cursor_UI because the pointer is still over the
        // button.
        Assert.Contains("cursor: Cursor_UI (", Do("ls"));

        // Away from the UI, ls reports the default cursor with the pointer's position.
        Assert.Contains("cursor: default (300, 900)", Do("mouse 300 900", "ls"));
    }
}
