/*
 * Exercises the shopping page and the ornaments placed in the garden, driving the game with Do
 * commands and asserting on coins, save data, sprites, animator states and lights. The helpers
 * chain: OpenBox opens the wood box, OpenOrnaments switches it to the ornament catalogue,
 * BuyAndTakeOut buys a catalogue entry with a long press and takes it out, and BuyAndPlace then
 * drops it on the ground under a screen x. Coins come from AddCoins at 300 a press on top of the
 * new game's 200, so each test's coin arithmetic starts from 200. Click, Look, Lit and State read
 * an ornament back through its scene path, sprite name, named Light2D child and current animator
 * state.
 */
using System.Linq;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;

/// <summary>
/// The shopping page (the egg wheel and the ornament catalogue) and the ornaments: buying, placing,
/// each ornament's click, selling.
/// </summary>
public class ShopTests : GameTest
{
    private const string Page = "Game/Canvas/GameUI/ShoppingPage";
    private const string Wheel = Page + "/Eggs/eggs";
    /// <summary>
    /// The detail panel under the wheel shows the chosen egg's price, odds and, after a hatch, the
    /// mushroom's name.
    /// </summary>
    private const string Egg = Page + "/Eggs/EggDetail";
    private const string List = Page + "/OrnamentShop/OrnamentList/Content";
    private const string Detail = Page + "/OrnamentShop/Detail";

    private static int Coins => GameManager.Instance.coins;

    private static GameData Save => SaveManager.Instance.gameData;

    /// <summary>
    /// Looks a text up by its numeric localization ID; the tips are compared against Text(50),
    /// Text(71), Text(72) and Text(11).
    /// </summary>
    private static string Text(int id) => GameManager.Instance.localizationMgr.GetLocalization((uint)id);

    /// <summary>The tip on screen, or null.</summary>
    private static string Tip()
    {
        var body = Tips.Instance.transform.Find("T");
        return body.gameObject.activeSelf ? body.Find("TipText").GetComponent<TMP_Text>().text : null;
    }

    /// <summary>The debug chord: 300 coins a press.</summary>
    private void AddCoins(int presses)
    {
        // Each chord press adds 300 coins, so AddCoins(4) takes the new game's 200 to 1400.
        for (int i = 0; i < presses; i++) Do("key LeftControl+CapsLock+LeftShift+LeftAlt+M");
    }

    /// <summary>The debug chord's N: the next time of day, waiting for the change to finish.</summary>
    private void NextTime() => Do("key LeftControl+CapsLock+LeftShift+LeftAlt+N", "wait 2.5");

    private void OpenBox() => Do("click Game/World/Garden/WoodBox", "wait 0.5");

    private void OpenOrnaments()
    {
        OpenBox();
        // Switches the shopping page from the egg wheel to the ornament catalogue.
        Do($"set {Page}/OrnamentListToogle on");
    }

    /// <summary>Buys catalogue item `item` (long press) and takes it out to place.</summary>
    private GameObject BuyAndTakeOut(int item)
    {
        OpenOrnaments();
        // The first click selects the entry, the 1.2 s hold buys it, and a click on the same
        // button, which by then reads Place, takes it out; the wait lets it spawn.
        Do($"click {List}/Ornament{item}/Ornament", $"hold {Detail}/OrnamentButton 1.2", $"click {Detail}/OrnamentButton", "wait 0.2");
        // The last value of the ornament dictionary is taken as the one just spawned.
        return global::Garden.Instance.currentOrnaments.Values.Last().gameObject;
    }

    /// <summary>Buys catalogue item `item` and places it on the ground below screen x.</summary>
    private GameObject BuyAndPlace(int item, int x)
    {
        var ornament = BuyAndTakeOut(item);
        // Moves the carried ornament to (x, 300) and clicks to put it on the ground; the tests
        // then find it at y = −4.46.
        Do($"mouse {x} 300", "wait 0.2", "click", "wait 0.2");
        return ornament;
    }

    /// <summary>
    /// Ornaments are direct children of the garden under their clone names.
    /// </summary>
    private static string Path(GameObject ornament) => "Game/World/Garden/" + ornament.name;

