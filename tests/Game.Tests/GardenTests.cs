using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The garden and its mushrooms (issue 5): mounds, growth and coins, watering, the status bar,
/// dragging, the catalogue, collect mode, click effects, the crowding letter and the debug chord.
/// </summary>
public class GardenTests : GameTest
{
    private static Garden Garden => MonoSingleton<Garden>.Instance;
    private static GameData Data => MonoSingleton<SaveManager>.Instance.gameData;
    private static GardenData CurrentGarden => Data.GardenDataDic[Data.currentGarden];

    private static MushRoom Mushroom(string name) => Garden.currentMushrooms.Single(m => m.name == name);

    /// <summary>Mouse position (screen pixels) of a world point.</summary>
    private static string MouseAt(float x, float y)
    {
        var screen = MonoSingleton<GameManager>.Instance.mainCamera.WorldToScreenPoint(new Vector3(x, y, 0f));
        return FormattableString.Invariant($"mouse {screen.x} {screen.y}");
    }

    /// <summary>Adds mushrooms to the saved garden and starts again, so they load (x along the ground).</summary>
    private string[] Plant(MushroomGrowthType growth, params (string id, float x)[] mushrooms)
    {
        var guids = mushrooms.Select(m =>
        {
            var guid = Guid.NewGuid().ToString();
            CurrentGarden.currentMushrooms[guid] = new MushRoomData(m.id, 0, m.x, 0.34f, 0f, 0f, 60f, 0f, growth);
            return guid;
        }).ToArray();
        Restart();
        return guids.Select(g => Garden.currentMushrooms.Single(m => m.guid == g).name).ToArray();
    }

    /// <summary>The start of a localized text, as ls shows it (long texts are cut).</summary>
    private static string Text(uint id)
    {
        var text = MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization(id);
        return text.Substring(0, Math.Min(30, text.Length));
    }

    /// <summary>Every mound roll of the garden's timer succeeds (a rate of 0.1 or more always passes).</summary>
    private static void SureMounds() =>
        MonoSingleton<DataEventChannel>.Instance.Raise_ID("GARDEN_1", so => ((GardenSO)so).generateMushroomRate = 0.1f);

    [Fact]
    public void MoundsAppearOnTheTimerAndAClickBreaksOneIntoASeedling()
    {
        SureMounds();
        Do("wait 9");
        Assert.Equal(3, Garden.currentMushroom);
        Do("wait 2");
        Assert.Equal(4, Garden.currentMushroom);
        Assert.Equal(MushroomGrowthType.Mound, Garden.currentMushrooms.Last().growthType);
        Assert.Contains("animator isMoundFind", Do("ls " + PathOf(Garden.currentMushrooms.Last()) + "/Icon"));
        Do("rclick Game/World/Garden/Ground");
        Assert.Equal(4, Garden.currentMushroom);
        Do("wait 10");
        Assert.Equal(5, Garden.currentMushroom);

        // Each click may arm the mound (the fifth surely does); the click after that opens it.
        var mound = Mushroom("MushRoom_001");
        for (int i = 0; i < 6 && mound.growthType == MushroomGrowthType.Mound; i++) Do("click " + PathOf(mound));

        Assert.Equal(MushroomGrowthType.Seedling, mound.growthType);
        Assert.Contains("sprite=MUSHROOM_Level4_7_0", Do("ls " + PathOf(mound)));
        Assert.Equal(MushroomGrowthType.Seedling, CurrentGarden.currentMushrooms[mound.guid].growthType);
    }

    [Fact]
    public void WhenNoSpotIsFreeTheMoundTimerShowsTheNoSpaceTip()
    {
        // The ground line shrunk to the starter mound's place: no spot is free.
        SureMounds();
        Garden.transform.Find("Ground").GetComponent<EdgeCollider2D>().points =
            new[] { new Vector2(-1.6f, 0.34f), new Vector2(-1.4f, 0.34f) };

        Do("wait 11");

        Assert.Equal(3, Garden.currentMushroom);
        Assert.Contains(Text(78), Do("ls Game/Canvas/Tips/T"));
    }

    /// <summary>Faster growth and coins for one mushroom kind (its data; the garden reads it each frame).</summary>
    private static void Speed(MushRoom mushroom, float growthPerSecond, float coinInterval)
    {
        foreach (var level in mushroom.mushRoomSO.mushroomPerLevels)
        {
            level.growthUpPerSecond = growthPerSecond;
            level.generateCoinInterval = coinInterval;
        }
    }

