using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using StateMachineSystem;
using UnityEngine;
using Xunit;

/// <summary>
/// The visiting animals: arrival on the timer, landing and leaving, clicks and drags, mushrooms
/// and coins, the creature panel, garden changes and the day and night tint.
/// </summary>
public class AnimalTests : GameTest
{
    private static AnimalBase[] Animals() => AnimalManager.Instance.GetComponentsInChildren<AnimalBase>();

    private static float Ground => WoodBox.Instance.MainGround.GetGroundHeight();

    private static Transform Fence => Garden.Instance.transform.Find("ORNAMENT_Fence(Clone)");

    private static float Alpha(AnimalBase animal) => animal.GetComponent<SpriteRenderer>().color.a;

    /// <summary>The sprite's colour without the fade.</summary>
    private static Color Tint(AnimalBase animal)
    {
        Color color = animal.GetComponent<SpriteRenderer>().color;
        return new Color(color.r, color.g, color.b, 1f);
    }

    /// <summary>Waits in steps until an animal matches, at most the seconds given.</summary>
    private AnimalBase WaitFor(Func<AnimalBase, bool> match, float seconds, float step = 1f)
    {
        for (float t = 0f; t < seconds; t += step)
        {
            Do("wait " + step.ToString(CultureInfo.InvariantCulture));
            var animal = Animals().FirstOrDefault(match);
            if (animal != null) return animal;
        }

        return null;
    }

    private bool WaitUntil(Func<bool> done, float seconds, float step = 1f)
    {
        for (float t = 0f; t < seconds; t += step)
        {
            Do("wait " + step.ToString(CultureInfo.InvariantCulture));
            if (done()) return true;
        }

        return false;
    }

    /// <summary>The animal's path for the typed commands (clones of a kind share a name, so it gets its own).</summary>
    private static string PathOf(AnimalBase animal)
    {
        if (!animal.name.StartsWith("Picked")) animal.name = "Picked" + animal.GetInstanceID();
        return "Game/World/Animals/" + animal.name;
    }

    /// <summary>Drags the animal (from its body's centre) so that it ends with its foot at the world point.</summary>
    private string DragTo(AnimalBase animal, Vector3 foot)
    {
        var cam = Camera.main;
        Vector3 from = cam.WorldToScreenPoint(animal.transform.position), to = cam.WorldToScreenPoint(foot);
        return Do(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2}", PathOf(animal), to.x - from.x, to.y - from.y));
    }

    /// <summary>No coin (drawn above the animals) nor other animal lies on the animal, so a click reaches it.</summary>
    private static bool Clear(AnimalBase animal) =>
        Garden.Instance.currentCoins.All(coin => Vector2.Distance(coin.transform.position, animal.transform.position) > 0.6f) &&
        Animals().All(other => other == animal || Vector2.Distance(other.transform.position, animal.transform.position) > 0.5f);

    /// <summary>Opens the creature panel from the settings page of the wood box.</summary>
    private void OpenPanel() =>
        Do("click Game/World/Garden/WoodBox", "wait 2", "click Game/Canvas/GameUI/Setting", "wait 1",
            "click Game/Canvas/GameUI/SettingPage/AnimalButton");

    /// <summary>Leaves only the given kinds on in the creature panel (a toggle on turns its kind off).</summary>
    private void Only(params AnimalType[] kinds)
    {
        OpenPanel();
        foreach (AnimalType kind in Enum.GetValues(typeof(AnimalType)))
            Do($"set Game/Canvas/AnimalPanel/Toggle{(int)kind + 1} {(kinds.Contains(kind) ? "off" : "on")}");
        Do("click Game/Canvas/AnimalPanel/Close", "click Game/Canvas/GameUI/Close", "wait 1");
    }

    /// <summary>Whether a world position lies in one of the fence's landing areas of the given type.</summary>
    private static bool OnFenceArea(Vector3 position, AnimalStayPoint.StayPointType type)
    {
        var point = Fence.GetComponent<AnimalStayPoint>();
        Vector3 local = point.transform.InverseTransformPoint(position);
        return point.stayRectAreas.Any(area => area.pointType == type && Mathf.Abs(local.x - area.rect.center.x) <= area.rect.width / 2f + 0.2f &&
                                                 Mathf.Abs(local.y - area.rect.center.y) <= area.rect.height / 2f + 0.2f);
    }

