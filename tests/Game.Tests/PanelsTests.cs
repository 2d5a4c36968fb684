/*
 * Drives the running game with text commands (click, hold, set, wait, ls, drag, key, mouse)
 * through the inherited Do helper, then checks the panels by their ls listings, the start of
 * localized texts and flags in the saved data. Most tests first close the announcement and open
 * the wood box through OpenBox, because the box's UI is the way into settings, the shop and the
 * catalogue. Restart reloads the game from the save, so the tests can check that never-show flags
 * and the stored game version carry over. Text cuts each localized string to 30 characters so that
 * it matches what ls prints.
 */
using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The small panels (issue 11, jobs 2-7): tips and their arrows, the announcement, the credits and
/// thanks page, the guide videos, the wood-box menu, the error cross and the crowding letter; the
/// wood-box tabs, the scroll bars beside the lists and the creature panel's drag (issue 17).
/// </summary>
public class PanelsTests : GameTest
{
    /// <summary>
    /// Hierarchy paths used as command targets. Get1Egg is the shop button that the tests hold for
    /// 1.1 s to ask for one egg, which a full garden or too few coins can refuse.
    /// </summary>
    private const string Box = "Game/World/Garden/WoodBox";
    private const string Settings = "Game/Canvas/GameUI/SettingPage";
    private const string Get1Egg = "Game/Canvas/GameUI/ShoppingPage/Eggs/EggDetail/Get1";
    private const string Menu = "Game/Canvas/WoodBoxUI";

    /// <summary>
    /// Both are looked up on each access, so they follow whatever singleton instance is current,
    /// including after Restart.
    /// </summary>
    private static GameData Data => MonoSingleton<SaveManager>.Instance.gameData;
    private static Tips Tip => MonoSingleton<Tips>.Instance;

    /// <summary>The start of a localized text, as ls shows it (long texts are cut).</summary>
    private static string Text(uint id)
    {
        // Math.Min keeps a short text whole: a 12-character text gives Substring(0, 12), where
        // Substring(0, 30) would throw ArgumentOutOfRangeException.
        var text = MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization(id);
        return text.Substring(0, Math.Min(30, text.Length));
    }

    /// <summary>
    /// The 0.1 s wait gives the opened UI time to settle before the next command runs.
    /// </summary>
    private void OpenBox() => Do("click Game/Canvas/Announcement/Close", "click " + Box, "wait 0.1");

    private void OpenSettings()
    {
        OpenBox();
        Do("click Game/Canvas/GameUI/Setting");
    }

    /// <summary>
    /// The Vector3 arguments convert to Vector2, so z is dropped and only x and y are compared,
    /// with half a unit allowed.
    /// </summary>
    private static bool Near(Vector3 a, Vector3 b) => Vector2.Distance(a, b) < 0.5f;

    [Fact]
    public void TheTimedTipHidesItselfAndTheClosableOneWaitsForItsButton()
    {
        // After the egg's tip with its never-show toggle, the timed tip hides the toggle and its label.
        OpenBox();
        // Buying an egg first shows the egg's tip with its never-show toggle, so the timed tip is
        // then checked to hide a toggle left over from it.
        Do("hold " + Get1Egg + " 1.1", "wait 1.5", "click Game/Canvas/GameUI/Setting");
        string timed = Do("set " + Settings + "/StopGenerrateMud on", "ls Game/Canvas/Tips");
        Assert.Contains(Text(81), timed);
        Assert.DoesNotContain("NeverShow", timed);
        // Shown again before it hides, the timed tip counts its time from the start.
        Do("wait 2", "set " + Settings + "/StopGenerrateMud off", "set " + Settings + "/StopGenerrateMud on");
        // Shown again at 2 s, the tip is still listed 2.5 s later (4.5 s after it first appeared)
        // and gone 0.6 s after that, so its timer restarted at the second showing.
        Assert.Contains("TipText", Do("wait 2.5", "ls Game/Canvas/Tips"));
        Assert.DoesNotContain("TipText", Do("wait 0.6", "ls Game/Canvas/Tips"));

        // The closable tip shown while a timed one counts stays until its button.
        Do("set " + Settings + "/StopGenerrateMud off", "set " + Settings + "/StopGenerrateMud on", "wait 1");
        // The wallpaper button's tip is still listed after 3.5 s, longer than the timed tip lasts,
        // and only its CloseBtn removes it.
        string closable = Do("click " + Settings + "/DesktopWallPaperButton", "wait 3.5", "ls Game/Canvas/Tips");
        Assert.Contains(Text(12), closable);
        Assert.Contains("CloseBtn", closable);
        Assert.DoesNotContain("TipText", Do("click Game/Canvas/Tips/T/CloseBtn", "ls Game/Canvas/Tips"));

        // A toggle tip with no callback shows its text and a toggle that can be ticked.
        Tip.ShowTip("No callback", "Never", 0.1f);
        Assert.Contains("toggle=on", Do("wait 0.2", "set Game/Canvas/Tips/T/NeverShow on", "ls Game/Canvas/Tips"));
    }