    [Fact]
    public void MushroomsDrinkGrowToMatureAndStoreCoinsThatAClickReleasesAndTheBalanceTakesOnce()
    {
        var mushroom = Mushroom(Plant(MushroomGrowthType.Seedling, ("MUSHROOM_Level1_1", -4f))[0]);
        Speed(mushroom, 25f, 0.5f);
        // The status bar shows the mature one picked last: the seedling picked before it growing leaves its bar alone.
        Do("rclick " + PathOf(mushroom), "rclick " + PathOf(Mushroom("MushRoom_002")));

        Do("wait 4.5");
        Assert.Equal(MushroomGrowthType.Sapling, mushroom.growthType);
        Assert.True(MonoSingleton<StatusBar>.Instance.transform.Find("bigMushroomImage").GetComponent<UnityEngine.UI.Image>().enabled);
        Assert.InRange(mushroom.currentWater, 59.5f, 59.9f);
        Do("wait 4.5");
        Assert.Equal(MushroomGrowthType.Mature, mushroom.growthType);
        Assert.Contains("sprite=MUSHROOM_Level1_1_2", Do("ls " + PathOf(mushroom)));
        Assert.Equal(MushroomGrowthType.Mature, CurrentGarden.currentMushrooms[mushroom.guid].growthType);
        // A kind first grown to maturity is new in the catalogue: the wood box says so and opens on it.
        Assert.True(Data.LibraryMushroomDataDic["MUSHROOM_Level1_1"].isUnLocked);
        Do("click Game/World/Garden/WoodBox/BoxNew", "wait 0.1");
        Assert.Contains("MushroomsPage (", Do("ls Game/Canvas/GameUI"));
        Assert.Contains("text=\"" + Text(1001) + "\"", Do("ls " + Cards + "Card0"));
        Do("click Game/Canvas/GameUI/Close");

        // Full store (15 for a mature one), then no more coins come by themselves.
        Do("wait 8");
        Speed(mushroom, 25f, 1000f);
        Assert.Equal(15, mushroom._currentCoin);
        for (int i = 0; i < 12 && Garden.currentCoins.Count > 0; i++) Do("wait 1");
        int coins = MonoSingleton<GameManager>.Instance.coins;

        Do("click " + PathOf(mushroom));
        Assert.Equal(0, mushroom._currentCoin);
        Assert.NotEmpty(Garden.currentCoins);
        // Those the mouse passes (after their first second) are collected at once; the rest after 10 s.
        var coin = Garden.currentCoins.Last();
        Do("mouse 100 1000", "wait 1.2");
        Assert.Equal(coins, MonoSingleton<GameManager>.Instance.coins);
        Do("hover " + PathOf(coin), "wait 0.1");
        Assert.True(MonoSingleton<GameManager>.Instance.coins >= coins + coin.coinNums);
        Do("wait 12");
        Assert.Empty(Garden.currentCoins);
        Assert.Equal(coins + 15, MonoSingleton<GameManager>.Instance.coins);
        Do("wait 12");
        Assert.Equal(coins + 15, MonoSingleton<GameManager>.Instance.coins);
    }

    [Fact]
    public void TheWaterButtonsBottleWatersEveryMushroomAndTheDryOnesShowTheirCue()
    {
        var mature = Mushroom("MushRoom_002");
        var seedling = Mushroom("MushRoom_003");
        var mound = Mushroom("MushRoom_001");
        Do("wait 0.5");
        // The starter mushrooms have no water: their cue shows.
        Assert.Contains("Icon", Do("ls " + PathOf(seedling)));
        Assert.True(mature.currentWater < 5 && seedling.currentWater < 5);

        Do("click Game/World/Garden/WoodBox", "click Game/Canvas/GameUI/Water");
        Assert.Contains("Bottle", Do("ls Game/World/Water"));
        Assert.Equal("inactive", Do("ls Game/Canvas/GameUI").Trim().Split(' ').Last().Trim('(', ')'));
        Do("hold Game/World/Water/Bottle 3.5");

        Assert.DoesNotContain("Bottle", Do("ls Game/World/Water"));
        Assert.InRange(mature.currentWater, 29.5f, 30f);
        Assert.InRange(seedling.currentWater, 29.5f, 30f);
        Assert.Equal(0f, mound.currentWater);
        // The drop shows on each watered one, with its sound.
        Assert.Contains("animator Water", Do("ls " + PathOf(seedling) + "/Icon"));
        Assert.Contains("audio=MushroomGetWater playing", Do("wait 0.6", "ls Game/Late"));
        Assert.True(CurrentGarden.currentMushrooms[seedling.guid].currentWater >= 29.5f);
    }