    [Fact]
    public void AnimalsArriveOnTheTimerFadeInLandOnTheFenceAndLeave()
    {
        Do("wait 55");
        Assert.Empty(Animals());

        var first = WaitFor(a => true, 70f, 0.5f);
        Assert.NotNull(first);
        float arrived = Time.time;
        Assert.True(Alpha(first) < 1f, "fades in");
        float lift = first.transform.position.y - Ground;
        if (first.animalType == AnimalType.Butterfly) Assert.InRange(lift, 0.4f, 1.6f);
        else Assert.InRange(lift, -0.01f, 0.6f);
        Do("wait 1");
        Assert.Equal(1f, Alpha(first), 2);

        // A flyer lands on the fence (a bird on its top, the insects inside it); each kind keeps within
        // its cap; the first one leaves (fades out, back to the pool) after 60 to 120 s.
        string visit = first.instanceId;
        float left = 0f;
        bool landed = false;
        while ((!landed || left == 0f) && Time.time - arrived < 900f)
        {
            Do("wait 1");
            if (left == 0f && (!first.gameObject.activeSelf || first.instanceId != visit)) left = Time.time;
            foreach (var kind in Animals().GroupBy(a => a.animalType))
                Assert.True(kind.Count() <= (kind.Key == AnimalType.Frog ? 1 : kind.Key == AnimalType.Bird ? 2 : 3), kind.Key + " over its cap");
            var perched = Animals().FirstOrDefault(a => a.StateMachine.currentStateType == StateType.Stay);
            if (landed || perched == null) continue;
            landed = true;
            Assert.True(OnFenceArea(perched.transform.position,
                perched.animalType == AnimalType.Bird ? AnimalStayPoint.StayPointType.Top : AnimalStayPoint.StayPointType.Inside));
        }

        Assert.True(landed);
        Assert.InRange(left - arrived, 59f, 123f);
        // A bird's target without preferring the top is still on the top, where the points were chosen for it.
        Assert.True(OnFenceArea(AnimalTargetManager.Instance.GetRandomTargetPosition(AnimalType.Bird, false), AnimalStayPoint.StayPointType.Top));
    }

    [Fact]
    public void AClickTurnsAFlyerAroundSendsAPerchedOneOffAndMakesTheFrogJumpWithItsSound()
    {
        Only(AnimalType.Butterfly, AnimalType.Frog);
        var flyer = WaitFor(a => a.StateMachine.currentStateType == StateType.Stay && Clear(a), 900f);
        Assert.NotNull(flyer);
        Vector3 perch = flyer.transform.position;
        Do("click " + PathOf(flyer));
        // It takes off (and may already have reached a new perch close by).
        Assert.True(flyer.StateMachine.currentStateType == StateType.Walk || flyer.transform.position != perch);

        // Over the middle of the fence (landing spots on both sides) a click in flight turns it around.
        bool turned = false;
        for (int tries = 0; tries < 10 && !turned; tries++)
        {
            flyer = WaitFor(a => a.animalType == AnimalType.Butterfly && a.StateMachine.currentStateType == StateType.Walk && Clear(a) &&
                                 Mathf.Abs(a.transform.position.x - Fence.position.x) < 0.2f, 300f, 0.1f);
            Assert.NotNull(flyer);
            var sprite = flyer.GetComponent<SpriteRenderer>();
            bool facing = sprite.flipX;
            Do("click " + PathOf(flyer), "wait 0.1");
            turned = flyer.StateMachine.currentStateType == StateType.Walk && sprite.flipX != facing;
        }

        Assert.True(turned);

        // (The sound needs a free source of the sound pool: not while many coins ring.)
        var frog = WaitFor(a => a.animalType == AnimalType.Frog && a.StateMachine.currentStateType == StateType.Idle &&
                                Regex.Matches(Do("ls Game/Late"), "playing").Count < 6, 900f);
        Assert.NotNull(frog);
        Do("click " + PathOf(frog));
        Assert.Equal(StateType.Interact_Enter, frog.StateMachine.currentStateType);
        Do("wait 0.3");
        Assert.True(frog.transform.position.y > Ground + 0.3f, "jumps");
        // A click in the middle of a jump does not start another one from there.
        Do("click " + PathOf(frog));
        Assert.Equal(Ground, frog.StateMachine.Blackboard.flyInitialPosition.y, 3);
        Assert.Matches("audio=FrogInteractEnter2? playing", Do("wait 0.2", "ls Game/Late"));
    }