    private void Click(GameObject ornament) => Do("click " + Path(ornament), "wait 0.1");

    private static bool Lit(GameObject ornament, string light) => ornament.transform.Find(light).GetComponent<Light2D>().enabled;

    private static string Look(GameObject ornament) => ornament.GetComponent<SpriteRenderer>().sprite.name;

    /// <summary>
    /// Checks layer 0's current state against the listed names and returns the first match, or null
    /// when the animator is in any unlisted state.
    /// </summary>
    private static string State(Animator animator) =>
        new[] { "Ornament_Tub_Default", "Ornament_Tub_Open", "Ornament_Tub_ClosedLoop", "OrnamentTelephone_Off",
                "OrnamentTelephone_Game", "OrnamentTelephone_Over", "OrnamentTelephone_Never", "TVOff", "TVOn",
                "BooksOff", "BooksOn", "OrnamentLightBoardOn", "OrnamentLightBoardOff" }
            .FirstOrDefault(name => animator.GetCurrentAnimatorStateInfo(0).IsName(name));

    [Fact]
    public void EggTogglesAndArrowsTurnTheWheelAndShowPriceAndOdds()
    {
        OpenBox();
        string shown = Do($"ls {Egg}");
        Assert.Contains("Price (960, 540): text=\"50\"", shown);
        // The wheel starts on the normal egg: price 50 and 80% normal odds.
        Assert.Contains("Normal (960, 540): text=\"80%\"", shown);

        // Setting a toggle turns the wheel so that egg moves to the front position (960, 740).
        shown = Do($"set {Wheel}/egg_epic on", "wait 1", $"ls {Page}/Eggs");
        Assert.Contains("egg_epic (960, 740)", shown);
        Assert.Contains("Price (960, 540): text=\"400\"", shown);
        foreach (var odds in new[] { "Normal (960, 540): text=\"20%\"", "Rarity (960, 540): text=\"40%\"",
                     "Epic (960, 540): text=\"30%\"", "Legendary (960, 540): text=\"10%\"", "Dlc (960, 540): text=\"0%\"" })
            Assert.Contains(odds, shown);

        // The right arrow steps from epic to legendary, priced 800.
        shown = Do($"click {Page}/Eggs/RightArrow", "wait 1", $"ls {Page}/Eggs");
        Assert.Contains("egg_legendary (960, 740): toggle=on", shown);
        Assert.Contains("Price (960, 540): text=\"800\"", shown);

        // Left from the first tier wraps to the last (the DLC egg).
        Do($"set {Wheel}/egg_normal on", "wait 1");
        shown = Do($"click {Page}/Eggs/LeftArrow", "wait 1", $"ls {Page}/Eggs");
        Assert.Contains("egg_dlc (960, 740): toggle=on", shown);
        Assert.Contains("Dlc (960, 540): text=\"100%\"", shown);
        // The DLC egg is index 5 on the page.
        Assert.Equal(5, Object.FindObjectOfType<ShoppingPage>()._currentEggIndex);
        // 200 + 600 = 800 coins to buy the DLC egg.
        AddCoins(2);
        Do($"hold {Egg}/Get1 1.2");
        Assert.Equal(MushRoomRarity.Dlc, global::Garden.Instance.currentMushrooms.Last().mushRoomSO.rarity);

        // With no add-on mushroom owned, the egg hatches nothing and the garden gains nothing.
        MonoSingleton<DataEventChannel>.Instance.Raise_ID("MUSHROOM_Dlc_1", so => ((MushRoomSO)so).dlcGroup = DLCGroup.DLC0);
        // Counts both the counter and the list, so neither may grow when the hatch gives nothing.
        int count = global::Garden.Instance.currentMushroom;
        AddCoins(3);
        Do($"hold {Egg}/Get1 1.2", "wait 1");
        Assert.Equal(count, global::Garden.Instance.currentMushroom);
        Assert.Equal(count, global::Garden.Instance.currentMushrooms.Count);
    }