    private static bool BarShown => MonoSingleton<StatusBar>.Instance.isShow;

    [Fact]
    public void TheStatusBarShowsAMushroomAndItsButtonsGrabSellAndCollect()
    {
        var mature = Mushroom("MushRoom_002");
        var seedling = Mushroom("MushRoom_003");
        int coins = MonoSingleton<GameManager>.Instance.coins;

        string bar = Do("rclick " + PathOf(seedling), "ls Game/Canvas/StatusBar");
        Assert.True(BarShown);
        Assert.Contains("NameText (", bar);
        Assert.Contains(Text(1003), bar);
        Assert.Contains("SellNum", bar);
        Assert.Contains("text=\"20\"", bar);
        Assert.Contains("WaterProgress", bar);
        Assert.DoesNotContain("Collect (", bar);
        // Its page, in the catalogue of the opened wood box.
        Assert.Contains("Name (960, 540): text=\"" + Text(1003), Do("click Game/Canvas/StatusBar/InfoBtn", "ls Game/Canvas/MushroomInfoPage"));
        Assert.Contains("MushroomsPage (", Do("ls Game/Canvas/GameUI"));
        Assert.False(BarShown);
        Do("click Game/Canvas/GameUI/Close", "rclick " + PathOf(seedling));

        // Grab: the mushroom follows the mouse until a right click puts it back.
        Do("click Game/Canvas/StatusBar/Grab");
        Assert.True(seedling.dragObjectController._canMove);
        Assert.False(BarShown);
        Do(MouseAt(-3f, -2f), "wait 0.1");
        Assert.Equal(-3f, seedling.transform.position.x, 1);
        Do("rclick Game/World/Garden/Ground");
        Assert.False(seedling.dragObjectController._canMove);
        Assert.Equal(4.8f, seedling.transform.position.x, 2);

        // Sell (long press): paid at the seedling's price, gone from the garden and the save.
        Do("rclick " + PathOf(seedling), "hold Game/Canvas/StatusBar/Sell 1.2");
        Assert.Equal(coins + 20, MonoSingleton<GameManager>.Instance.coins);
        Assert.DoesNotContain(seedling, Garden.currentMushrooms);
        Assert.False(CurrentGarden.currentMushrooms.ContainsKey(seedling.guid));

        // Collect (a mature one, held then let go): into the catalogue.
        string guid = mature.guid;
        Do("rclick " + PathOf(mature));
        Assert.Contains("Collect (", Do("ls Game/Canvas/StatusBar"));
        Do("hold Game/Canvas/StatusBar/Collect 0.5");
        Assert.Equal(1, Data.LibraryMushroomDataDic["MUSHROOM_Level3_30"].nums);
        Assert.DoesNotContain(mature, Garden.currentMushrooms);
        Assert.False(CurrentGarden.currentMushrooms.ContainsKey(guid));
        Assert.Equal(1, Garden.currentMushroom);
    }

    [Fact]
    public void ALockedMushroomsBarHidesItsNameSellAndInfo()
    {
        var locked = Mushroom(Plant(MushroomGrowthType.Sapling, ("MUSHROOM_Level1_1", -4f))[0]);

        string bar = Do("rclick " + PathOf(locked), "ls Game/Canvas/StatusBar");

        Assert.Contains("text=\"? ? ?\"", bar);
        Assert.DoesNotContain("Sell (", bar);
        Assert.DoesNotContain("InfoBtn (", bar);
    }

