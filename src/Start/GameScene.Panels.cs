/*
 * Wires the small in-game panels onto objects already made under the shared canvases, gameUI,
 * garden, late and prefabs: it creates children, adds behaviour components and fills their fields,
 * either directly or by field name through Set. Animations are built in code, where Clip makes a
 * clip and Controller turns clips into an AnimatorController driven by bools. BuildPanels calls
 * BuildCredits and BuildGuideVideo, and hands the guide panel that BuildGuideVideo returns to the
 * new-game steps. settingPage must already hold its SettingPage component and GuideButton child,
 * because BuildCredits, BuildGuideVideo and the new-game steps all read them.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Z.UI;

/// <summary>
/// The small panels: tips and their arrows, the error cross, the announcement, the wood-box menu,
/// the crowding letter, credits and thanks, the guide videos, the wish list, and the tutorial with
/// its new-game steps.
/// </summary>
public static partial class GameScene
{
    private static void BuildPanels()
    {
        // The TipCanvas behaviour gets the Canvas of the same tipCanvas object it sits on.
        tipCanvas.AddComponent<TipCanvas>().tipCanvas = tipCanvas.GetComponent<Canvas>();

        var arrows = UI(canvas, "ErrorArrowTip");
        // Both error arrows share this one controller; its 0.5 second clip loops because Clip gets
        // no end event.
        var arrowFlash = Controller("ErrorArrow", Clip("ErrorArrow", 0.5f));
        UI(arrows, "Arrow", typeof(Image), typeof(Animator)).GetComponent<Animator>().runtimeAnimatorController = arrowFlash;
        var arrowTip = arrows.AddComponent<ErrorArrowTip>();
        // The second arrow is a sibling on the canvas rather than a child of ErrorArrowTip, yet it
        // flashes with the same controller.
        arrowTip.errorArrowAnimator2 = UI(canvas, "ErrorArrow2", typeof(Image), typeof(Animator)).GetComponent<Animator>();
        arrowTip.errorArrowAnimator2.runtimeAnimatorController = arrowFlash;

        var tips = UI(canvas, "Tips", typeof(UIReferenceComponent));
        // The name before the underscore becomes the child's name, which is how the next Find("T")
        // and the later Get calls reach it.
        Parts(tips, "T_RectTransform");
        var body = tips.transform.Find("T").gameObject;
        Parts(body, "TipImage_Image", "TipText_TextMeshProUGUI", "CloseBtn_Button", "NeverShow_Toggle");
        // CoinNums and MushroomNums must already exist under gameUI; if Find returns null, reading
        // gameObject throws.
        var coinNums = gameUI.transform.Find("CoinNums").gameObject;
        var mushroomNums = gameUI.transform.Find("MushroomNums").gameObject;
        var tip = tips.AddComponent<Tips>();
        tip.ui = tips.GetComponent<UIReferenceComponent>();
        tip.tipToggle = Get<Toggle>(body, "NeverShow");
        // The toggle's label is a new NeverShowText child carrying its own TextMeshProUGUI.
        tip.tipToggleText = UI(tip.tipToggle.gameObject, "NeverShowText").AddComponent<TextMeshProUGUI>();
        tip.errorArrowTip = arrowTip;
        tip.coinText = coinNums.transform;
        tip.mushroomText = mushroomNums.transform;
        tip.coinNumText = coinNums.GetComponent<TextMeshProUGUI>();
        tip.mushroomNumText = mushroomNums.GetComponent<TextMeshProUGUI>();
        // The counters flash while their animator is on (Tips turns it on for a refused buy).
        var flicker = Controller("NumFlicker", Clip("NumFlicker", 0.25f));
        tip.coinNumAnimator = coinNums.AddComponent<Animator>();
        tip.mushroomNumAnimator = mushroomNums.AddComponent<Animator>();
        // A single looping 0.25 second flicker controller is shared by both counters.
        tip.coinNumAnimator.runtimeAnimatorController = tip.mushroomNumAnimator.runtimeAnimatorController = flicker;
        tip.coinNumAnimator.enabled = tip.mushroomNumAnimator.enabled = false;
        tip.gardenListToggle = (RectTransform)gameUI.transform.Find("Gardens");
        tip.showTime = 2f;
        tip.mushroomNumColor = tip.coinColor = Color.white;

        var cross = UI(canvas, "ErrorCross");
        var crossAnimation = UI(cross, "Cross", typeof(Image), typeof(Animator), typeof(ErrorCrossHideAnimEvent));
        // The 0.8 second clip does not loop and sends InvisibleErrorCross at its end. Animation
        // events reach components on the animated object, which is why ErrorCrossHideAnimEvent is
        // added to Cross.
        crossAnimation.GetComponent<Animator>().runtimeAnimatorController =
            Controller("ErrorCross", Clip("ErrorCross", 0.8f, "InvisibleErrorCross"));
        // Set returns the component it filled, so the ErrorCross can be stored on gameManager in
        // the same step.
        gameManager.errorCross = Set(cross.AddComponent<ErrorCross>(), ("animator", crossAnimation.GetComponent<Animator>()));

        var announcement = UI(canvas, "Announcement");
        Parts(announcement, "Hello_TextMeshProUGUI", "Hello2_TextMeshProUGUI", "Title_TextMeshProUGUI",
            "Content_TextMeshProUGUI", "Close_Button");
        var notice = announcement.AddComponent<Announcement>();
        Set(notice, ("announcementHello", Get<TextMeshProUGUI>(announcement, "Hello")),
            ("announcementHello2", Get<TextMeshProUGUI>(announcement, "Hello2")),
            ("announcementTitle", Get<TextMeshProUGUI>(announcement, "Title")),
            ("announcementContent", Get<TextMeshProUGUI>(announcement, "Content")));
        // Closing only deactivates the panel; its texts stay as they were set.
        Get<Button>(announcement, "Close").onClick.AddListener(() => announcement.SetActive(false));
        announcement.SetActive(false);
        gameManager.gameAnnouncement = notice;

        var letter = UI(canvas, "LetterMessage");
        Parts(letter, "Letter_Button");
        var letterMessage = letter.AddComponent<LetterMessage>();
        letterMessage.letterButton = Get<Button>(letter, "Letter");
        // The letter button starts hidden, and the pool of mushrooms gets the LetterMessage that
        // owns it.
        letterMessage.letterButton.gameObject.SetActive(false);
        Set(mushRoomPool, ("letterMessage", letterMessage));

        var menu = UI(canvas, "WoodBoxUI");
        Parts(menu, "Top_Button", "Mute_Button", "Wallpaper_Button", "Water_Button", "ScaleBig_Button", "ScaleSmall_Button",
            "MinSize_Button", "Top_Image", "Mute_Image", "Wallpaper_Image");
        var woodBoxUI = menu.AddComponent<WoodBoxUI>();
        woodBoxUI.cameraController = cameraController;
        Set(woodBoxUI, ("water", water), ("offset", new Vector3(0f, 1.2f, 0f)),
            ("topButton", Get<Button>(menu, "Top")), ("muteButton", Get<Button>(menu, "Mute")),
            ("backGroundButton", Get<Button>(menu, "Wallpaper")), ("waterButton", Get<Button>(menu, "Water")),
            ("scaleBigButton", Get<Button>(menu, "ScaleBig")), ("scaleSmallButton", Get<Button>(menu, "ScaleSmall")),
            ("minSizeButton", Get<Button>(menu, "MinSize")));
        // BlankSprites fills each named sprite field of the WoodBoxUI.
        BlankSprites(woodBoxUI, "nonTopSprite", "nonTopPressSprite", "topSprite", "topPressSprite", "unMuteSprite",
            "unMutePressSprite", "muteSprite", "mutePressSprite", "unWallpaperPressedSprite", "wallpaperSprite",
            "wallpaperPressSprite");
        // The window starts in its small mode: the wallpaper button shows so until the mode changes.
        Set(woodBoxUI, ("unWallpaperSprite", Get<Image>(menu, "Wallpaper").sprite = BlankSprite("unWallpaperSprite")));
        // The WoodBox found under the garden gets this menu, so the menu can only be reached
        // through that object.
        Set(Get<WoodBox>(garden, "WoodBox"), ("woodBoxUI", woodBoxUI));

        BuildCredits();
        var guideVideoPage = BuildGuideVideo();

        var wishList = UI(canvas, "WishListStore");
        Parts(wishList, "WishList_Button", "Close_Button");
        Set(wishList.AddComponent<WishListStore>(), ("wishListButton", Get<Button>(wishList, "WishList")),
            ("closeButton", Get<Button>(wishList, "Close")));

        // The tutorial's click steps on world objects (the wood box) hear the click through the event system.
        mainCamera.AddComponent<UnityEngine.EventSystems.Physics2DRaycaster>();
        // The OK clip lasts 1 second, does not loop and ends by sending OkAnimateFinish to the
        // tutorialOK component on the same object.
        var ok = UI(tutorialCanvas, "TutorialOK", typeof(Animator), typeof(tutorialOK));
        ok.GetComponent<Animator>().runtimeAnimatorController = Controller("TutorialOK", Clip("TutorialOK", 1f, "OkAnimateFinish"));
        var tutorial = tutorialCanvas.AddComponent<TutorialManager>();
        tutorial.tutorialCanvas = tutorialCanvas.GetComponent<Canvas>();
        tutorial.finishedOKAnimation = (RectTransform)ok.transform;
        // The arrow is built under prefabs and given to the TutorialManager as arrowPrefab, so it
        // serves as a template rather than as a shown arrow.
        var arrow = UI(prefabs, "TutorialArrow", typeof(Animator));
        var tutorialArrow = arrow.AddComponent<TutorialArrow>();
        tutorialArrow.animator = arrow.GetComponent<Animator>();
        // One bool per step animation (TutorialStep.animateName): the arrow plays it while it is on.
        tutorialArrow.animator.runtimeAnimatorController = Controller("TutorialArrow", Clip("Default", 1f),
            new[] { "Arrow_Down_Left", "Arrow_Down_Right", "Arrow_Up_Left", "Arrow_Water", "Empty", "Hold_Left", "Hold_Right", "MouseScroll" }
                .Select(name => (name, Clip(name, 1f))).ToArray());
        tutorialArrow.hintText = UI(arrow, "Text").AddComponent<Text>();
        tutorial.arrowPrefab = arrow;

        // The new-game steps (after SaveManager: they start from the garden the load made).
        var waterButton = gameUI.transform.Find("Water").gameObject;
        // WaterUI idles on WaterIdle and plays WaterShow while isShow is on.
        waterButton.AddComponent<Animator>().runtimeAnimatorController =
            Controller("WaterUI", Clip("WaterIdle", 1f), ("isShow", Clip("WaterShow", 1f)));
        var waterUI = waterButton.AddComponent<WaterUI>();
        Set(waterUI, ("waterFrame", UI(waterButton, "Frame").AddComponent<Image>()));
        // The steps component lives under late, next to the guide video player.
        var steps = Child(late, "NewGameGenerate").AddComponent<NewGameGenerate>();
        var shopping = gameUI.transform.Find("ShoppingPage");
        // Every reference is looked up by path at this point, so the Shopping, Setting,
        // WallpaperButton, ChangeSceneButton and GuideButton children and the StatusBar/Grab
        // button must already exist.
        Set(steps, ("shoppingToggle", gameUI.transform.Find("Shopping")), ("settingToggle", gameUI.transform.Find("Setting")),
            ("settingPage", settingPage.GetComponent<SettingPage>()),
            ("wallPaperBtn", settingPage.transform.Find("WallpaperButton").gameObject),
            ("step2ShoppingPage", shopping.GetComponent<ShoppingPage>()),
            ("step3EggDetail", shopping.GetComponentInChildren<EggDetail>(true)), ("waterUI", waterUI),
            ("waterButton", waterButton.GetComponent<Button>()), ("waterCursor", water),
            ("statusButton", Get<Button>(canvas, "StatusBar/Grab")),
            ("waterParticle", water.GetComponentInChildren<ParticleSystem>(true)),
            ("changeSceneRect", settingPage.transform.Find("ChangeSceneButton")),
            ("videoTutorialButton", settingPage.transform.Find("GuideButton")), ("videoTutorialPage", guideVideoPage));
    }

    /// <summary>The credits list (opened from the settings page) and the thanks page.</summary>
    private static void BuildCredits()
    {
        var thanks = UI(canvas, "CreditsThanksPage", typeof(Image));
        Parts(thanks, "Title_TextMeshProUGUI", "Main_TextMeshProUGUI", "Names_ListView", "Close_Button");
        // Names becomes a list whose row template Name holds a ThanksName text.
        var names = ItemList(thanks.transform.Find("Names").gameObject, "Name", "ThanksName_TextMeshProUGUI");
        var page = thanks.AddComponent<CreditsThanksPage>();
        Set(page, ("backGroundImage", thanks.GetComponent<Image>()),
            ("thanksTextTitle", Get<TextMeshProUGUI>(thanks, "Title")),
            ("thanksTextMain", Get<TextMeshProUGUI>(thanks, "Main")), ("listView", names),
            ("smallBackground", BlankSprite("ThanksSmall")), ("bigBackground", BlankSprite("ThanksBig")));
        // Close only hides the thanks page; its list and texts remain.
        Get<Button>(thanks, "Close").onClick.AddListener(() => thanks.SetActive(false));
        thanks.SetActive(false);

        var dolls = Child(world, "Dolls");
        // The doll is a template under prefabs with physics, so the credit buttons can spawn
        // copies of it under Dolls.
        var doll = Child(prefabs, "CreditsDoll", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(CreditsDoll));
        doll.GetComponent<SpriteRenderer>().sprite = BlankSprite("CreditsDoll", 40, 40);
        // The collider is set to 0.4 by 0.4 world units, independent of the 40 by 40 sprite's
        // pixel size.
        doll.GetComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f);
        var credits = UI(canvas, "Credits");
        Parts(credits, "Credits1_Button", "Credits2_Button", "Credits3_Button", "Close_Button");
        // Three buttons get paired text ids. For i = 0, 1, 2 the title ids are 300, 302, 304 and
        // the content ids 301, 303, 305. Only the third (i == 2) has hasListName set and a filled
        // name list; the others get an empty array, not null.
        for (int i = 0; i < 3; i++)
        {
            var button = Get<Transform>(credits, "Credits" + (i + 1)).gameObject.AddComponent<CreditsButton>();
            Set(button, ("TitleID", (uint)(300 + 2 * i)), ("ContentID", (uint)(301 + 2 * i)), ("hasListName", i == 2),
                ("listName", i == 2 ? new[] { "Friend A", "Friend B", "Friend C" } : new string[0]), ("thanksPage", page),
                ("dollsParent", dolls.transform), ("creditsDoll_prefab", doll));
        }

        Get<Button>(credits, "Close").onClick.AddListener(() => credits.SetActive(false));
        credits.SetActive(false);
        // SettingPage must already be on settingPage, or GetComponent returns null before Set.
        Set(settingPage.GetComponent<SettingPage>(), ("creditsList", credits));
    }

    /// <summary>The guide video player and its panel; the settings guide button opens it. Returns the panel.</summary>
    private static RectTransform BuildGuideVideo()
    {
        // The VideoPlayer sits on a child of late, apart from the canvas UI it is driven with.
        var guide = Child(late, "GuideVideo", typeof(VideoPlayer));
        // The panel's controller sits on its parent, so a drag on the panel reaches it and moves the panel.
        var holder = UI(canvas, "GuideVideoUI");
        var panel = UI(holder, "GuideVideo");
        Parts(panel, "Description_TextMeshProUGUI", "Next_Button", "Previous_Button");
        var ui = holder.AddComponent<GuideVideoUIController>();
        ui.VideoCanvas = panel;
        ui.VideoDescriptionText = Get<TextMeshProUGUI>(panel, "Description");
        var controller = guide.AddComponent<GuideVideoController>();
        controller.videoPlayer = guide.GetComponent<VideoPlayer>();
        controller.guideVideoUIController = ui;
        // There are three entries: descriptions 400, 401 and 402, and clips Guide1 to Guide3 built
        // with 20, 25 and 30 as the second argument.
        controller.guideVideos = new GuideVideoController.GuideVideo[3];
        for (int i = 0; i < 3; i++)
        {
            controller.guideVideos[i].videoDescription = (uint)(400 + i);
            controller.guideVideos[i].videoClip = new VideoClip("Guide" + (i + 1), 20 + 5 * i);
        }

        // The buttons call the controller directly, so the UI controller only shows the panel and
        // its description.
        Get<Button>(panel, "Next").onClick.AddListener(controller.PlayNextVideo);
        Get<Button>(panel, "Previous").onClick.AddListener(controller.PlayPreviousVideo);
        Get<Button>(settingPage, "GuideButton").onClick.AddListener(controller.ToggleVideoCanvas);
        // The inner panel is returned, not its holder, because the new-game steps refer to the
        // visible panel.
        return (RectTransform)panel.transform;
    }

    /// <summary>A looping clip, or, with an end event, one that sends it when it ends.</summary>
    private static AnimationClip Clip(string name, float length, string endEvent = null)
    {
        // A clip loops only when it has no end event, so a one-shot clip stops on its last frame.
        var clip = new AnimationClip { name = name, length = length, isLooping = endEvent == null };
        // The event fires at time = length, on the clip's last frame; Clip("TutorialOK", 1f,
        // "OkAnimateFinish"), for example, sends it after 1 second.
        if (endEvent != null) clip.AddEvent(new AnimationEvent { functionName = endEvent, time = length });
        return clip;
    }

    /// <summary>
    /// A controller that plays its first clip, and each bool's clip while that bool is on (back to
    /// the first when it goes off).
    /// </summary>
    private static AnimatorController Controller(string name, AnimationClip first, params (string flag, AnimationClip clip)[] bools)
    {
        var controller = new AnimatorController { name = name };
        // The first motion added is the state the controller falls back to whenever a bool goes
        // off.
        var idle = controller.AddMotion(first);
        foreach (var (flag, clip) in bools)
        {
            controller.AddParameter(flag, AnimatorControllerParameterType.Bool);
            var state = controller.AddMotion(clip);
            // The bool's state can be entered from any state, so it interrupts whatever is
            // playing.
            var on = controller.AddAnyStateTransition(state);
            // Without this, the any-state transition would fire again on every frame while the
            // bool stays on and keep restarting the clip.
            on.canTransitionToSelf = false;
            on.AddCondition(AnimatorConditionMode.If, 0f, flag);
            // The exit needs the bool to be false, so a state lasts exactly as long as its bool
            // stays on.
            state.AddTransition(idle).AddCondition(AnimatorConditionMode.IfNot, 0f, flag);
        }

        return controller;
    }
}