    [Fact]
    public void ADraggedFlyerStaysWhereDroppedOnAnObjectElseFliesOnAndTheDroppedFrogFallsToTheGround()
    {
        Only(AnimalType.Butterfly, AnimalType.Frog);
        var flyer = WaitFor(a => a.StateMachine.currentStateType == StateType.Stay && Clear(a), 900f);
        Assert.NotNull(flyer);
        // Onto the top of the wood box, above the mounds on the way (leaving any object clears IsInObject).
        var box = WoodBox.Instance.transform.position + new Vector3(0.1f, 0.5f, 0f);
        DragTo(flyer, box);
        Do("wait 1");
        Assert.Equal(StateType.Stay, flyer.StateMachine.currentStateType);
        Assert.Equal(box.x, flyer.transform.position.x, 1);
        Assert.True(flyer.IsInObject);

        // In the open air it flies on, and while flying it cannot be dragged.
        var air = new Vector3(-3f, Ground + 3f, 0f);
        DragTo(flyer, air);
        Assert.Equal(StateType.Walk, flyer.StateMachine.currentStateType);
        DragTo(flyer, air + new Vector3(-3f, 0f, 0f));
        Assert.True(Vector3.Distance(flyer.transform.position, air + new Vector3(-3f, 0f, 0f)) > 1f);

        var frog = WaitFor(a => a.animalType == AnimalType.Frog && a.StateMachine.currentStateType == StateType.Idle, 900f);
        Assert.NotNull(frog);
        DragTo(frog, new Vector3(-8f, Ground + 2f, 0f));
        Assert.Equal(-8f, frog.transform.position.x, 1);
        Assert.True(frog.transform.position.y > Ground + 1.5f);
        Assert.True(WaitUntil(() => Mathf.Abs(frog.transform.position.y - Ground) < 0.01f, 10f, 0.5f));
    }

    [Fact]
    public void ABeeOrBirdFlyingIntoAMushroomMakesItReleaseItsCoins()
    {
        Only(AnimalType.Bird, AnimalType.Bee);
        var mushrooms = Fence.GetComponentsInChildren<MushRoom>();
        for (float t = 0f; t < 1200f; t += 0.2f)
        {
            var held = mushrooms.Select(m => m._currentCoin).ToArray();
            int coins = Garden.Instance.currentCoins.Count;
            Do("wait 0.2");
            var shaken = mushrooms.Where((m, i) => held[i] > 0 && m._currentCoin == 0).ToArray();
            if (shaken.Length == 0) continue;

            Assert.True(Garden.Instance.currentCoins.Count > coins, "coins released");
            var flyers = Animals().Where(a => a.animalType == AnimalType.Bird || a.animalType == AnimalType.Bee);
            Assert.Contains(flyers, a => shaken.Any(m => Vector2.Distance(m.transform.position, a.transform.position) < 1.2f));
            return;
        }

        Assert.Fail("no mushroom was shaken");
    }