    [Fact]
    public void ARightHoldDragsMushroomsTheWoodBoxAndOrnamentsAndTheirPlacesAreSaved()
    {
        var seedling = Mushroom("MushRoom_003");
        var mound = Mushroom("MushRoom_001");
        var fence = Garden.currentOrnaments.Values.Single();

        // A mushroom: off the fence onto the ground, flipped with R.
        Do("rhold " + PathOf(seedling) + " 0.7");
        Assert.True(seedling.dragObjectController._canMove);
        Assert.True(MonoSingleton<GameManager>.Instance.IsDragging);
        Do(MouseAt(-3f, -2f), "wait 0.1", "key R", "click");
        Assert.False(seedling.dragObjectController._canMove);
        Assert.False(MonoSingleton<GameManager>.Instance.IsDragging);
        Assert.Equal(new Vector2(-3f, -4.46f), (Vector2)seedling.transform.position);
        Assert.Equal("Game/World/Garden/Mushrooms/" + seedling.name, PathOf(seedling));
        Assert.True(seedling.dragObjectController.IsFlipped());
        Assert.True(CurrentGarden.currentMushrooms[seedling.guid].isFlip);
        Assert.Null(CurrentGarden.currentMushrooms[seedling.guid].parentOrnamentID);

        // A right click while dragging puts it back.
        Do("rhold " + PathOf(seedling) + " 0.7", MouseAt(2f, -2f), "wait 0.1", "rclick Game/World/Garden/Ground");
        Assert.Equal(-3f, seedling.transform.position.x, 2);

        // The wood box and the fence (with the mushroom left on it).
        Do("rhold Game/World/Garden/WoodBox 0.7", MouseAt(-6f, -2f), "wait 0.1", "click");
        Assert.Equal(-6f, MonoSingleton<WoodBox>.Instance.transform.position.x, 2);
        Do("rhold " + PathOf(fence) + " 0.7", MouseAt(2f, -2f), "wait 0.1", "click");
        Assert.Equal(2f, fence.transform.position.x, 2);
        // A mushroom dropped above the fence lands on it.
        Do("rhold " + PathOf(seedling) + " 0.7", MouseAt(2.2f, -2f), "wait 0.1", "click");
        Assert.Equal(fence.mushroomParent, seedling.transform.parent);
        Assert.Equal(fence.guid, CurrentGarden.currentMushrooms[seedling.guid].parentOrnamentID);
        float onFence = seedling.transform.position.y;
        Assert.True(onFence > -4f);

        string guid = seedling.guid;
        Restart();
        Assert.Equal(-6f, MonoSingleton<WoodBox>.Instance.transform.position.x, 2);
        Assert.Equal(2f, Garden.currentOrnaments.Values.Single().transform.position.x, 2);
        var loaded = Garden.currentMushrooms.Single(m => m.guid == guid);
        Assert.Equal(2.2f, loaded.transform.position.x, 2);
        Assert.Equal(onFence, loaded.transform.position.y, 2);
        Assert.True(loaded.dragObjectController.IsFlipped());
        Assert.Equal(Garden.currentOrnaments.Values.Single().mushroomParent, loaded.transform.parent);
        Assert.Equal(-1.5f, Garden.currentMushrooms.Single(m => m.guid == mound.guid).transform.position.x, 2);
    }

    private const string Cards = "Game/Canvas/GameUI/MushroomsPage/mushroomList/Content/";

