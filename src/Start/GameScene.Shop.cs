/*
 * Builds the shop page and the ornament catalogue in code. BuildShop finds ShoppingPage under
 * gameUI, registers its named parts, links the egg and ornament tabs, and sets up the six-egg
 * wheel and the egg detail with its three hatch animators. It then gives a ShoppingPage the config
 * of egg prices and odds. Ornaments returns one OrnamentSO per ornament, each made by Ornament<T>.
 * That method builds a prefab under prefabs with colliders, a drag controller and an Ornament
 * component, then runs a per-class callback that adds the ornament's looks, Light2D children and
 * animator controllers. Look, Light, Shake, Motion and BearDoll are the builders those callbacks
 * share.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Z.UI;

/// <summary>
/// The shopping page (ShoppingPage of the wood-box panel: the egg wheel with its detail, the
/// ornament catalogue with its detail panel), the egg prices and odds, and the ornaments with
/// their prefabs.
/// </summary>
public static partial class GameScene
{
    /// <summary>
    /// Expects gameUI to hold a ShoppingPage child with OrnamentShop, Eggs and ScrollBar children.
    /// Transform.Find returns null for a missing name, so the following .gameObject access would
    /// throw. Each Parts call lists names with a component suffix, and the later Get calls look
    /// those parts up by the name before the underscore.
    /// </summary>
    private static void BuildShop()
    {
        var page = gameUI.transform.Find("ShoppingPage").gameObject;
        // This UIReferenceComponent is the one the ShoppingPage receives as ui, read back with
        // GetComponent at the end of the method.
        page.AddComponent<UIReferenceComponent>();
        Parts(page, "OrnamentListToogle_Toggle", "eggBtn_Toggle", "OrnamentShop_RectTransform", "Eggs_RectTransform",
            "ScrollBar_RectTransform");

        // The egg and ornament tabs switch each other off; the eggs show first.
        var tabs = page.AddComponent<ToggleGroup>();
        foreach (var tab in new[] { "eggBtn", "OrnamentListToogle" }) Get<Toggle>(page, tab).group = tabs;
        // The egg tab is switched on only after both tabs share the group, so the group starts
        // with exactly one active tab.
        Get<Toggle>(page, "eggBtn").isOn = true;

        var shop = page.transform.Find("OrnamentShop").gameObject;
        Parts(shop, "OrnamentList_ListView", "OrnamentList_ToggleGroup");
        // The list items take the Ornament prefix with a sprite, a toggle, a selected mark and a
        // background each; the list is then tied to the page-level ScrollBar, a sibling of
        // OrnamentShop.
        ItemList(shop.transform.Find("OrnamentList").gameObject, "Ornament", "OrnamentSprite_Image", "Ornament_Toggle",
            "Selected_Image", "Background_Image");
        ScrollBarLink(shop.transform.Find("OrnamentList").gameObject, page.transform.Find("ScrollBar").gameObject);
        // The detail gets its own UIReferenceComponent, which ShoppingPage receives as detailui.
        var detail = UI(shop, "Detail", typeof(UIReferenceComponent));
        // OrnamentButton is listed three times, so one object carries a Button, an Image and a
        // LongPressButton; the egg detail's Get1 likewise carries both button kinds.
        Parts(detail, "OrnamentName_TextMeshProUGUI", "LayerIcon_Image", "OrnamentImage_Image",
            "OrnamentDescription_TextMeshProUGUI", "OrnamentButton_Button", "OrnamentButton_Image",
            "OrnamentButton_LongPressButton", "OrnamentPrice_TextMeshProUGUI", "progress_Image");

        var eggs = page.transform.Find("Eggs").gameObject;
        Parts(eggs, "LeftArrow_Button", "RightArrow_Button", "eggs_CircularLayoutGroup", "eggs_ToggleGroup");
        var wheel = eggs.transform.Find("eggs").gameObject;
        // The tier order is shared with the six eggRarities rows and the six egg sprites handed to
        // ShoppingPage, with index 0 being the normal egg.
        var tiers = new[] { "egg_normal", "egg_rarity", "egg_superRarity", "egg_epic", "egg_legendary", "egg_dlc" };
        // Every tier child needs both a Toggle and an Image; the loop below reads both.
        Parts(wheel, System.Array.ConvertAll(tiers, tier => tier + "_Toggle"));
        Parts(wheel, System.Array.ConvertAll(tiers, tier => tier + "_Image"));
        var eggImages = new Image[tiers.Length];
        var order = new List<RectTransform>();
        for (int i = 0; i < tiers.Length; i++)
        {
            var egg = wheel.transform.Find(tiers[i]);
            // The toggle joins the wheel's group before isOn is set, so only the first egg, the
            // normal one, starts selected.
            egg.GetComponent<Toggle>().group = wheel.GetComponent<ToggleGroup>();
            egg.GetComponent<Toggle>().isOn = i == 0;
            // Each egg gets its own Highlight image, lit only for the selected first egg, and
            // hands it to its EggScript.
            var highlight = UI(egg.gameObject, "Highlight").AddComponent<Image>();
            highlight.enabled = i == 0;
            egg.gameObject.AddComponent<EggScript>().highlightImage = highlight;
            eggImages[i] = egg.GetComponent<Image>();
            // The cast needs the egg to be a RectTransform, as UI objects are; a plain Transform
            // would throw InvalidCastException.
            order.Add((RectTransform)egg);
        }

        // The circular layout receives the egg transforms and their images as two lists matched by
        // index, both in tier order.
        Set(wheel.GetComponent<CircularLayoutGroup>(), ("logicalOrder", order), ("logicalOrderImages", eggImages));

        var eggDetail = UI(eggs, "EggDetail");
        Parts(eggDetail, "Get1_Button", "Get1_LongPressButton", "Fill_Image", "Egg_Image", "Mushroom_Image",
            "OpenLight_Animator", "OpenStars_Animator", "OpenLeaf_Animator", "Price_TextMeshProUGUI",
            "MushroomName_TextMeshProUGUI", "Normal_TextMeshProUGUI", "Rarity_TextMeshProUGUI", "Epic_TextMeshProUGUI",
            "Legendary_TextMeshProUGUI", "Dlc_TextMeshProUGUI");
        // Get1 is fetched twice, once as a Button and once as a LongPressButton. The (0, -4)
        // pressed offset is the same as the pressedPricePos given to ShoppingPage. The shake takes
        // an intensity of 8 at a frequency of 20.
        Set(eggDetail.AddComponent<EggDetail>(), ("get1EggButton", Get<Button>(eggDetail, "Get1")),
            ("get1EggLongPressButton", Get<LongPressButton>(eggDetail, "Get1")), ("get1EggFillImage", Get<Image>(eggDetail, "Fill")),
            ("currentEggImage", Get<Image>(eggDetail, "Egg")), ("currentMushroomImage", Get<Image>(eggDetail, "Mushroom")),
            ("openLightAnimator", Get<Animator>(eggDetail, "OpenLight")),
            ("openStarsAnimator", Get<Animator>(eggDetail, "OpenStars")), ("openLeafAnimator", Get<Animator>(eggDetail, "OpenLeaf")),
            ("priceText", Get<TextMeshProUGUI>(eggDetail, "Price")), ("mushroomNameText", Get<TextMeshProUGUI>(eggDetail, "MushroomName")),
            ("normalChangeText", Get<TextMeshProUGUI>(eggDetail, "Normal")), ("rarityChangeText", Get<TextMeshProUGUI>(eggDetail, "Rarity")),
            ("epicChangeText", Get<TextMeshProUGUI>(eggDetail, "Epic")), ("legendaryChangeText", Get<TextMeshProUGUI>(eggDetail, "Legendary")),
            ("dlcChangeText", Get<TextMeshProUGUI>(eggDetail, "Dlc")), ("pressedPriceTextPos", new Vector2(0f, -4f)),
            ("maxShakeIntensity", 8f), ("shakeFrequency", 20f));

        // The hatch light, stars and leaves, played by name; the click trigger puts the light out.
        var light = new AnimatorController { name = "EggOpenLight" };
        // The light's only parameter is the click trigger used by the any-state transition below.
        light.AddParameter("click", AnimatorControllerParameterType.Trigger);
        // Default loops and is where every effect ends up.
        var dark = Motion(light, "Default", loop: true);
        // No state has a transition into an effect, and there is no 2_openEffect. Each effect
        // lasts 1 s and returns to Default by exit time once it ends.
        foreach (var effect in new[] { "1_openEffect", "3_openEffect", "4_openEffect", "5_openEffect" })
            Motion(light, effect, 1f).AddTransition(dark).hasExitTime = true;
        // The any-state transition lets a click cut an effect short from any state.
        light.AddAnyStateTransition(dark).AddCondition(AnimatorConditionMode.If, 0f, "click");
        var stars = new AnimatorController { name = "EggOpenStars" };
        // Stars and leaves have no parameters or transitions; each 1 s state runs only when
        // started by name.
        foreach (var state in new[] { "Default", "1_3_openStar", "4_openStar", "5_openStar" }) Motion(stars, state, 1f);
        var leaves = new AnimatorController { name = "EggOpenLeaf" };
        foreach (var state in new[] { "Default", "leaf_green", "leaf_yellow" }) Motion(leaves, state, 1f);
        // The three controllers are built at runtime and are bound to the animators registered
        // earlier as OpenLight, OpenStars and OpenLeaf.
        Get<Animator>(eggDetail, "OpenLight").runtimeAnimatorController = light;
        Get<Animator>(eggDetail, "OpenStars").runtimeAnimatorController = stars;
        Get<Animator>(eggDetail, "OpenLeaf").runtimeAnimatorController = leaves;

        // Egg prices double per tier, from 50 up to 800, and the dlc egg costs the same as the
        // legendary one. The six eggRarities rows follow the tier order, and each row's weights
        // add up to 100: the normal egg gives 80+15+4+1, and the dlc egg puts all 100 on dlcRange.
        var config = new OrnamentPageUIScriptableObject
        {
            name = "OrnamentPageUI",
            normalEggPrice = 50, rarityEggPrice = 100, superRarityEggPrice = 200, epicEggPrice = 400,
            legendaryEggPrice = 800, dlcEggPrice = 800,
            purchaseButton = BlankSprite("Purchase"), purchaseButtonPressDown = BlankSprite("PurchasePressed"),
            placeButton = BlankSprite("Place"), placeButtonPressDown = BlankSprite("PlacePressed"),
            frontLayerIcon = BlankSprite("FrontLayer"), midLayerIcon = BlankSprite("MidLayer"), backLayerIcon = BlankSprite("BackLayer"),
            eggRarities = new List<eggRarity>
            {
                new eggRarity { normalRange = 80, rarityRange = 15, epicRange = 4, legendaryRange = 1 },
                new eggRarity { normalRange = 60, rarityRange = 30, epicRange = 8, legendaryRange = 2 },
                new eggRarity { normalRange = 40, rarityRange = 40, epicRange = 15, legendaryRange = 5 },
                new eggRarity { normalRange = 20, rarityRange = 40, epicRange = 30, legendaryRange = 10 },
                new eggRarity { normalRange = 0, rarityRange = 30, epicRange = 45, legendaryRange = 25 },
                new eggRarity { normalRange = 0, rarityRange = 0, epicRange = 0, legendaryRange = 0, dlcRange = 100 },
            },
        };
        // The six egg sprites follow the same tier order as the wheel. The pressed price offset
        // matches the egg detail's (0, -4).
        Set(page.AddComponent<ShoppingPage>(), ("ui", page.GetComponent<UIReferenceComponent>()),
            ("detailui", detail.GetComponent<UIReferenceComponent>()), ("ornamentConfig", config),
            ("normalBack", BlankSprite("NormalBack")), ("egg_normal_sprite", BlankSprite("EggNormal")),
            ("egg_rarity_sprite", BlankSprite("EggRarity")), ("egg_superrarity_sprite", BlankSprite("EggSuperRarity")),
            ("egg_epic_sprite", BlankSprite("EggEpic")), ("egg_legendary_sprite", BlankSprite("EggLegendary")),
            ("egg_dlc_sprite", BlankSprite("EggDlc")), ("pressedPricePos", new Vector2(0f, -4f)));
    }

    /// <summary>
    /// The ornaments, in catalogue order: the fence, one of each ornament class, the platform.
    /// Lights start off; each click script gets its sprites, lights and animators.
    /// </summary>
    private static List<OrnamentSO> Ornaments() => new List<OrnamentSO>
    {
        Ornament<Ornament>("ORNAMENT_Fence", 2000, 100, OrnamentLayer.Front, 200, 120, Shake<Ornament>(""), true),
        Ornament<OrnamentBigSofa>("ORNAMENT_BigSofa", 2002, 300, OrnamentLayer.Middle, 240, 140, (root, sofa) =>
        {
            // The bear sits at (0.6, 0.5) on the sofa. It joins the Ornament's
            // ornamentSpriteRenderers, a list Ornament<T> creates before this callback runs, so
            // Add never meets null.
            sofa.bearSpriteRenderer = Child(root, "Bear", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            sofa.bearSpriteRenderer.sprite = BlankSprite("BearOnSofa", 40, 50, true);
            sofa.bearSpriteRenderer.transform.localPosition = new Vector3(0.6f, 0.5f, 0f);
            root.GetComponent<Ornament>().ornamentSpriteRenderers.Add(sofa.bearSpriteRenderer);
            // DollSpawn sits at (0.6, 0.9), 0.4 above the bear's position. The doll prefab comes
            // from BearDoll and lives under prefabs, not under the sofa.
            sofa.initTransform = Child(root, "DollSpawn").transform;
            sofa.initTransform.localPosition = new Vector3(0.6f, 0.9f, 0f);
            sofa.bearDoll = BearDoll();
        }),
        Ornament<OrnamentBooks>("ORNAMENT_Books", 2004, 120, OrnamentLayer.Front, 100, 80, (root, books) =>
        {
            // Switching off plays a short clip whose event puts the light out.
            var controller = new AnimatorController { name = "Books" };
            // With isLight true, BooksOff moves to BooksOn. With isLight false, BooksOn moves to
            // the 0.3 s BooksClose, whose end event fires before the exit-time transition back to
            // BooksOff.
            controller.AddParameter("isLight", AnimatorControllerParameterType.Bool);
            var off = Motion(controller, "BooksOff", loop: true);
            var on = Motion(controller, "BooksOn", loop: true);
            var closing = Motion(controller, "BooksClose", 0.3f, endEvent: "CloseLightOnAnimEvent");
            off.AddTransition(on).AddCondition(AnimatorConditionMode.If, 0f, "isLight");
            on.AddTransition(closing).AddCondition(AnimatorConditionMode.IfNot, 0f, "isLight");
            closing.AddTransition(off).hasExitTime = true;
            // The animator sits on the root, next to OrnamentBooks, which receives
            // CloseLightOnAnimEvent.
            root.AddComponent<Animator>().runtimeAnimatorController = controller;
            // The light comes from Light, so it starts disabled.
            Set(books, ("_light", Light(root, "Light")));
        }),
        Ornament<OrnamentBoxMail>("ORNAMENT_BoxMail", 2006, 80, OrnamentLayer.FrontMiddle, 80, 120, (root, mail) =>
        {
            // Both looks copy the root sprite's 80×120 size and are named ORNAMENT_BoxMail_Closed
            // and ORNAMENT_BoxMail_Open.
            mail.closedSprite = Look(root, "Closed");
            mail.openSprite = Look(root, "Open");
        }),
        Ornament<OrnamentCamera>("ORNAMENT_Camera", 2008, 200, OrnamentLayer.Front, 80, 60, (root, camera) =>
        {
            // The shutter clip asks for the screenshot as it ends.
            var controller = new AnimatorController { name = "Camera" };
            // triggerCam reaches CameraShot from any state. The 0.5 s shot calls ScreenShot at its
            // end and then falls back to CameraIdle by exit time.
            controller.AddParameter("triggerCam", AnimatorControllerParameterType.Trigger);
            var idle = Motion(controller, "CameraIdle", loop: true);
            var shot = Motion(controller, "CameraShot", 0.5f, endEvent: "ScreenShot");
            controller.AddAnyStateTransition(shot).AddCondition(AnimatorConditionMode.If, 0f, "triggerCam");
            shot.AddTransition(idle).hasExitTime = true;
            root.AddComponent<Animator>().runtimeAnimatorController = controller;
        }),
        Ornament<OrnamentCan>("ORNAMENT_Can", 2010, 30, OrnamentLayer.Front, 40, 50, Shake<OrnamentCan>("PlaceOrnament"), layerIndex: 1),
        Ornament<OrnamentCar>("ORNAMENT_Car", 2012, 400, OrnamentLayer.Middle, 250, 120, (root, car) =>
            Set(car, ("closeLightSprite", Look(root, "LightsOff")), ("openLightSprite", Look(root, "LightsOn")),
                ("leftLight", Light(root, "LeftLight")), ("rightLight", Light(root, "RightLight")))),
        Ornament<OrnamentDoor>("ORNAMENT_Door", 2014, 150, OrnamentLayer.Back, 100, 200, (root, door) =>
            BlankSprites(door, "closedSprite", "halfOpenedSprite", "openedSprite")),
        Ornament<OrnamentLightBorad>("ORNAMENT_LightBoard", 2016, 250, OrnamentLayer.Back, 160, 120, (root, board) =>
        {
            // Lit, the board twinkles once or twice; each twinkle ends by waiting for the next.
            var controller = new AnimatorController { name = "LightBoard" };
            // isLight switches off to on. The twice clip (1 s) and the once clip (0.5 s) have no
            // incoming transitions, and each returns to on with StartAnimColdDown at its end.
            controller.AddParameter("isLight", AnimatorControllerParameterType.Bool);
            var off = Motion(controller, "OrnamentLightBoardOff", loop: true);
            var on = Motion(controller, "OrnamentLightBoardOn", loop: true);
            var twice = Motion(controller, "OrnamentLightBoardTwice", 1f, endEvent: "StartAnimColdDown");
            var once = Motion(controller, "OrnamentLightBoardOnce", 0.5f, endEvent: "StartAnimColdDown");
            off.AddTransition(on).AddCondition(AnimatorConditionMode.If, 0f, "isLight");
            twice.AddTransition(on).hasExitTime = true;
            once.AddTransition(on).hasExitTime = true;
            var dark = controller.AddAnyStateTransition(off);
            // canTransitionToSelf is false, so while the board stays dark the IfNot condition,
            // true the whole time, does not keep re-entering off.
            dark.canTransitionToSelf = false;
            dark.AddCondition(AnimatorConditionMode.IfNot, 0f, "isLight");
            var animator = root.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            // The board also takes a shine texture, an animator and a disabled light.
            board.shineTexture = BlankTexture("LightBoardShine");
            Set(board, ("light", Light(root, "Light")), ("_animator", animator));
        }),
        Ornament<OrnamentMiniGame>("ORNAMENT_MiniGame", 2018, 300, OrnamentLayer.Middle, 120, 160, (root, game) =>
        {
            // The screen's animator sits on the root, so its clips' events reach OrnamentMiniGame.
            var screen = new AnimatorController { name = "TelephoneScreen" };
            screen.AddParameter("Click", AnimatorControllerParameterType.Trigger);
            screen.AddParameter("Close", AnimatorControllerParameterType.Trigger);
            var dark = Motion(screen, "OrnamentTelephone_Off", loop: true);
            var play = Motion(screen, "OrnamentTelephone_Game", 1f, true, "RandomPlayAnimationEvent");
            var over = Motion(screen, "OrnamentTelephone_Over", 1f, true, "RandomPlayAnimationEvent");
            var never = Motion(screen, "OrnamentTelephone_Never", 1f, true, "RandomPlayAnimationEvent");
            // Each Click moves the screen one step: off, then Game, then Over, then Never. These
            // three 1 s looping clips call RandomPlayAnimationEvent at their end. Never has no
            // Click transition, so later clicks leave it there until Close.
            dark.AddTransition(play).AddCondition(AnimatorConditionMode.If, 0f, "Click");
            play.AddTransition(over).AddCondition(AnimatorConditionMode.If, 0f, "Click");
            over.AddTransition(never).AddCondition(AnimatorConditionMode.If, 0f, "Click");
            var close = screen.AddAnyStateTransition(dark);
            // Close sends any state back to the dark screen, but not while it is already dark,
            // because self-transition is off.
            close.canTransitionToSelf = false;
            close.AddCondition(AnimatorConditionMode.If, 0f, "Close");
            var screenAnimator = root.AddComponent<Animator>();
            screenAnimator.runtimeAnimatorController = screen;

            // The handle is a separate 40×20 child with its own animator. Its one 0.3 s clip takes
            // no parameters.
            var handle = Child(root, "Handle", typeof(SpriteRenderer), typeof(Animator));
            handle.GetComponent<SpriteRenderer>().sprite = BlankSprite("TelephoneHandle", 40, 20, true);
            var handleController = new AnimatorController { name = "TelephoneHandle" };
            Motion(handleController, "OrnamentTelephone_Handle", 0.3f);
            handle.GetComponent<Animator>().runtimeAnimatorController = handleController;
            Set(game, ("handleAnimator", handle.GetComponent<Animator>()), ("screenAnimator", screenAnimator),
                ("handleSpriteRenderer", handle.GetComponent<SpriteRenderer>()));
            // The outer and inner lights both start disabled.
            game.outLight = Light(root, "OutLight");
            game.inLight = Light(root, "InLight");
        }),
        Ornament<OrnamentOven>("ORNAMENT_Oven", 2020, 200, OrnamentLayer.Middle, 120, 100, (root, oven) =>
        {
            // The oven swaps sprites on the root's own SpriteRenderer, the same renderer that
            // shows the catalogue sprite.
            oven.ovenSpriteRenderer = root.GetComponent<SpriteRenderer>();
            oven.openSprite = Look(root, "Open");
            oven.closeSprite = Look(root, "Closed");
        }),
        Ornament<OrnamentRadio>("ORNAMENT_Radio", 2022, 150, OrnamentLayer.Front, 80, 60, (root, radio) =>
        {
            // On and Off copy the radio's 80×60 size.
            radio.radio_Open = Look(root, "On");
            radio.radio_Close = Look(root, "Off");
            radio.light2D = Light(root, "Light");
        }),
        Ornament<OrnamentTV>("ORNAMENT_TV", 2024, 300, OrnamentLayer.Middle, 140, 120, (root, tv) =>
        {
            var controller = new AnimatorController { name = "TV" };
            // isOpen switches TVOff and TVOn both ways, each state looping until the flag flips.
            controller.AddParameter("isOpen", AnimatorControllerParameterType.Bool);
            var off = Motion(controller, "TVOff", loop: true);
            var on = Motion(controller, "TVOn", loop: true);
            off.AddTransition(on).AddCondition(AnimatorConditionMode.If, 0f, "isOpen");
            on.AddTransition(off).AddCondition(AnimatorConditionMode.IfNot, 0f, "isOpen");
            root.AddComponent<Animator>().runtimeAnimatorController = controller;
            Set(tv, ("_light2D", Light(root, "Light")));
        }),
        Ornament<OrnamentTent>("ORNAMENT_Tent", 2026, 350, OrnamentLayer.Back, 240, 180, (root, tent) =>
        {
            tent.closeLightSprite = Look(root, "Off");
            tent.warmLightSprite = Look(root, "Warm");
            tent.coldLightSprite = Look(root, "Cold");
            // The warm colour is an orange tint (1, 0.75, 0.45) and the cold colour a blue one
            // (0.6, 0.8, 1), both fully opaque.
            tent.warmLightColor = new Color(1f, 0.75f, 0.45f, 1f);
            tent.coldLightColor = new Color(0.6f, 0.8f, 1f, 1f);
            tent.tentLight = Light(root, "Light");
        }),
        Ornament<OrnamentTub>("ORNAMENT_Tub", 2028, 300, OrnamentLayer.MiddleBack, 200, 100, (root, tub) =>
        {
            // Click runs the water (2 s) into a full tub; the next click empties it.
            var main = new AnimatorController { name = "Tub" };
            main.AddParameter("Click", AnimatorControllerParameterType.Trigger);
            var empty = Motion(main, "Ornament_Tub_Default", loop: true);
            var filling = Motion(main, "Ornament_Tub_Open", 2f);
            var full = Motion(main, "Ornament_Tub_ClosedLoop", loop: true);
            // A Click while filling has no transition, so only the empty and full states answer
            // it.
            empty.AddTransition(filling).AddCondition(AnimatorConditionMode.If, 0f, "Click");
            filling.AddTransition(full).hasExitTime = true;
            full.AddTransition(empty).AddCondition(AnimatorConditionMode.If, 0f, "Click");
            var mainAnimator = root.AddComponent<Animator>();
            mainAnimator.runtimeAnimatorController = main;

            // The tap has its own Click trigger, separate from the main animator's. Any state
            // jumps to the 0.3 s turn, which ends in idle.
            var tap = Child(root, "Tap", typeof(SpriteRenderer), typeof(Animator));
            var tapController = new AnimatorController { name = "TubTap" };
            tapController.AddParameter("Click", AnimatorControllerParameterType.Trigger);
            var still = Motion(tapController, "TubTapIdle", loop: true);
            var turn = Motion(tapController, "TubTapTurn", 0.3f);
            tapController.AddAnyStateTransition(turn).AddCondition(AnimatorConditionMode.If, 0f, "Click");
            turn.AddTransition(still).hasExitTime = true;
            tap.GetComponent<Animator>().runtimeAnimatorController = tapController;

            var bubbles = Child(root, "Bubbles", typeof(SpriteRenderer), typeof(Animator));
            var bubbleController = new AnimatorController { name = "TubBubbles" };
            bubbleController.AddParameter("isBubble", AnimatorControllerParameterType.Bool);
            // Default1Speed starts at 1, inside the 0.8–1.2 bounds given to the
            // TubBubbleAnimatorBehaviour, and drives the bubbling state's playback speed.
            bubbleController.AddParameter(new AnimatorControllerParameter
                { name = "Default1Speed", type = AnimatorControllerParameterType.Float, defaultFloat = 1f });
            var none = Motion(bubbleController, "TubBubblesNone", loop: true);
            var bubbling = Motion(bubbleController, "Default1", loop: true);
            bubbling.speedParameter = "Default1Speed";
            Set(bubbling.AddStateMachineBehaviour<TubBubbleAnimatorBehaviour>(), ("minFloat", 0.8f), ("maxFloat", 1.2f));
            // isBubble switches the bubbles between none and bubbling in both directions.
            none.AddTransition(bubbling).AddCondition(AnimatorConditionMode.If, 0f, "isBubble");
            bubbling.AddTransition(none).AddCondition(AnimatorConditionMode.IfNot, 0f, "isBubble");
            bubbles.GetComponent<Animator>().runtimeAnimatorController = bubbleController;
            // tubAnimator receives the tap's animator, while the main fill animator goes to
            // mainAnimator.
            Set(tub, ("mainAnimator", mainAnimator), ("tubAnimator", tap.GetComponent<Animator>()),
                ("bubbleAnimator", bubbles.GetComponent<Animator>()));
        }),
        Ornament<OrnamentUmbrella>("ORNAMENT_Umbrella", 2030, 120, OrnamentLayer.Back, 160, 200, (root, umbrella) =>
            BlankSprites(umbrella, "umbrellaSprite1", "umbrellaSprite2", "umbrellaSprite3", "umbrellaSprite4")),
        Ornament<OrnamentWashMachine>("ORNAMENT_WashMachine", 2032, 250, OrnamentLayer.Middle, 120, 130, (root, washer) =>
        {
            // The washer swaps sprites on the root renderer, between Open and Closed looks of the
            // same 120×130 size.
            washer.ornamentSprite = root.GetComponent<SpriteRenderer>();
            washer.openSprite = Look(root, "Open");
            washer.closedSprite = Look(root, "Closed");
        }),
        Ornament<Ornament>("ORNAMENT_Platform", 2034, 150, OrnamentLayer.Back, 300, 100, Shake<Ornament>(""), true),
    };

    /// <summary>
    /// An ornament asset and its prefab: the class T on the root (after Ornament), then parts
    /// adds T's own pieces; a ground for mushrooms on top, with its trigger, when holdsMushrooms.
    /// </summary>
    private static OrnamentSO Ornament<T>(string id, uint nameId, int price, OrnamentLayer layer, int width, int height,
        System.Action<GameObject, T> parts = null, bool holdsMushrooms = false, int layerIndex = 0) where T : Component
    {
        // The one sprite serves as the catalogue sprite, the big catalogue sprite and the only
        // base sprite.
        var sprite = BlankSprite(id, width, height, true);
        var root = Child(prefabs, id, typeof(SpriteRenderer));
        // The PlaceObject layer must exist in the layer settings; NameToLayer returns -1 for an
        // unknown name.
        root.layer = LayerMask.NameToLayer("PlaceObject");
        root.GetComponent<SpriteRenderer>().sprite = sprite;
        // Pixels map to units at 100 per unit. For example, the 200×120 fence becomes 2×1.2.
        var size = new Vector2(width / 100f, height / 100f);
        var body = root.AddComponent<BoxCollider2D>();
        body.size = size;
        // The half-height offset makes the body span from the root's origin upward; for the fence
        // that is y 0 to 1.2.
        body.offset = new Vector2(0f, size.y / 2f);
        var placeable = Child(root, "Placeable").AddComponent<BoxCollider2D>();
        // The placeable strip is full width and 0.1 tall, covering y 0 to 0.1. The drag controller
        // gets it as placeCollider and the Ornament as placeableCollider.
        placeable.size = new Vector2(size.x, 0.1f);
        placeable.offset = new Vector2(0f, 0.05f);
        var rotateTip = Child(root, "RotateTip").AddComponent<SpriteRenderer>();
        rotateTip.enabled = false;
        // The Mushrooms parent is made for every ornament, not only those that hold mushrooms.
        var mushrooms = Child(root, "Mushrooms");
        if (holdsMushrooms)
        {
            var ground = Child(root, "Ground");
            ground.layer = LayerMask.NameToLayer("MainGround");
            // The ground edge runs along the top of the body, on the same MainGround layer named
            // by the drag controller's groundLayer mask. For the fence it runs from (-1, 1.2) to
            // (1, 1.2).
            ground.AddComponent<EdgeCollider2D>().points = new[] { new Vector2(-size.x / 2f, size.y), new Vector2(size.x / 2f, size.y) };
            ground.AddComponent<OrnamentGround>();
            // What stands on that ground is drawn behind the ornament; out of reach of clicks and raycasts.
            var touch = Child(root, "GroundTrigger");
            touch.layer = LayerMask.NameToLayer("Ignore Raycast");
            var area = touch.AddComponent<BoxCollider2D>();
            area.isTrigger = true;
            area.size = new Vector2(size.x, 0.2f);
            // The trigger covers a 0.2-tall band from the top upward; for the fence that is y 1.2
            // to 1.4.
            area.offset = new Vector2(0f, size.y + 0.1f);
            touch.AddComponent<ChangeLayerOnTouchOrnamentGround>().ornamentSpriteRenderer = root.GetComponent<SpriteRenderer>();
        }

        var drag = root.AddComponent<DragObjectController>();
        drag.placeCollider = placeable;
        // GetMask returns an int, and the cast makes the value passed a LayerMask. GetMask gives 0
        // if MainGround is undefined.
        Set(drag, ("groundLayer", (LayerMask)LayerMask.GetMask("MainGround")));
        var ornament = root.AddComponent<Ornament>();
        // The renderer list starts empty and new, so callbacks can add to it.
        Set(ornament, ("placeableCollider", placeable), ("_ornamentRotateRenderer", rotateTip),
            ("mushroomParent", mushrooms.transform), ("ornamentSpriteRenderers", new List<SpriteRenderer>()));
        // When T is Ornament, the component just added is reused instead of a second Ornament
        // being added. The cast goes through Component because C# cannot convert Ornament to T
        // directly.
        var script = typeof(T) == typeof(Ornament) ? (T)(Component)ornament : root.AddComponent<T>();
        // Parts runs last, so callbacks can read the root sprite (as Look does) and the prepared
        // Ornament fields.
        parts?.Invoke(root, script);
        // The asset name and objectID are both the id, and the prefab is the root built above.
        return new OrnamentSO
        {
            name = id,
            objectID = id,
            objectNameID = nameId,
            objectPrice = price,
            ornamentLayer = layer,
            layerIndex = layerIndex,
            ornamentCatalogSprite = sprite,
            ornamentCatalogBigSprite = sprite,
            objectBaseSprite = new List<Sprite> { sprite },
            prefab = root,
        };
    }

    /// <summary>A click on the ornament shakes it and plays audio (none for "").</summary>
    private static System.Action<GameObject, T> Shake<T>(string audio) where T : Component => (root, _) =>
        root.AddComponent<OrnamentClickShakeComponent>().clickOrnamentAudioName = audio;

    /// <summary>Another look of the ornament: a blank sprite of the same size, standing on its foot.</summary>
    private static Sprite Look(GameObject root, string look)
    {
        // This reads the root sprite, so it only works after Ornament<T> has set that sprite. The
        // oven's Open look, for example, becomes ORNAMENT_Oven_Open at 120×100.
        var rect = root.GetComponent<SpriteRenderer>().sprite.rect;
        return BlankSprite(root.name + "_" + look, (int)rect.width, (int)rect.height, true);
    }

    /// <summary>A Light2D child, switched off.</summary>
    private static Light2D Light(GameObject root, string name)
    {
        // The light sits on a child named by the caller and is disabled, so every ornament light
        // starts off.
        var light = Child(root, name).AddComponent<Light2D>();
        light.enabled = false;
        return light;
    }

    /// <summary>
    /// A state of controller playing a clip of its name, length seconds, looping when loop;
    /// endEvent is a method the clip calls on its animator's object as it ends.
    /// </summary>
    private static AnimatorState Motion(AnimatorController controller, string name, float length = 0.5f, bool loop = false,
        string endEvent = null)
    {
        var clip = new AnimationClip { name = name, length = length, isLooping = loop };
        // The event fires at the clip's full length. For example, BooksClose calls
        // CloseLightOnAnimEvent at 0.3 s.
        if (endEvent != null) clip.AddEvent(new AnimationEvent { functionName = endEvent, time = length });
        return controller.AddMotion(clip);
    }

    /// <summary>The bear doll the big sofa drops: a falling body.</summary>
    private static GameObject BearDoll()
    {
        // A Rigidbody2D with a collider makes the falling body. Each call makes a new BearDoll
        // under prefabs, and only the big sofa calls it.
        var doll = Child(prefabs, "BearDoll", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D));
        doll.GetComponent<SpriteRenderer>().sprite = BlankSprite("BearDoll", 40, 50, true);
        var box = doll.GetComponent<BoxCollider2D>();
        // 40×50 pixels become 0.4×0.5 units. The 0.25 offset puts the box's bottom at the origin,
        // the same rule as in Ornament<T>.
        box.size = new Vector2(0.4f, 0.5f);
        box.offset = new Vector2(0f, 0.25f);
        doll.AddComponent<OrnamentBigSofBearDoll>();
        return doll;
    }
}