    [Fact]
    public void AFullGardenRefusesTheEggWithTheMushroomArrowsAndItsNeverShowAgainIsSavedAndHonoured()
    {
        OpenBox();
        // 350 coins and seven held buys take the garden from its three starting mushrooms to 10 of
        // 10, as MushroomNums shows, so the eighth hold is refused for lack of space.
        GameManager.Instance.coins = 350;
        for (int i = 0; i < 7; i++) Do("hold " + Get1Egg + " 1.1", "wait 0.2");
        Assert.Contains("10/10", Do("ls Game/Canvas/GameUI/MushroomNums"));

        // Both arrow panels are listed in the same Do as the hold, so their positions are read
        // before the 2.1 s wait after which the arrow and the mushroom-count animator are gone.
        string refused = Do("hold " + Get1Egg + " 1.1", "ls Game/Canvas/ErrorArrowTip", "ls Game/Canvas/ErrorArrow2");
        Assert.Contains("Arrow (940, 590)", refused);
        Assert.Contains("ErrorArrow2 (960, 584)", refused);
        Assert.True(Tip.mushroomNumAnimator.enabled);
        string tip = Do("wait 2.1", "ls Game/Canvas/Tips");
        Assert.Contains(Text(51), tip);
        Assert.Contains("NeverShow", tip);
        Assert.False(Tip.mushroomNumAnimator.enabled);
        Assert.DoesNotContain("  Arrow", Do("ls Game/Canvas/ErrorArrowTip"));

        // Ticking NeverShow and then closing stores the flag; after Restart it is read back, the
        // next refusal shows no tip and the count stays at 10.
        Do("set Game/Canvas/Tips/T/NeverShow on", "click Game/Canvas/Tips/T/CloseBtn");
        Restart();
        Assert.True(Data.neverShowMaxMushroomTip);
        OpenBox();
        Assert.DoesNotContain("TipText", Do("hold " + Get1Egg + " 1.1", "wait 2.1", "ls Game/Canvas/Tips"));
        Assert.Equal(10, MonoSingleton<Garden>.Instance.currentMushroom);
        // At the garden's last level there is no upgrade for the second arrow to point at.
        Data.GardenDataDic[Data.currentGarden].level = 2;
        Assert.DoesNotContain("ErrorArrow2 (960, 584)", Do("hold " + Get1Egg + " 1.1", "ls Game/Canvas/ErrorArrow2"));
    }

    [Fact]
    public void TooFewCoinsRefuseTheEggWithTheCoinArrow()
    {
        OpenBox();
        // With 10 coins the egg is refused: the coins and the three mushrooms stay as they were,
        // and only the coin animator runs until 2.1 s later.
        GameManager.Instance.coins = 10;
        string refused = Do("hold " + Get1Egg + " 1.1", "ls Game/Canvas/ErrorArrowTip");
        Assert.True(Tip.coinNumAnimator.enabled);
        Assert.Contains("Arrow (940, 590)", refused);
        Assert.Equal(10, GameManager.Instance.coins);
        Assert.Equal(3, MonoSingleton<Garden>.Instance.currentMushroom);
        Do("wait 2.1");
        Assert.False(Tip.coinNumAnimator.enabled);
        Assert.DoesNotContain("  Arrow", Do("ls Game/Canvas/ErrorArrowTip"));
    }