    [Fact]
    public void TheCatalogueShowsEveryMushroomSellsLocksAndPlacesOneWithThePlaceTool()
    {
        Data.LibraryMushroomDataDic["MUSHROOM_Level3_30"].nums = 2;
        int coins = MonoSingleton<GameManager>.Instance.coins;

        string page = Do("click Game/World/Garden/WoodBox", "click Game/Canvas/GameUI/MushroomList", "ls Game/Canvas/GameUI/MushroomsPage");
        // A card for each mushroom on offer (the add-on one that is not owned stays out), on shelves of five.
        Assert.Equal(12, page.Split('\n').Count(line => line.TrimStart().StartsWith("Card")));
        Assert.Contains("Bar2 (", page);
        Assert.Contains("text=\"Green Moss\"", Do("ls " + Cards + "Card4"));
        Assert.Contains("nums (960, 540): text=\"2\"", Do("ls " + Cards + "Card4"));
        Assert.Contains("text=\"???\"", Do("ls " + Cards + "Card0"));
        Assert.DoesNotContain("nums (", Do("ls " + Cards + "Card0"));
        Assert.DoesNotContain("Lock (", Do("ls " + Cards + "Card0"));

        // Its page.
        string info = Do("click " + Cards + "Card4/MushRoomCard", "ls Game/Canvas/MushroomInfoPage");
        Assert.Contains("Name (960, 540): text=\"Green Moss\"", info);
        Assert.Contains("Image3 (960, 540): image=MUSHROOM_Level3_30", info);
        Assert.Contains("IconDescription (", Do("hover Game/Canvas/MushroomInfoPage/Icons", "ls Game/Canvas/MushroomInfoPage"));

        // Locked, it does not sell; unlocked, one sells for the mature price.
        Do("hover " + Cards + "Card4/MushRoomCard", "click " + Cards + "Card4/MushRoomCard/Lock", "click " + Cards + "Card4/Sell");
        Assert.Equal(2, Data.LibraryMushroomDataDic["MUSHROOM_Level3_30"].nums);
        Do("hover " + Cards + "Card4/MushRoomCard", "click " + Cards + "Card4/MushRoomCard/Lock", "click " + Cards + "Card4/Sell");
        Assert.Equal(1, Data.LibraryMushroomDataDic["MUSHROOM_Level3_30"].nums);
        Assert.Equal(coins + 90, MonoSingleton<GameManager>.Instance.coins);

        // The last one goes into the garden with the place tool (a mature one, where the mouse points).
        Do("click " + Cards + "Card4/Info");
        Assert.Contains("Count (0, 0): text=\"1\"", Do("ls Game/World/MushroomPlaceTool"));
        // Below the ground no ground is under the cursor: a click places nothing.
        Do(MouseAt(-4f, -5.3f), "wait 0.1", "click");
        Assert.Equal(3, Garden.currentMushroom);
        Do(MouseAt(-4f, -2f), "wait 0.1", "click");
        var placed = Garden.currentMushrooms.Last();
        Assert.Equal("MUSHROOM_Level3_30", placed.mushRoomSO.objectID);
        Assert.Equal(MushroomGrowthType.Mature, placed.growthType);
        Assert.Equal(-4f, placed.transform.position.x, 2);
        Assert.Equal(4, Garden.currentMushroom);
        Assert.Equal(0, Data.LibraryMushroomDataDic["MUSHROOM_Level3_30"].nums);
        Assert.Equal("MushroomPlaceTool (inactive)", Do("ls Game/World/MushroomPlaceTool").Trim());
        Assert.True(CurrentGarden.currentMushrooms.ContainsKey(placed.guid));
    }

    [Fact]
    public void TheShovelCollectsTheMatureOneClickedAndCollectAllComesAfterTwoAreCollected()
    {
        var names = Plant(MushroomGrowthType.Mature, ("MUSHROOM_Level1_1", -4f), ("MUSHROOM_Level1_2", -6f), ("MUSHROOM_Level2_41", 2f),
            ("MUSHROOM_Level3_30", 5f));
        var starter = Garden.currentMushrooms.Single(m => m.mushRoomSO.objectID == "MUSHROOM_Level3_30" && m.name != names[3]);
        var seedling = Garden.currentMushrooms.Single(m => m.mushRoomSO.objectID == "MUSHROOM_Level2_40");
        Assert.DoesNotContain("CollectAllMushroom", Do("click Game/World/Garden/WoodBox", "ls Game/Canvas/GameUI"));

        // Collect mode: the shovel follows the mouse; a click on a growing one does nothing, on a mature one collects it.
        Do("wait 1", "click Game/Canvas/GameUI/CollectModeButton");
        Assert.True(MonoSingleton<GameManager>.Instance.isInCollectMode);
        Assert.Contains("ShovelCursor", Do("ls Game/World"));
        Do("click " + PathOf(seedling));
        Assert.Contains(seedling, Garden.currentMushrooms);
        // A second in, its click starts its timed animation, which the collection stops in the same frame.
        Do("click " + PathOf(starter));
        Assert.DoesNotContain(starter, Garden.currentMushrooms);
        Assert.Equal(1, Data.LibraryMushroomDataDic["MUSHROOM_Level3_30"].nums);
        Do("rclick Game/World/Garden/Ground");
        Assert.False(MonoSingleton<GameManager>.Instance.isInCollectMode);
        Assert.DoesNotContain("ShovelCursor", Do("ls Game/World"));
        Do("click " + PathOf(Mushroom(names[0])));
        Assert.Contains(Mushroom(names[0]), Garden.currentMushrooms);
        // A timed animation started later still ends.
        var wave = Mushroom(names[3]);
        Do("click " + PathOf(wave));
        Assert.Contains("animator interact", Ls(wave, "/Sprite"));
        Do("wait 2.1");
        Assert.Contains("animator Idle", Ls(wave, "/Sprite"));

        // A second one collected (from the status bar) unlocks collect all, which takes every mature one.
        Do("rclick " + PathOf(Mushroom(names[2])), "click Game/Canvas/StatusBar/Collect");
        Assert.True(Data.isUnlockedMushroomCollector);
        Assert.Contains("CollectAllMushroom", Do("click Game/World/Garden/WoodBox", "ls Game/Canvas/GameUI"));
        Do("hold Game/Canvas/GameUI/CollectAllMushroom 1.2");
        Assert.Equal(new[] { "MUSHROOM_Level2_40", "MUSHROOM_Level4_7" },
            Garden.currentMushrooms.Select(m => m.mushRoomSO.objectID).OrderBy(id => id));
        Assert.Equal(1, Data.LibraryMushroomDataDic["MUSHROOM_Level1_1"].nums);
        Assert.Equal(1, Data.LibraryMushroomDataDic["MUSHROOM_Level1_2"].nums);
        Assert.Equal(2, CurrentGarden.currentMushrooms.Count);

        // It stays unlocked after a restart.
        Restart();
        Assert.Contains("CollectAllMushroom", Do("click Game/World/Garden/WoodBox", "ls Game/Canvas/GameUI"));
    }

