using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The garden and its mushrooms (issue 5): mounds, growth and coins, watering, the status bar,
/// dragging, the catalogue, collect mode, click effects, the crowding letter and the debug chord.
/// </summary>
public class GardenTests : GameTest
{
    private const string Fence = "Game/World/Garden/ORNAMENT_Fence(Clone)";

    private static Garden Garden => MonoSingleton<Garden>.Instance;
    private static GameData Data => MonoSingleton<SaveManager>.Instance.gameData;
    private static GardenData CurrentGarden => Data.GardenDataDic[Data.currentGarden];

    private static MushRoom Mushroom(string name) => Garden.currentMushrooms.Single(m => m.name == name);

    /// <summary>The object's path from the scene root, as the typed commands take it.</summary>
    private static string PathOf(Component c)
    {
        var path = c.name;
        for (var t = c.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
        return path;
    }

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

        Do("wait 4.5");
        Assert.Equal(MushroomGrowthType.Sapling, mushroom.growthType);
        Assert.InRange(mushroom.currentWater, 59.5f, 59.9f);
        Do("wait 4.5");
        Assert.Equal(MushroomGrowthType.Mature, mushroom.growthType);
        Assert.Contains("sprite=MUSHROOM_Level1_1_2", Do("ls " + PathOf(mushroom)));
        Assert.Equal(MushroomGrowthType.Mature, CurrentGarden.currentMushrooms[mushroom.guid].growthType);

        // Full store (15 for a mature one), then no more coins come by themselves.
        Do("wait 8");
        Speed(mushroom, 25f, 1000f);
        Assert.Equal(15, mushroom._currentCoin);
        Do("wait 11");
        int coins = MonoSingleton<GameManager>.Instance.coins;

        Do("click " + PathOf(mushroom));
        Assert.Equal(0, mushroom._currentCoin);
        Assert.NotEmpty(Garden.currentCoins);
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
}