    [Fact]
    public void TheAnnouncementShowsOnANewGameOnANewVersionAndFromItsButton()
    {
        // On a new game the announcement is open and shows both of these texts.
        string welcome = Do("ls Game/Canvas/Announcement");
        Assert.Contains(Text(60), welcome);
        Assert.Contains(Text(55), welcome);
        Assert.Contains("(inactive)", Do("click Game/Canvas/Announcement/Close", "ls Game/Canvas/Announcement"));

        Do("click " + Box, "click Game/Canvas/GameUI/Announcement");
        Assert.Contains(Text(60), Do("ls Game/Canvas/Announcement"));
        Assert.Contains("(inactive)", Do("ls Game/Canvas/GameUI"));

        // After a restart with the same stored version the announcement stays closed, and its
        // button now shows a different text.
        Restart();
        Assert.Contains("(inactive)", Do("ls Game/Canvas/Announcement"));
        Assert.Contains(Text(62), Do("click " + Box, "click Game/Canvas/GameUI/Announcement", "ls Game/Canvas/Announcement"));
        // A stored version that differs from Application.version reopens the announcement on the
        // next start, and that start stores the current version.
        Data.gameVersion = "0.9";
        Restart();
        Assert.Contains(Text(62), Do("ls Game/Canvas/Announcement"));
        Assert.Equal(Application.version, Data.gameVersion);
    }

    [Fact]
    public void EachCreditsButtonLaunchesItsDollAndOpensTheThanksPageTheFirstDollReachesTheAchievement()
    {
        OpenSettings();
        Do("click " + Settings + "/DevelopmentButton");
        // A single Do lists the thanks page, the dolls and the tips half a second after the first
        // credits button, so one string holds all three for the checks below.
        string first = Do("click Game/Canvas/Credits/Credits1", "wait 0.5", "ls Game/Canvas/CreditsThanksPage", "ls Game/World/Dolls",
            "ls Game/Canvas/Tips");
        Assert.Contains(Text(300), first);
        Assert.Contains(Text(301), first);
        Assert.DoesNotContain("ThanksName", first);
        Assert.Contains("CreditsDoll(Clone)", first);
        Assert.Contains(Text(83), first);

        // The never-show flag is saved as soon as it is ticked, so the tip stays away when the
        // third button opens its page with a thanks name.
        Do("set Game/Canvas/Tips/T/NeverShow on", "click Game/Canvas/Tips/T/CloseBtn");
        Assert.True(Data.neverShowCreditsDollTip);
        string names = Do("click Game/Canvas/Credits/Credits3", "wait 0.5", "ls Game/Canvas/CreditsThanksPage", "ls Game/Canvas/Tips");
        Assert.Contains(Text(304), names);
        Assert.Contains("ThanksName (960, 540): text=\"Friend C\"", names);
        Assert.DoesNotContain("TipText", names);

        // A button launches its one doll again.
        string dolls = Do("click Game/Canvas/Credits/Credits1", "wait 1.5", "ls Game/World/Dolls");
        // Splitting on the doll's name gives one more piece than there are dolls, so 3 pieces mean
        // 2 dolls: the second click added a doll instead of replacing the first one.
        Assert.Equal(2, dolls.Split(new[] { "CreditsDoll(Clone)" }, StringSplitOptions.None).Length - 1);
        Assert.Contains("(inactive)", Do("click Game/Canvas/CreditsThanksPage/Close", "ls Game/Canvas/CreditsThanksPage"));
        Assert.Contains("(inactive)", Do("click Game/Canvas/Credits/Close", "ls Game/Canvas/Credits"));
    }