    private string Ls(MushRoom mushroom, string child = "") => Do("ls " + PathOf(mushroom) + child);

    [Fact]
    public void EachKindOfClickEffectDoesItsPart()
    {
        var m = Plant(MushroomGrowthType.Mature, ("MUSHROOM_Level1_1", -8.5f), ("MUSHROOM_Level1_2", -7.5f),
                ("MUSHROOM_Level2_40", -6.5f), ("MUSHROOM_Level2_41", -5.5f), ("MUSHROOM_Level3_30", -4.5f),
                ("MUSHROOM_Level3_31", -3.5f), ("MUSHROOM_Level3_37", -2.5f), ("MUSHROOM_Level4_7", 1.2f),
                ("MUSHROOM_Level4_10", 2.2f), ("MUSHROOM_Level4_11", 7f), ("MUSHROOM_Level4_14", 8f))
            .Select(Mushroom).ToArray();
        // A mushroom takes its first interaction a second (its interval) into the game.
        Do("wait 1");
        var nod = m[2].mushRoomSprite.GetComponent<Animator>();
        float played = nod.GetCurrentAnimatorStateInfo(0).normalizedTime;
        Assert.True(played > 0.3f);
        Assert.Contains("Egg(Clone) (inactive)", Do("ls Game/World/Garden/Egg(Clone)"));
        // A touch shakes a mushroom (its shader's strength), and the shake dies down.
        float Shake(int i) => (float)typeof(MushroomInteract).GetField("_currentStrength", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(m[i]._mushroomInteract);
        Do("hover " + PathOf(m[0]));
        Assert.True(Shake(0) > 0f);
        Do("wait 0.5");
        Assert.Equal(0f, Shake(0));

        string Click(int i, string child = "") => Do("click " + PathOf(m[i]), "ls " + PathOf(m[i]) + child);

        // Animations: a trigger, a bool, the clip played again, a second clip, a bool for a while, the big one's click.
        Assert.Contains("animator interact", Click(0, "/Sprite"));
        Assert.Contains("audio=RadioNoise playing", Do("ls Game/Late"));
        Assert.Contains("animator interact", Click(1, "/Sprite"));
        Click(2);
        Assert.True(nod.GetCurrentAnimatorStateInfo(0).normalizedTime < played);
        Assert.Contains("animator InteractClip", Click(3, "/Sprite"));
        Assert.Contains("animator interact", Click(4, "/Sprite"));
        Assert.Contains("animator Click", Click(10, "/Sprite"));
        // Particles: once, looping, with an animation.
        Assert.Contains("playing", Ls(m[3], "/SporePuff(Clone)"));
        Assert.Contains("playing", Ls(m[4], "/SporeStream(Clone)"));
        Assert.Contains("animator interact", Click(7, "/Sprite"));
        Assert.Contains("playing", Ls(m[7], "/Sprite/BurstSpores(Clone)"));
        Assert.Matches("light=5$", Do("wait 0.4", "ls " + PathOf(m[7]) + "/Light").Trim());
        Assert.Contains("animator interact", Click(8, "/StarSpores(Clone)"));
        // Things made: an egg shown, a bubble made, clouds one after another.
        Click(6);
        Assert.DoesNotContain("inactive", Do("ls Game/World/Garden/Egg(Clone)"));
        Click(9);
        Assert.Contains("Bubble(Clone)", Do("ls Game/World/Garden"));
        Click(5);
        Do("wait 0.7");
        Assert.True(Do("ls Game/World/Garden").Split('\n').Count(line => line.TrimStart().StartsWith("Cloud(Clone)")) >= 2);
        // Lights: turned on by a click; on for a while, then off.
        Assert.Matches("light=5$", Ls(m[5], "/Light").Trim());
        Do("wait 1");
        Assert.Contains("(off)", Ls(m[7], "/Light"));
        Assert.Matches("light=5$", Ls(m[5], "/Light").Trim());

        // Clicked again: the bool and the light go back, the egg goes away, the bool-for-a-while ended by itself.
        Assert.Contains("animator Idle", Ls(m[4], "/Sprite"));
        Do("click " + PathOf(m[1]), "click " + PathOf(m[5]), "click " + PathOf(m[6]), "click " + PathOf(m[4]), "wait 0.7");
        Assert.Contains("animator Idle", Ls(m[1], "/Sprite"));
        Assert.Contains("(off)", Ls(m[5], "/Light"));
        Assert.Contains("Egg(Clone) (inactive)", Do("ls Game/World/Garden/Egg(Clone)"));
        Assert.False(m[4].GetComponentInChildren<ParticleSystem>().isEmitting);
    }

    [Fact]
    public void TheAutoInteractTimerRunsTheClickEffects()
    {
        var m = Plant(MushroomGrowthType.Mature, ("MUSHROOM_Level1_2", -7.5f), ("MUSHROOM_Level3_37", 7f)).Select(Mushroom).ToArray();

        // The first one comes 20 to 40 s after the load (the mushroom data's interval), untouched.
        for (int i = 0; i < 42 && m.Any(x => x._mushroomInteract._lastInteractTime == 0f); i++) Do("wait 1");

        Assert.True(m.All(x => x._mushroomInteract._lastInteractTime > 0f));
        Assert.Contains("animator interact", Ls(m[0], "/Sprite"));
        Assert.DoesNotContain("inactive", Do("ls Game/World/Garden/Egg(Clone)"));
    }

    [Fact]
    public void TheThingsTheseClicksMakeMoveAsTheirScriptsSay()
    {
        var m = Plant(MushroomGrowthType.Mature, ("MUSHROOM_Level3_31", -7f), ("MUSHROOM_Level3_37", -5f), ("MUSHROOM_Level4_10", -3f),
            ("MUSHROOM_Level4_11", 0.5f), ("MUSHROOM_Dlc_1", 2f), ("MUSHROOM_Dlc_0", 7.5f)).Select(Mushroom).ToArray();
        Transform Made(string name) => Garden.transform.Find(name + "(Clone)");
        Do("wait 1");
        foreach (var mushroom in m.Skip(1)) Do("click " + PathOf(mushroom));
        Do("wait 0.3");

        // Launched up, the egg passes through colliders for its first second; the bubble rises.
        var egg = Made("Egg");
        Assert.True(egg.position.y > m[1].transform.position.y + 0.6f && egg.GetComponent<Collider2D>().isTrigger);
        Assert.True(Made("Bubble").position.y > m[3].transform.position.y + 1f);
        // Stars beside the clouds, clown balls, a bee sting: each lands, then goes (stars by their clip, balls popping).
        string seen = Do("ls Game/World/Garden");
        Assert.Contains("Cloud(Clone)", seen);
        Assert.Contains("Star(Clone)", seen);
        Assert.Contains("ClownBall(Clone)", seen);
        bool stuck = false;
        for (int i = 0; i < 57; i++)
        {
            seen += Do("wait 0.1", "ls");
            var stick = UnityEngine.Object.FindObjectOfType<BeeStick>();
            stuck |= stick != null && stick.transform.parent != Garden.transform;
        }

        Assert.True(stuck);
        Assert.Matches(@"Star\(Clone\) .*animator trigger", seen);
        Assert.Matches(@"Bubble\(Clone\) .*animator trigger", seen);
        Assert.Contains("ClownBallParticle(Clone)", seen);
        Assert.Contains("audio=ClownBall playing", seen);
        string left = Do("ls Game/World/Garden");
        foreach (var gone in new[] { "Star(", "Bubble(", "ClownBall(", "BeeStick(" }) Assert.DoesNotContain(gone, left);
        // The egg stays where it landed, solid.
        Assert.True(egg.position.y > -4.4f && !egg.GetComponent<Collider2D>().isTrigger);

        // The glow's Default state picks its next clip at random.
        for (int i = 0; i < 40 && !Ls(m[0], "/Sprite").Contains("animator Glow1"); i++) Do("wait 0.5");
        Assert.Contains("animator Glow1", Ls(m[0], "/Sprite"));
    }

    private const string Chord = "key LeftControl+CapsLock+LeftShift+LeftAlt+Alpha";

    [Fact]
    public void TheDebugChordSpawnsAMushroomOfEachRarity()
    {
        Garden.maxMushroom = 30;
        var rarities = new[] { MushRoomRarity.Normal, MushRoomRarity.Rarity, MushRoomRarity.Epic, MushRoomRarity.Legendary, MushRoomRarity.Dlc };
        for (int key = 1; key <= 5; key++)
        {
            Do(Chord + key);
            var spawned = Garden.currentMushrooms.Last();
            Assert.Equal(rarities[key - 1], spawned.mushRoomSO.rarity);
            Assert.Equal(MushroomGrowthType.Mature, spawned.growthType);
            Assert.True(spawned.isNewFromEgg);
        }

        Assert.Equal(8, Garden.currentMushroom);
        Assert.Equal(DLCGroup.DLC1, Garden.currentMushrooms.Last().mushRoomSO.dlcGroup);
    }

    [Fact]
    public void TheDebugChordStopsAtTheGardensCapacity()
    {
        for (int i = 0; i < 8; i++) Do(Chord + "3");

        Assert.Equal(Garden.maxMushroom, Garden.currentMushroom);
        Assert.Equal(10, Garden.currentMushroom);
    }

    [Fact]
    public void ARightClickPutsTheBottleAwayWithoutWatering()
    {
        var seedling = Mushroom("MushRoom_003");
        Do("click Game/World/Garden/WoodBox", "click Game/Canvas/GameUI/Water", "hold Game/World/Water/Bottle 1");
        Do("rclick Game/World/Water/Bottle", "hold Game/World/Water/Bottle 3");

        Assert.DoesNotContain("Bottle", Do("ls Game/World/Water"));
        Assert.True(seedling.currentWater < 1f);
    }

    [Fact]
    public void ADryMushroomGrowsAtHalfSpeed()
    {
        var wet = Mushroom(Plant(MushroomGrowthType.Seedling, ("MUSHROOM_Level2_40", -4f))[0]);
        var dry = Mushroom("MushRoom_003");
        Speed(wet, 10f, 1000f);
        float wetStart = wet.currentGrowth, dryStart = dry.currentGrowth;

        Do("wait 2");

        Assert.Equal(20f, wet.currentGrowth - wetStart, 0);
        Assert.Equal(10f, dry.currentGrowth - dryStart, 0);
    }

    [Fact]
    public void APlaceTakenByAnotherMushroomRefusesTheDrop()
    {
        var names = Plant(MushroomGrowthType.Seedling, ("MUSHROOM_Level1_1", -4f), ("MUSHROOM_Level1_2", -2.5f));
        var moving = Mushroom(names[1]);

        Do("rhold " + PathOf(moving) + " 0.7", MouseAt(-4f, -2f), "wait 0.1", "click");

        Assert.True(moving.dragObjectController._canMove);
        Assert.Equal(MonoSingleton<DragInputManager>.Instance.canNotPlaceColor, MonoSingleton<DragInputManager>.Instance.targetObjectSpriteRenderer.color);
        Do(MouseAt(-6f, -2f), "wait 0.1", "click");
        Assert.False(moving.dragObjectController._canMove);
        Assert.Equal(-6f, CurrentGarden.currentMushrooms[moving.guid].positionX, 2);
    }

    [Fact]
    public void PlacingFromTheCatalogueWithNoneLeftShowsTheTipAndNoTool()
    {
        Do("click Game/World/Garden/WoodBox", "click Game/Canvas/GameUI/MushroomList", "click " + Cards + "Card4/Info");

        Assert.False(MonoSingleton<MushroomPlaceTool>.Instance._canMove);
        Assert.Contains(Text(53), Do("wait 1", "ls Game/Canvas/Tips/T"));
        Assert.Contains("GameUI (", Do("ls Game/Canvas/GameUI"));
    }
}
