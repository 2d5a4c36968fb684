using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The new-game tutorial (issue 11, job 1): each step's arrow at its target, the step done by the
/// player, steps already done skipped, progress saved and resumed, the last step marks it finished.
/// </summary>
public class TutorialTests : GameTest
{
    private const string Box = "Game/World/Garden/WoodBox";
    private const string Fence = "Game/World/Garden/ORNAMENT_Fence(Clone)";
    private const string Settings = "Game/Canvas/GameUI/SettingPage";

    private static TutorialManager Tutorial => MonoSingleton<TutorialManager>.Instance;
    private static GameData Data => MonoSingleton<SaveManager>.Instance.gameData;

    /// <summary>The tutorial's mushroom: the starter garden's mound.</summary>
    private static MushRoom First => MonoSingleton<Garden>.Instance.currentMushrooms[0];

    /// <summary>What ls shows of the current arrow (its animation is the step's).</summary>
    private string Arrow() => Do("ls " + PathOf(Tutorial.arrow));

    /// <summary>Does a step and returns the step the tutorial is at then.</summary>
    private int After(params string[] commands)
    {
        Do(commands);
        Do("wait 0.1");
        return Tutorial.currentStep;
    }

    private void OpenMound()
    {
        for (int i = 0; i < 6 && First.growthType == MushroomGrowthType.Mound; i++) Do("click " + PathOf(First));
        Do("wait 0.1");
    }

    /// <summary>Zooms in on the mushroom and, unless told, back out (zoomed in, the fence is off the screen).</summary>
    private void Zoom(bool back = true)
    {
        Do("hover " + PathOf(First), "scroll 1", "wait 0.1");
        if (back) Do("hover " + PathOf(First), "scroll -1", "wait 0.1");
    }

    [Fact]
    public void EachStepShowsItsArrowAndEndsWhenThePlayerDoesItUntilTheLastMarksTheTutorialFinished()
    {
        // The first step waits for the mound to break open.
        Do("wait 2");
        Assert.Equal(0, Tutorial.currentStep);
        Assert.Contains("animator Arrow_Down_Left", Arrow());

        OpenMound();
        Assert.Equal(1, Tutorial.currentStep);
        Assert.Contains("animator MouseScroll", Arrow());
        Assert.Contains("TutorialOK", Do("ls Game/TutorialCanvas"));
        Zoom();
        Assert.Equal(2, Tutorial.currentStep);
        Assert.Equal(3, After("rclick " + PathOf(First)));
        Assert.Contains("StatusBar/Grab/TutorialArrow(Clone)", PathOf(Tutorial.arrow));
        Assert.Equal(4, After("click Game/Canvas/StatusBar/Grab"));
        Assert.Equal(5, After("rclick " + PathOf(First)));
        Assert.Contains("animator Hold_Right", Arrow());
        Assert.Equal(6, After("rhold " + Fence + " 1.5"));
        Assert.Equal(7, After("mouse 1500 150", "click"));
        Assert.Equal(8, After("rhold " + PathOf(First) + " 1.5"));
        Assert.Equal(9, After("mouse 400 150", "click"));

        // Opening the box opens the shop too, so the shop step is skipped.
        Assert.Equal(11, After("click " + Box));
        Assert.Equal(12, After("hold Game/Canvas/GameUI/ShoppingPage/Eggs/EggDetail/Get1 1.1"));
        Assert.Contains("animator Arrow_Water", Arrow());
        Assert.Equal(13, After("click Game/Canvas/GameUI/Water"));
        Assert.Equal(15, After("hold Game/World/Water 3.5"));
        Assert.Equal(16, After("click " + Box));
        Assert.Equal(17, After("click Game/Canvas/GameUI/Setting"));
        // The settings page is still open after full screen, so its step is skipped.
        Assert.Equal(19, After("click " + Settings + "/WallpaperButton"));
        Assert.Equal(20, After("click " + Settings + "/ChangeSceneButton"));
        Assert.Equal(22, After("click " + Settings + "/WallpaperButton"));
        Assert.Equal(-1, After("click " + Settings + "/GuideButton"));

        Assert.True(Data.isFinishedTutorial);
        Assert.Equal(23, Data.currentTutorialStep);
        Assert.DoesNotContain("TutorialArrow(Clone)", Do("ls Game"));
        Restart();
        Assert.Equal(-1, Tutorial.currentStep);
        Assert.DoesNotContain("TutorialArrow(Clone)", Do("wait 1", "ls Game"));
    }

    [Fact]
    public void ProgressIsSavedAndARestartResumesAtTheSavedStep()
    {
        OpenMound();
        Zoom();
        Assert.Equal(2, Data.currentTutorialStep);

        Restart();
        Do("wait 0.5");
        Assert.Equal(2, Tutorial.currentStep);
        Assert.Contains("animator Arrow_Down_Right", Arrow());
    }

    [Fact]
    public void AStepDoneBeforeItsTurnIsSkippedAndTheOkMarkHidesAtTheEndOfItsAnimation()
    {
        Zoom(back: false);
        Assert.Equal(0, Tutorial.currentStep);

        OpenMound();
        Assert.Equal(2, Tutorial.currentStep);
        Assert.Equal(2, Data.currentTutorialStep);
        Assert.Contains("TutorialOK", Do("ls Game/TutorialCanvas"));
        Assert.DoesNotContain("TutorialOK", Do("wait 1.1", "ls Game/TutorialCanvas"));
    }

    [Fact]
    public void AStepIsDoneOnceByItsClickOrCustomEventAndOnlyWhileItIsShown()
    {
        var box = MonoSingleton<WoodBox>.Instance.gameObject;
        TutorialStep Step(TutorialAction action) =>
            new TutorialStep { animateName = "Arrow_Down_Left", targetGameObject = box, requiredAction = action };
        var steps = new List<TutorialStep>
            { Step(TutorialAction.LeftClick), Step(TutorialAction.LeftClick), Step(TutorialAction.Custom), Step(TutorialAction.Custom), Step(TutorialAction.Custom) };
        Do("wait 0.5");
        Tutorial.Setup(steps);
        Tutorial.StartTutorial();

        // Two steps on the same target: each click does one.
        Assert.Equal(1, After("click " + Box));
        Assert.Equal(2, After("click " + Box));

        // A custom step done through its component moves one step on.
        box.GetComponent<TutorialComponent>().TriggerCustomComplete();
        Assert.Equal(3, Tutorial.currentStep);

        // A custom step's event moves the tutorial only while the step is shown, once however often it was shown.
        steps[2].InvokeCustomComplete();
        Assert.Equal(3, Tutorial.currentStep);
        Tutorial.StartTutorial(3);
        steps[3].InvokeCustomComplete();
        Assert.Equal(4, Tutorial.currentStep);
        Tutorial.End();
        steps[4].InvokeCustomComplete();
        Assert.Equal(-1, Tutorial.currentStep);
    }
}