    [Fact]
    public void TheGuideVideoPlaysTheCurrentClipWithItsDescriptionWrapsAroundDragsAndHidesOnFocusLoss()
    {
        OpenSettings();
        // The description is on the canvas and the video under Game/Late; Previous from the first
        // clip wraps around to the third.
        string shown = Do("click " + Settings + "/GuideButton", "ls Game/Canvas/GuideVideoUI/GuideVideo", "ls Game/Late/GuideVideo");
        Assert.Contains(Text(400), shown);
        Assert.Contains("video=Guide1 playing", shown);

        string previous = Do("click Game/Canvas/GuideVideoUI/GuideVideo/Previous", "ls Game/Canvas/GuideVideoUI/GuideVideo", "ls Game/Late/GuideVideo");
        Assert.Contains(Text(402), previous);
        Assert.Contains("video=Guide3 playing", previous);
        Assert.Contains("video=Guide1 playing", Do("click Game/Canvas/GuideVideoUI/GuideVideo/Next", "ls Game/Late/GuideVideo"));
        // Dragged by (100, -50), the panel moves from (960, 540) to (1060, 490).
        Assert.Contains("GuideVideo (1060, 490)", Do("drag Game/Canvas/GuideVideoUI/GuideVideo 100 -50", "ls Game/Canvas/GuideVideoUI"));

        // A click at (-5, -5) lies outside the screen and hides the video. The button then reopens
        // it on the first clip, and a second press stops the playback.
        Assert.Contains("(inactive)", Do("mouse -5 -5", "click", "ls Game/Canvas/GuideVideoUI/GuideVideo"));
        Assert.Contains(Text(400), Do("click " + Settings + "/GuideButton", "ls Game/Canvas/GuideVideoUI/GuideVideo"));
        Assert.DoesNotContain("playing", Do("click " + Settings + "/GuideButton", "ls Game/Late/GuideVideo"));
    }

    [Fact]
    public void TheWoodBoxMenuFollowsTheBoxAndItsZoomAndWaterButtonsWork()
    {
        // Expected menu point: the box's screen position raised by 1.2 × pixel scale × 2, which is
        // 2.4 at scale 1 and 4.8 at scale 2, so the check after ScaleBig shows that the menu
        // follows the zoom.
        Func<Vector3> expected = () => GameManager.Instance.mainCamera.WorldToScreenPoint(WoodBox.Instance.transform.position) +
                                       new Vector3(0f, 1.2f, 0f) * CameraController.currentPxScale * 2;
        OpenBox();
        var menu = Object.FindObjectOfType<WoodBoxUI>();
        Assert.True(Near(expected(), menu.transform.position));
        Assert.Contains("image=unWallpaperSprite", Do("ls " + Menu + "/Wallpaper"));

        Do("click " + Menu + "/ScaleBig", "wait 0.2");
        Assert.Equal(2, CameraController.currentPxScale);
        Assert.True(Near(expected(), menu.transform.position));
        Do("click " + Menu + "/ScaleSmall", "wait 0.2");
        Assert.Equal(1, CameraController.currentPxScale);

        // The menu's Water button brings out the bottle and hides both the GameUI and the menu.
        Do("click " + Menu + "/Water");
        Assert.Contains("Bottle", Do("ls Game/World/Water"));
        Assert.Contains("(inactive)", Do("ls Game/Canvas/GameUI"));
        Assert.Contains("(inactive)", Do("ls " + Menu));
    }

    [Fact]
    public void TheErrorCrossFollowsTheMouseAndHidesAtTheEndOfItsAnimation()
    {
        OpenBox();
        Do("click Game/Canvas/GameUI/MushroomList", "wait 0.2");
        // Info on a card with none owned shows the cross. Placed by mouse 500 400, it lists at
        // (510, 430). Replace strips the parent's own name, so after 1 s only a remaining Cross
        // child could match.
        Assert.Contains("Cross", Do("click Game/Canvas/GameUI/MushroomsPage/mushroomList/Content/Card2/Info", "ls Game/Canvas/ErrorCross"));
        Assert.Contains("ErrorCross (510, 430)", Do("mouse 500 400", "ls Game/Canvas/ErrorCross"));
        Assert.DoesNotContain("Cross (", Do("wait 1", "ls Game/Canvas/ErrorCross").Replace("ErrorCross (", ""));
    }