    [Fact]
    public void BuyingAnEggTakesItsPriceAndHatchesAMushroomIntoTheGarden()
    {
        OpenBox();
        // Held, the egg shakes off its place (960, 551).
        Assert.DoesNotContain("Egg (960, 551)", Do($"hold {Egg}/Get1 1.2", "wait 1.5", $"ls {Egg}"));

        // 200 − 50 for the normal egg, and the three starter mushrooms become four.
        Assert.Equal(150, Coins);
        Assert.Equal(4, global::Garden.Instance.currentMushroom);
        var hatched = global::Garden.Instance.currentMushrooms.Last();
        Assert.NotNull(hatched.mushRoomSO);
        // The egg detail shows the hatched mushroom's localized name.
        Assert.Contains($"MushroomName (960, 540): text=\"{Text((int)hatched.mushRoomSO.objectNameID)}\"", Do($"ls {Egg}"));
        Assert.Equal(Text(50), Tip());
    }

    [Fact]
    public void EveryFifthEggShowsItsTip()
    {
        // A loaded game: the new game's own mounds stay away; five eggs fit its garden.
        Restart();
        AddCoins(1);
        OpenBox();
        Do($"set {Wheel}/egg_normal on", "wait 2.5");
        // Four eggs at 50 each: 500 − 200 = 300, and the usual hatch tip is shown.
        for (int hatched = 0; hatched < 4; hatched++) Do($"hold {Egg}/Get1 1.2", "wait 1.2");
        Assert.Equal(300, Coins);
        Assert.Equal(Text(50), Tip());
        int before = Coins;
        Do($"hold {Egg}/Get1 1.2", "wait 1.2");
        Assert.Equal(before - 50, Coins);
        // The fifth egg still costs 50 but shows tip 71 instead.
        Assert.Equal(Text(71), Tip());
    }

    [Fact]
    public void TheCatalogueShowsEveryOrnamentWithNameDescriptionLayerAndPrice()
    {
        OpenOrnaments();
        string list = Do($"ls {List}");
        // Each catalogue entry shows its ornament's image, so the list must hold all 18 ids.
        foreach (var id in new[] { "Fence", "BigSofa", "Books", "BoxMail", "Camera", "Can", "Car", "Door", "LightBoard",
                     "MiniGame", "Oven", "Radio", "TV", "Tent", "Tub", "Umbrella", "WashMachine", "Platform" })
            Assert.Contains("image=ORNAMENT_" + id, list);

        // Never bought: twice the price.
        string car = Do($"click {List}/Ornament6/Ornament", $"ls {Detail}");
        Assert.Contains("OrnamentName (960, 540): text=\"Car\"", car);
        Assert.Contains("OrnamentDescription (960, 540): text=\"A small car. Click to switch its head...\"", car);
        Assert.Contains("LayerIcon (960, 540): image=MidLayer", car);
        Assert.Contains("OrnamentPrice (960, 540): text=\"800\"", car);

        string door = Do($"click {List}/Ornament7/Ornament", $"ls {Detail}");
        Assert.Contains("LayerIcon (960, 540): image=BackLayer", door);
        // The door is Ornament7 and sits on the back layer; unbought, 300.
        Assert.Contains("OrnamentPrice (960, 540): text=\"300\"", door);

        // The new game's fence counts as bought: its base price.
        string fence = Do($"click {List}/Ornament0/Ornament", $"ls {Detail}");
        Assert.Contains("LayerIcon (960, 540): image=FrontLayer", fence);
        Assert.Contains("OrnamentPrice (960, 540): text=\"100\"", fence);
    }