    [Fact]
    public void TheFrogTouchingACoinCollectsIt()
    {
        Only(AnimalType.Frog);
        var frog = WaitFor(a => true, 130f);
        Assert.NotNull(frog);
        // The frog waits on the left; the player's click releases a mushroom's coins, and the mouse leaves them.
        Assert.True(WaitUntil(() => frog.StateMachine.currentStateType == StateType.Idle, 30f, 0.2f));
        DragTo(frog, new Vector3(-6f, Ground, 0f));
        var mushroom = Fence.GetComponentsInChildren<MushRoom>().First(m => m._currentCoin > 0);
        Do($"click Game/World/Garden/{Fence.name}/Mushrooms/{mushroom.name}", "mouse 100 900", "wait 1.5");
        float released = Time.time;
        var coin = Garden.Instance.currentCoins.First(c => !c.moneyText.enabled);
        int before = GameManager.Instance.coins;

        // Dropped above it, the frog falls onto it (again if it hopped off on the way).
        bool Collected() => coin.moneyText.enabled || !Garden.Instance.currentCoins.Contains(coin);
        for (int i = 0; i < 3 && !Collected(); i++)
        {
            Assert.True(WaitUntil(() => frog.StateMachine.currentStateType == StateType.Idle, 10f, 0.2f));
            DragTo(frog, coin.transform.position + new Vector3(0f, 0.8f, 0f));
            Do("wait 0.6");
        }

        Assert.True(Collected(), "collected");
        Assert.True(Time.time - released < 9f, "before it would collect itself");
        Assert.True(GameManager.Instance.coins >= before + coin.coinNums);
        Vector3 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Assert.True(Vector2.Distance(mouse, coin.transform.position) > 0.6f, "not by the mouse");
    }

    [Fact]
    public void TheCreaturePanelTurnsAKindOffItsAnimalsFadeOutNoneComeAndItIsRestored()
    {
        OpenPanel();
        string panel = Do("ls Game/Canvas/AnimalPanel");
        Assert.Contains("Toggle1 (960, 540): toggle=off", panel);
        Assert.Contains("Toggle6 (960, 540): toggle=off", panel);
        Do("click Game/Canvas/AnimalPanel/Close", "click Game/Canvas/GameUI/Close");

        // The frog alone, then off too: it fades out and nothing comes any more.
        Only(AnimalType.Frog);
        var frog = WaitFor(a => true, 130f);
        Assert.Equal(AnimalType.Frog, frog.animalType);
        OpenPanel();
        Do("set Game/Canvas/AnimalPanel/Toggle6 on", "wait 0.5");
        Assert.InRange(Alpha(frog), 0.01f, 0.99f);
        Do("wait 0.7");
        Assert.False(frog.gameObject.activeSelf);
        Do("click Game/Canvas/AnimalPanel/Close", "click Game/Canvas/GameUI/Close", "wait 300");
        Assert.Empty(Animals());

        Restart();
        Assert.False(AnimalManager.Instance.IsAnimalTypeEnabled(AnimalType.Frog));
        OpenPanel();
        Assert.Contains("Toggle6 (960, 540): toggle=on", Do("ls Game/Canvas/AnimalPanel"));
        Do("set Game/Canvas/AnimalPanel/Toggle6 off", "click Game/Canvas/AnimalPanel/Close", "click Game/Canvas/GameUI/Close");
        frog = WaitFor(a => true, 130f);
        Assert.Equal(AnimalType.Frog, frog.animalType);

        // Released at once while it fades out and handed out again, it is not released a second time as the fade ends.
        OpenPanel();
        Do("set Game/Canvas/AnimalPanel/Toggle6 on", "wait 0.5");
        AnimalManager.Instance.ReleaseAnimalDirectly(frog);
        Assert.Same(frog, AnimalPool.Instance.SpawnAnimal(frog, frog.transform.position));
        Do("wait 1");
        Assert.True(frog.gameObject.activeSelf);
    }