    [Fact]
    public void TheCrowdingLetterOpensItsTipWhoseNeverShowAgainEndsTheLetters()
    {
        Do("click Game/Canvas/Announcement/Close");
        var garden = MonoSingleton<Garden>.Instance;
        // The counts are set directly to 18 of 30 before the debug chord, and the letter then
        // appears.
        garden.currentMushroom = 18;
        garden.maxMushroom = 30;
        Assert.Contains("  Letter", Do("key LeftControl+CapsLock+LeftShift+LeftAlt+Alpha1", "ls Game/Canvas/LetterMessage"));

        string tip = Do("click Game/Canvas/LetterMessage/Letter", "wait 1.1", "ls Game/Canvas/Tips");
        Assert.Contains(Text(55), tip);
        Assert.Contains("NeverShow", tip);
        Do("set Game/Canvas/Tips/T/NeverShow on");
        Assert.True(Data.neverShowMessageTip);

        // The garden is looked up again after Restart and its counts are set again before the same
        // chord.
        Restart();
        Do("click Game/Canvas/Announcement/Close");
        garden = MonoSingleton<Garden>.Instance;
        garden.currentMushroom = 18;
        garden.maxMushroom = 30;
        Assert.DoesNotContain("  Letter", Do("key LeftControl+CapsLock+LeftShift+LeftAlt+Alpha1", "ls Game/Canvas/LetterMessage"));
    }

    [Fact]
    public void TheChosenTabIsRaisedScrollBarsAndListsMoveEachOtherAndTheCreaturePanelDrags()
    {
        OpenBox();
        string tabs = Do("click Game/Canvas/GameUI/Gardens", "ls Game/Canvas/GameUI");
        // The chosen tab lists at y 528 with its selected background, and an unchosen one at 524.
        Assert.Contains("Gardens (960, 528): toggle=on\n    Background (960, 528): image=GardensBackSelected", tabs);
        Assert.Contains("Shopping (960, 524): toggle=off\n    Background (960, 524): image=ShoppingBack\n", tabs);

        var ui = WoodBox.Instance.gameUI.transform;
        var slider = ui.Find("ScrollBar/Slider").GetComponent<UnityEngine.UI.Slider>();
        var cards = ui.Find("MushroomsPage/mushroomList").GetComponent<UnityEngine.UI.ScrollRect>();
        // Slider and list run in opposite directions: slider 0.75 puts the list at 0.25, which is
        // 1 minus the value.
        Do("click Game/Canvas/GameUI/MushroomList", "set Game/Canvas/GameUI/ScrollBar/Slider 0.75");
        Assert.Equal(0.25f, cards.verticalNormalizedPosition, 3);
        // The status bar's info button scrolls the cards to its mushroom: the slider follows.
        Do("click Game/Canvas/GameUI/Close", "rclick Game/World/Garden/ORNAMENT_Fence(Clone)/Mushrooms/MushRoom_003",
            "click Game/Canvas/StatusBar/InfoBtn", "wait 0.5");
        // After the info button scrolls the cards, the slider has moved off 0.75 and again equals
        // 1 minus the list position.
        Assert.NotEqual(0.75f, slider.value);
        Assert.Equal(1f - cards.verticalNormalizedPosition, slider.value, 3);
        Do("click Game/Canvas/GameUI/Shopping", "click Game/Canvas/GameUI/ShoppingPage/OrnamentListToogle",
            "set Game/Canvas/GameUI/ShoppingPage/ScrollBar/Slider 0.5");
        Assert.Equal(0.5f, ui.Find("ShoppingPage/OrnamentShop/OrnamentList").GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition, 3);

        Do("click Game/Canvas/GameUI/Setting", "click " + Settings + "/AnimalButton");
        // Dragged by (200, -100), the creature panel moves from (960, 540) to (1160, 440).
        Assert.Contains("AnimalPanel (1160, 440)", Do("drag Game/Canvas/AnimalPanel 200 -100", "ls Game/Canvas/AnimalPanel"));
    }
}