    [Fact]
    public void ABoughtOrnamentIsStoredThenPlacedInDragModeAndPlacingSavesIt()
    {
        AddCoins(4);
        OpenOrnaments();
        string detail = Do($"click {List}/Ornament6/Ornament", $"hold {Detail}/OrnamentButton 1.2", $"ls {Detail}");
        // 1400 − 800 leaves 600, and the car is marked both bought and held in storage.
        Assert.Equal(1400 - 800, Coins);
        Assert.True(Save.OrnamentDatasInLibrary["ORNAMENT_Car"].isBought);
        Assert.True(Save.OrnamentDatasInLibrary["ORNAMENT_Car"].hasStorage);
        // Once bought, the button shows the Place image and the price disappears.
        Assert.Contains("OrnamentButton (960, 540): image=Place", detail);
        Assert.DoesNotContain("OrnamentPrice", detail);

        // One click takes it out: the box closes and the car follows the mouse.
        Do($"click {Detail}/OrnamentButton", "mouse 300 600", "wait 0.2");
        var car = global::Garden.Instance.currentOrnaments.Values.Last();
        // Taking an ornament out closes the box's UI.
        Assert.False(WoodBox.Instance.gameUI.activeSelf);
        Assert.True(car.dragObjectController._canMove);
        // The asserted values match (300 − 960) / 100 and (600 − 540) / 100, a screen centre of
        // (960, 540) at 100 pixels per unit.
        Assert.Equal(-6.6f, car.transform.position.x, 1);
        Assert.Equal(0.6f, car.transform.position.y, 1);

        // The click puts it on the ground and saves where.
        Do("click", "wait 0.2");
        Assert.False(car.dragObjectController._canMove);
        // The click stops it following the mouse, and it drops to the ground height −4.46 while
        // keeping the x where it was let go.
        Assert.Equal(-4.46f, car.transform.position.y, 2);
        Assert.False(Save.OrnamentDatasInLibrary["ORNAMENT_Car"].hasStorage);
        // Placed ornaments are saved in the current garden's entry, keyed by the ornament's guid.
        var saved = Save.GardenDataDic[Save.currentGarden].currentOraments[car.guid];
        Assert.Equal("ORNAMENT_Car", saved.ornamentID);
        Assert.Equal(-6.6f, saved.positionX, 1);
        // Bought before: the next one costs the base price.
        OpenOrnaments();
        // The detail still shows the car, now at its 400 base price.
        Assert.Contains("OrnamentPrice (960, 540): text=\"400\"", Do($"ls {Detail}"));
        Do($"hold {Detail}/OrnamentButton 1.2");
        Assert.Equal(1400 - 800 - 400, Coins);
        // A second copy costs 400 (600 − 400 = 200) and waits in storage.
        Assert.True(Save.OrnamentDatasInLibrary["ORNAMENT_Car"].hasStorage);

        Restart();
        // The loaded garden rebuilds the car under the same guid, at the saved position.
        var loaded = global::Garden.Instance.currentOrnaments[car.guid];
        Assert.Equal("ORNAMENT_Car", loaded.ornamentSO.objectID);
        Assert.Equal(-6.6f, loaded.transform.position.x, 1);
        Assert.Equal(-4.46f, loaded.transform.position.y, 2);
    }

    [Fact]
    public void AnOrnamentIsRefusedWithoutCoinsAndOneTakenOutGoesBackWithARightClick()
    {
        OpenOrnaments();
        Do($"click {List}/Ornament6/Ornament", $"hold {Detail}/OrnamentButton 1.2");
        Assert.Equal(200, Coins);
        // 200 coins can't pay 800: an arrow tip appears and the car stays unbought.
        Assert.Contains("Arrow", Do("ls Game/Canvas/ErrorArrowTip"));
        Assert.False(Save.OrnamentDatasInLibrary["ORNAMENT_Car"].isBought);

        var can = BuyAndTakeOut(5);
        // The can is Ornament5; never bought, it costs 60.
        Assert.Equal(200 - 60, Coins);
        Do("rclick " + Path(can), "wait 0.2");
        // Unity's == reports a destroyed object as null, so the carried can is gone after the
        // right-click.
        Assert.True(can == null);
        Assert.DoesNotContain(global::Garden.Instance.currentOrnaments.Values, o => o.ornamentSO.objectID == "ORNAMENT_Can");
        // The right-click puts it back into storage rather than selling it.
        Assert.True(Save.OrnamentDatasInLibrary["ORNAMENT_Can"].hasStorage);

        // Still in storage: the place button takes it out again, for nothing.
        OpenOrnaments();
        Do($"click {Detail}/OrnamentButton", "mouse 300 600", "wait 0.2", "click", "wait 0.2");
        // Taking a stored ornament out again charges nothing.
        Assert.Equal(200 - 60, Coins);
        Assert.Contains(global::Garden.Instance.currentOrnaments.Values, o => o.ornamentSO.objectID == "ORNAMENT_Can");
        Assert.False(Save.OrnamentDatasInLibrary["ORNAMENT_Can"].hasStorage);
    }