    [Fact]
    public void ALadybugFliesAndPerchesASnailCreepsOnTheGroundAndTheirTogglesTurnThemOffAndOn()
    {
        Only(AnimalType.Ladybug, AnimalType.Snail);
        var ladybug = WaitFor(a => a.animalType == AnimalType.Ladybug && a.StateMachine.currentStateType == StateType.Stay, 900f);
        Assert.NotNull(ladybug);
        Assert.True(OnFenceArea(ladybug.transform.position, AnimalStayPoint.StayPointType.Inside));
        var snail = WaitFor(a => a.animalType == AnimalType.Snail, 900f);
        Assert.NotNull(snail);
        float from = snail.transform.position.x;
        Assert.True(WaitUntil(() => Mathf.Abs(snail.transform.position.x - from) > 0.2f, 60f));
        Assert.Equal(Ground, snail.transform.position.y, 2);

        // Their toggles on: they fade out and none come; off again: they come back.
        OpenPanel();
        Do("set Game/Canvas/AnimalPanel/Toggle1 on", "set Game/Canvas/AnimalPanel/Toggle2 on", "click Game/Canvas/AnimalPanel/Close",
            "click Game/Canvas/GameUI/Close", "wait 300");
        Assert.Empty(Animals());
        // Butterflies on, the ladybugs still off: a butterfly comes as itself, not as a pooled ladybug.
        OpenPanel();
        Do("set Game/Canvas/AnimalPanel/Toggle3 off", "click Game/Canvas/AnimalPanel/Close", "click Game/Canvas/GameUI/Close");
        Assert.StartsWith("Butterfly", WaitFor(a => a.animalType == AnimalType.Butterfly, 900f)?.name);
        OpenPanel();
        Do("set Game/Canvas/AnimalPanel/Toggle1 off", "set Game/Canvas/AnimalPanel/Toggle2 off", "click Game/Canvas/AnimalPanel/Close",
            "click Game/Canvas/GameUI/Close");
        Assert.NotNull(WaitFor(a => a.animalType == AnimalType.Snail, 900f));
        Assert.StartsWith("Ladybug", WaitFor(a => a.animalType == AnimalType.Ladybug, 900f)?.name);
    }

    [Fact]
    public void NightTintsTheAnimalsAndChangingGardenRemovesThem()
    {
        Only(AnimalType.Butterfly, AnimalType.Frog);
        Assert.NotNull(WaitFor(a => true, 130f));
        Do("click Game/World/Garden/WoodBox", "wait 2", "click Game/Canvas/GameUI/Setting", "wait 1",
            "click Game/Canvas/GameUI/SettingPage/TimeChangeButton", "wait 3");
        Color night = Garden.Instance.gardenMaskColor;
        Assert.NotEqual(Color.white, night);
        Assert.All(Animals(), a => Assert.Equal(night, Tint(a)));

        // One that comes later takes the garden's tint as it arrives.
        var present = Animals();
        var newcomer = WaitFor(a => !present.Contains(a), 300f);
        Assert.NotNull(newcomer);
        Do("wait 1");
        Assert.Equal(Garden.Instance.gardenMaskColor, Tint(newcomer));
        var animals = Animals();

        // Into the second garden (bought first): every animal leaves with a fade.
        GameManager.Instance.AddCoin(300);
        Do("click Game/Canvas/GameUI/Gardens", "wait 1", "click Game/Canvas/GameUI/GardensPage/GardenList/Content/Garden1/BuyGardenButton",
            "wait 1", "click Game/Canvas/GameUI/GardensPage/GardenList/Content/Garden1/BoughtGarden/EnterGarden", "wait 0.5");
        Assert.Equal("GARDEN_2", SaveManager.Instance.gameData.currentGarden);
        Assert.All(animals, a => Assert.True(Alpha(a) < 1f));
        Do("wait 1");
        Assert.Empty(Animals());

        // No ornament there to land on: a butterfly flies on in the open air, from spot to spot.
        var flyer = WaitFor(a => a.animalType == AnimalType.Butterfly, 900f);
        Assert.NotNull(flyer);
        float lowest = float.MaxValue, highest = float.MinValue;
        for (int i = 0; i < 30 && flyer.gameObject.activeSelf; i++)
        {
            Do("wait 1");
            Assert.Equal(StateType.Walk, flyer.StateMachine.currentStateType);
            lowest = Mathf.Min(lowest, flyer.transform.position.x);
            highest = Mathf.Max(highest, flyer.transform.position.x);
        }

        Assert.True(highest - lowest > 2f);
    }
}