    [Fact]
    public void LightsOfCarBooksTvTentRadioAndLightBoardFollowTheirClickAndDayAndNight()
    {
        // 200 + 3000 = 3200, enough for the six ornaments bought below.
        AddCoins(10);
        var tent = BuyAndPlace(13, 150);
        var car = BuyAndPlace(6, 400);
        var books = BuyAndPlace(2, 650);
        var radio = BuyAndPlace(11, 1120);
        var tv = BuyAndPlace(12, 1250);
        var board = BuyAndPlace(8, 1700);
        // The minus one leaves out the new game's fence.
        Assert.Equal(6, global::Garden.Instance.currentOrnaments.Count - 1);

        // By day a click switches them on, but only the radio shines.
        foreach (var ornament in new[] { tent, car, books, radio, tv, board }) Click(ornament);
        // Half a second lets the sprite swaps and animator states settle before they are read.
        Do("wait 0.5");
        Assert.Equal("ORNAMENT_Tent_Warm", Look(tent));
        Assert.Equal("ORNAMENT_Car_LightsOn", Look(car));
        Assert.Equal("BooksOn", State(books.GetComponent<Animator>()));
        Assert.Equal("TVOn", State(tv.GetComponent<Animator>()));
        Assert.Equal("ORNAMENT_Radio_On", Look(radio));
        Assert.True(Lit(radio, "Light"));
        // Of the six, only the radio's light is on by day.
        Assert.False(Lit(tent, "Light") || Lit(car, "LeftLight") || Lit(books, "Light") || Lit(tv, "Light") || Lit(board, "Light"));

        // Night lights them all (the radio's loop plays on).
        NextTime();
        // After the change to night the radio's noise loop still plays.
        Assert.Contains("audio=RadioNoise playing", Do("wait 1", "ls Game/Late"));
        Assert.True(global::Garden.Instance.IsAtNight());
        Assert.True(Lit(tent, "Light") && Lit(car, "LeftLight") && Lit(car, "RightLight") && Lit(books, "Light") &&
                    Lit(tv, "Light") && Lit(board, "Light"));
        // At night the tent's light takes the tent's warm colour.
        Assert.Equal(tent.GetComponent<OrnamentTent>().warmLightColor, tent.transform.Find("Light").GetComponent<Light2D>().color);
        Assert.Equal("OrnamentLightBoardOn", State(board.GetComponent<Animator>()));

        // Clicks at night: the tent goes cold, the others off (the books when their clip ends).
        foreach (var ornament in new[] { tent, car, books, radio, tv, board }) Click(ornament);
        Do("wait 0.5");
        Assert.Equal("ORNAMENT_Tent_Cold", Look(tent));
        Assert.Equal(tent.GetComponent<OrnamentTent>().coldLightColor, tent.transform.Find("Light").GetComponent<Light2D>().color);
        // A click at night turns the tent to cold mode, but its light stays on, in the cold
        // colour.
        Assert.True(Lit(tent, "Light"));
        Assert.Equal("ORNAMENT_Car_LightsOff", Look(car));
        Assert.Equal("ORNAMENT_Radio_Off", Look(radio));
        // The other lights are out after the night clicks, and the board's animator has moved to
        // its off state.
        Assert.False(Lit(car, "LeftLight") || Lit(books, "Light") || Lit(radio, "Light") || Lit(tv, "Light") || Lit(board, "Light"));
        Assert.Equal("OrnamentLightBoardOff", State(board.GetComponent<Animator>()));

        // Day puts out what is still on; the tent keeps its mode for the night.
        NextTime();
        Assert.False(Lit(tent, "Light"));
        // By day the tent's light goes out, yet it keeps the cold sprite.
        Assert.Equal("ORNAMENT_Tent_Cold", Look(tent));
    }

    [Fact]
    public void TheTelephoneTubAndCameraPlayTheirAnimationsAndTheCameraAsksSteamForAScreenshot()
    {
        // 200 + 1500 = 1700 for the three ornaments.
        AddCoins(5);
        var phone = BuyAndPlace(9, 400);
        var tub = BuyAndPlace(14, 1120);
        var camera = BuyAndPlace(4, 1700);
        var screen = phone.GetComponent<Animator>();

        // Three clicks step the screen through its pictures, the fourth plays them at random,
        // the fifth closes it; its lights shine only at night.
        Click(phone);
        Assert.Equal("OrnamentTelephone_Game", State(screen));
        // After the first click the screen shows its first picture, but the inner light stays off
        // by day.
        Assert.False(Lit(phone, "InLight"));
        NextTime();
        // Night switches both of its lights on.
        Assert.True(Lit(phone, "InLight") && Lit(phone, "OutLight"));
        Click(phone);
        Assert.Equal("OrnamentTelephone_Over", State(screen));
        Click(phone);
        Assert.Equal("OrnamentTelephone_Never", State(screen));
        Click(phone);
        Do("wait 3");
        // The fourth click shows the pictures at random, so after 3 s any of the three is allowed.
        Assert.Contains(State(screen), new[] { "OrnamentTelephone_Game", "OrnamentTelephone_Over", "OrnamentTelephone_Never" });
        Click(phone);
        Assert.Equal("OrnamentTelephone_Off", State(screen));
        // The fifth click shows the off state and puts out both lights, although it is night.
        Assert.False(Lit(phone, "InLight") || Lit(phone, "OutLight"));

        // The tub fills with bubbles and runs its water, then a click empties it.
        var main = tub.GetComponent<Animator>();
        // The bubbles are a separate child animator with their own states.
        var bubbles = tub.transform.Find("Bubbles").GetComponent<Animator>();
        Click(tub);
        Assert.Equal("Ornament_Tub_Open", State(main));
        Assert.True(bubbles.GetCurrentAnimatorStateInfo(0).IsName("Default1"));
        Do("wait 2.5");
        // After 2.5 s the tub has gone from Open to its ClosedLoop state.
        Assert.Equal("Ornament_Tub_ClosedLoop", State(main));
        Click(tub);
        Assert.Equal("Ornament_Tub_Default", State(main));
        // A second click puts the tub and its bubbles back to their empty states.
        Assert.True(bubbles.GetCurrentAnimatorStateInfo(0).IsName("TubBubblesNone"));

        Click(camera);
        Assert.Empty(SteamStandIn.Requests);
        Do("wait 0.6");
        // The screenshot request is recorded only after a delay of up to 0.6 s, not at the click.
        Assert.Equal(new[] { "screenshot" }, SteamStandIn.Requests);
    }

    [Fact]
    public void DoorUmbrellaOvenWasherAndMailboxChangeTheirLookAndTheCanShakes()
    {
        AddCoins(5);
        var door = BuyAndPlace(7, 150);
        var umbrella = BuyAndPlace(15, 400);
        var oven = BuyAndPlace(10, 650);
        var washer = BuyAndPlace(16, 1120);
        var mail = BuyAndPlace(3, 1300);
        var can = BuyAndPlace(5, 1750);

        var looks = new System.Collections.Generic.List<string>();
        for (int i = 0; i < 3; i++)
        {
            Click(door);
            looks.Add(Look(door));
        }
        // The door runs half open, open, closed, one step per click.
        Assert.Equal(new[] { "halfOpenedSprite", "openedSprite", "closedSprite" }, looks);
        looks.Clear();
        for (int i = 0; i < 4; i++)
        {
            Click(umbrella);
            looks.Add(Look(umbrella));
        }
        // The umbrella's four sprites repeat, so the fourth click is back at the first.
        Assert.Equal(new[] { "umbrellaSprite2", "umbrellaSprite3", "umbrellaSprite4", "umbrellaSprite1" }, looks);
        // Each tuple holds the sprite suffixes expected after the first and second click; the
        // mailbox starts the other way round from the oven and the washer.
        foreach (var (ornament, first, second) in new[] { (oven, "Closed", "Open"), (washer, "Closed", "Open"), (mail, "Open", "Closed") })
        {
            Click(ornament);
            // The expected sprite is built from the object's name, so a clone named X(Clone) must
            // show X_Closed or X_Open.
            Assert.Equal(ornament.name.Replace("(Clone)", "_") + first, Look(ornament));
            Click(ornament);
            Assert.Equal(ornament.name.Replace("(Clone)", "_") + second, Look(ornament));
        }

        float y = can.transform.localPosition.y;
        Do("click " + Path(can));
        Assert.True(can.GetComponent<OrnamentClickShakeComponent>().isShaking);
        // While shaking the can sits below its resting local y.
        Assert.True(can.transform.localPosition.y < y);
        Do("wait 0.3");
        Assert.False(can.GetComponent<OrnamentClickShakeComponent>().isShaking);
        // After 0.3 s the shake is over and the can is back at exactly its former y.
        Assert.Equal(y, can.transform.localPosition.y);
    }

    [Fact]
    public void TheBigSofaDropsItsBearDollAndTakesItBack()
    {
        // 200 + 600 = 800 for the sofa.
        AddCoins(2);
        var sofa = BuyAndPlace(1, 400);
        var bear = sofa.transform.Find("Bear").GetComponent<SpriteRenderer>();
        // With the drop tip turned off, the dropped doll still counts for its achievement.
        Save.neverShowOrnamentDropTip = true;
        Click(sofa);
        // With the tip turned off no tip appears, yet the log records the doll achievement.
        Assert.Null(Tip());
        Assert.Contains("achievement unlocked Achievement_Find_Doll", Log.ToString());
        // The second click takes the doll back, so the next drop starts from the sofa again.
        Click(sofa);
        Save.neverShowOrnamentDropTip = false;

        Click(sofa);
        Do("wait 2");
        var doll = global::Garden.Instance.transform.Find("BearDoll(Clone)");
        Assert.NotNull(doll);
        // After the drop the doll is a separate object on the ground near y = −4.46, the sofa's
        // own bear sprite is hidden, and tip 72 shows.
        Assert.False(bear.enabled);
        Assert.Equal(-4.46f, doll.position.y, 1);
        Assert.Equal(Text(72), Tip());

        Click(sofa);
        Do("wait 0.1");
        Assert.True(doll == null);
        // Clicking the sofa destroys the dropped doll and shows the bear on the sofa again.
        Assert.True(bear.enabled);
    }

    [Fact]
    public void APlacedOrnamentSellsFromItsStatusBarButNotWithMushroomsOnIt()
    {
        var can = BuyAndPlace(5, 400);
        string guid = can.GetComponent<Ornament>().guid;
        // No coins are added here: the new game's 200 minus the can's 60.
        Assert.Equal(200 - 60, Coins);

        Do("rclick " + Path(can), "wait 0.2");
        // A right-click on a placed ornament opens the status bar with the sale amount.
        Assert.Contains("SellNum (", Do("ls Game/Canvas/StatusBar"));
        Do("hold Game/Canvas/StatusBar/Sell 1.2", "wait 0.1");
        Assert.True(can == null);
        // The sale pays 30, half the 60 it cost.
        Assert.Equal(200 - 60 + 30, Coins);
        Assert.False(global::Garden.Instance.currentOrnaments.ContainsKey(guid));
        // A sold ornament leaves both the live dictionary and the garden's save entry.
        Assert.False(Save.GardenDataDic[Save.currentGarden].currentOraments.ContainsKey(guid));

        // The new game's fence holds two mushrooms: refused, with the tip.
        var fence = global::Garden.Instance.currentOrnaments.Values.Single(o => o.ornamentSO.objectID == "ORNAMENT_Fence");
        Do("rclick " + Path(fence.gameObject), "wait 0.2", "hold Game/Canvas/StatusBar/Sell 1.2", "wait 0.1");
        // The refusal shows tip 11, and the fence, the coins and the saved entry all stay as they
        // were.
        Assert.Equal(Text(11), Tip());
        Assert.True(fence != null);
        Assert.Equal(200 - 60 + 30, Coins);
        Assert.True(Save.GardenDataDic[Save.currentGarden].currentOraments.ContainsKey(fence.guid));
    }
}
