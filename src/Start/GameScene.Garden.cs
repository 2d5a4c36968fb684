/*
 * Builds the garden half of the scene in code: edge colliders for the screen bottom and the
 * ground, the garden root with its wallpaper, volume and wood box, the drag and place tools, the
 * pools with their mushroom and coin templates, the watering bottle and the shovel cursor, then
 * the canvas UI. Templates sit under prefabs, animator controllers come from GardenAnimator, and
 * private fields are filled by name through Set. The static fields carry objects from BuildGarden
 * into BuildGardenUI, so the UI must be built after them. Mushrooms() separately produces the
 * mushroom data, three levels each, with the click effects on the last level.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Z.UI;

/// <summary>
/// The garden: its root and ground, grass, wallpaper and volume, the wood box, the drag manager and
/// place tool, the pools with the MushRoom and Coin prefabs, the watering bottle and shovel, and on
/// the canvas the wood-box panel (MushroomUI with its four pages), the catalogue page, the status
/// bar and the grab tip; and the mushroom data.
/// </summary>
public static partial class GameScene
{
    /// <summary>
    /// Objects made once and kept for later steps. BuildGardenUI reads water and gameObjectCheck,
    /// and mushroomUI is then handed to the wood box's marker and the status bar, so each must be
    /// assigned before it is read.
    /// </summary>
    private static Garden garden;
    private static GameObject gameUI;
    private static GameObjectCheck gameObjectCheck;
    private static ScreenBoundCollider screenBound;
    private static Water water;
    private static MushRoomPool mushRoomPool;
    private static MushroomUI mushroomUI;

    /// <summary>
    /// Runs its steps in dependency order. The ground's MainGround goes to the wood box and to
    /// Garden, and the wood box goes to Garden. BuildGardenUI runs last because it reads water,
    /// gameObjectCheck and the wood box made here.
    /// </summary>
    private static void BuildGarden()
    {
        // Created first; MushroomUI and the status bar receive this same instance later.
        gameObjectCheck = Child(world, "GameObjectCheck").AddComponent<GameObjectCheck>();

        // The screen's bottom edge (taskbar offset), one unit below the ground.
        var bound = Child(world, "ScreenBound");
        bound.layer = LayerMask.NameToLayer("ScreenCollider");
        // The edge spans x from -9.6 to 9.6, 19.2 units. With the garden root at y -4.8 and the
        // ground line at local 0.34, the ground sits at world y -4.46, so this edge at -5.4 lies
        // about 0.94 below it.
        bound.AddComponent<EdgeCollider2D>().points = new[] { new Vector2(-9.6f, -5.4f), new Vector2(9.6f, -5.4f) };
        screenBound = bound.AddComponent<ScreenBoundCollider>();

        var gardenRoot = Child(world, "Garden");
        // The ground line and every saved position are measured from this point, y -4.8 in world
        // space.
        gardenRoot.transform.position = new Vector3(0f, -4.8f, 0f);
        var scale = gardenRoot.AddComponent<GameObjectScaleControl>();
        scale.isScene = true;

        // Saved positions are local to the garden root; the ground line is the mounds' spawn line.
        var ground = Child(gardenRoot, "Ground");
        ground.layer = LayerMask.NameToLayer("MainGround");
        // The ground runs 18 units, from -9 to 9, so it stops 0.6 short of each end of the
        // 19.2-unit screen edge.
        ground.AddComponent<EdgeCollider2D>().points = new[] { new Vector2(-9f, 0.34f), new Vector2(9f, 0.34f) };
        var mainGround = ground.AddComponent<MainGround>();
        // Empty parents for the back and front ground sprites; Garden receives them below together
        // with the GroundSprite template.
        var groundBack = Child(gardenRoot, "GroundBack");
        var groundFront = Child(gardenRoot, "GroundFront");

        var wallpaper = Child(gardenRoot, "Wallpaper");
        wallpaper.layer = LayerMask.NameToLayer("Wallpaper");
        // The wallpaper template is a SpriteRenderer with WallPaper under prefabs, handed to the
        // container by field name.
        var wallpaperPrefab = Child(prefabs, "WallPaper", typeof(SpriteRenderer), typeof(WallPaper));
        var wallpaperContainer = wallpaper.AddComponent<WallpaperContainer>();
        Set(wallpaperContainer, ("wallpaperPrefab", wallpaperPrefab));
        // The wallpaper collider is 38.4 by 10.8 units, twice the 19.2-unit width of the screen
        // edge. It starts disabled, so it takes part in no physics or clicks until something
        // enables it.
        wallpaperContainer._wallpaperCollider = wallpaper.AddComponent<BoxCollider2D>();
        wallpaperContainer._wallpaperCollider.size = new Vector2(38.4f, 10.8f);
        wallpaperContainer._wallpaperCollider.enabled = false;

        // A new profile with colour adjustments, bloom and vignette; the Volume and
        // GlobalVolumController on the same object share this one asset.
        var profile = ScriptableObject.CreateInstance<VolumeProfile>();
        profile.Add<ColorAdjustments>();
        profile.Add<Bloom>();
        profile.Add<Vignette>();
        var volume = Child(gardenRoot, "GlobalVolume");
        volume.AddComponent<Volume>().profile = profile;
        volume.AddComponent<GlobalVolumController>();

        // Separate parents for mushrooms and coins, handed to the two pools below as their parent
        // transforms.
        var mushroomsParent = Child(gardenRoot, "Mushrooms");
        var coinsParent = Child(gardenRoot, "Coins");

        // The wood box is built before Garden because Garden is given its GameObject, and both use
        // the MainGround made above.
        var woodBox = WoodBoxObject(gardenRoot, mainGround);

        garden = gardenRoot.AddComponent<Garden>();
        garden.wallpaperContainer = wallpaperContainer;
        // Set fills private fields by name, several pairs in one call.
        Set(garden, ("groundFrontSprites", groundFront.transform), ("groundBackSprites", groundBack.transform),
            ("groundSpritePrefab", Child(prefabs, "GroundSprite", typeof(SpriteRenderer), typeof(GroundSprite))),
            ("ground", mainGround), ("woodBox", woodBox.gameObject));

        var drag = Child(world, "DragInputManager");
        // The ghost shows the dragged object on the Coins sorting layer. It is tinted white at 0.6
        // alpha where the object can be placed, and red (green and blue at 0.3) at 0.6 alpha where
        // it cannot.
        var ghost = Child(drag, "Ghost").AddComponent<SpriteRenderer>();
        ghost.sortingLayerID = SortingLayer.NameToID("Coins");
        var dragInput = drag.AddComponent<DragInputManager>();
        dragInput.targetObjectSpriteRenderer = ghost;
        dragInput.canPlaceColor = new Color(1f, 1f, 1f, 0.6f);
        dragInput.canNotPlaceColor = new Color(1f, 0.3f, 0.3f, 0.6f);

        var placeTool = Child(world, "MushroomPlaceTool", typeof(SpriteRenderer));
        var placeToolLabel = Child(placeTool, "Count").AddComponent<TextMeshPro>();
        // LayerMask.GetMask returns an int; the cast boxes a LayerMask instead, so the value Set
        // assigns by name matches a LayerMask field. Where a field is assigned directly, as
        // colliderLayer is on the drag controllers, the int converts implicitly. The place tool's
        // two blocking layers are the same pair a mushroom's drag controller uses.
        Set(placeTool.AddComponent<MushroomPlaceTool>(), ("textMeshPro", placeToolLabel),
            ("groundLayer", (LayerMask)LayerMask.GetMask("MainGround")),
            ("colliderLayer", (LayerMask)LayerMask.GetMask("MushRoomCollider", "ScreenCollider")));

        // Each pool gets its template and its parent; MushroomPrefab and CoinPrefab build the
        // templates once under prefabs.
        mushRoomPool = Child(world, "MushRoomPool").AddComponent<MushRoomPool>();
        Set(mushRoomPool, ("mushroomPrefab", MushroomPrefab()), ("mushroomParent", mushroomsParent.transform));
        Set(Child(world, "CoinPool").AddComponent<CoinPool>(), ("coinPrefab", CoinPrefab()), ("coinsParent", coinsParent.transform));

        var bottle = Child(world, "Water");
        var bottleSprite = Child(bottle, "Bottle").AddComponent<SpriteRenderer>();
        var drops = Particles(bottle, "Drops");
        // Water is kept in the static field as well as wired to its bottle sprite and drop
        // particles, because MushroomUI is given it later.
        water = bottle.AddComponent<Water>();
        Set(water, ("waterSprite", bottleSprite), ("waterParticle", drops));

        var shovel = Child(world, "ShovelCursor", typeof(SpriteRenderer));
        // The shovel cursor starts inactive and is reached through gameManager.shovelCursor.
        shovel.SetActive(false);
        gameManager.shovelCursor = shovel.AddComponent<ShovelCursor>();

        // Last, because the UI needs the wood box and the static fields set above.
        BuildGardenUI(woodBox);
    }

    /// <summary>The wood box: a placed object that opens the wood-box panel when clicked.</summary>
    private static WoodBox WoodBoxObject(GameObject gardenRoot, MainGround mainGround)
    {
        var box = Child(gardenRoot, "WoodBox", typeof(SpriteRenderer));
        box.layer = LayerMask.NameToLayer("PlaceObject");
        box.GetComponent<SpriteRenderer>().sprite = BlankSprite("WoodBox", 96, 80, true);
        // The box's pivot is at its base. The 0.8-high body collider is offset up by 0.4, so it
        // spans y 0 to 0.8, and the 0.1-high placement strip offset by 0.05 spans y 0 to 0.1.
        var body = box.AddComponent<BoxCollider2D>();
        body.size = new Vector2(0.96f, 0.8f);
        body.offset = new Vector2(0f, 0.4f);
        var place = Child(box, "PlaceBox").AddComponent<BoxCollider2D>();
        place.size = new Vector2(0.96f, 0.1f);
        place.offset = new Vector2(0f, 0.05f);
        var drag = box.AddComponent<DragObjectController>();
        drag.placeCollider = place;
        // The box's blocking mask holds only ScreenCollider, while a mushroom's also holds
        // MushRoomCollider.
        Set(drag, ("groundLayer", (LayerMask)LayerMask.GetMask("MainGround")));
        drag.colliderLayer = LayerMask.GetMask("ScreenCollider");
        // The new-item marker is a child of the box. Its controller has no triggers and one bool,
        // so it holds a looping onMouse state only while that bool is set.
        var boxNew = Child(box, "BoxNew", typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D)).AddComponent<BoxNew>();
        boxNew.GetComponent<Animator>().runtimeAnimatorController = GardenAnimator("BoxNew", new string[0], new[] { "onMouse" });
        // WoodBox gets its marker and ground here but its gameUI only in BuildGardenUI, so the box
        // is not fully wired until the UI is built.
        var woodBox = box.AddComponent<WoodBox>();
        woodBox.boxNew = boxNew;
        Set(woodBox, ("mainGround", mainGround));
        return woodBox;
    }

    /// <summary>The MushRoom template of MushRoomPool (clones are named MushRoom_000...).</summary>
    private static MushRoom MushroomPrefab()
    {
        // The root carries the polygon collider and sits on PlaceObject, like the wood box; its
        // PlaceBox child is on MushRoomCollider, the layer the drag and place tools test against.
        var root = Child(prefabs, "MushRoom", typeof(PolygonCollider2D));
        root.layer = LayerMask.NameToLayer("PlaceObject");
        // A pooled mushroom starts as a mound: its sprite shows the mound until the mushroom grows.
        var sprite = Child(root, "Sprite", typeof(SpriteRenderer), typeof(Animator));
        sprite.GetComponent<SpriteRenderer>().sprite = BlankSprite("Mound", 48, 32, true);
        sprite.GetComponent<Animator>().runtimeAnimatorController = GardenAnimator("Mound", new string[0]);
        var place = Child(root, "PlaceBox").AddComponent<BoxCollider2D>();
        place.gameObject.layer = LayerMask.NameToLayer("MushRoomCollider");
        // 0.5 by 0.1 with no offset, so this strip is centred on the pivot and spans y -0.05 to
        // 0.05, unlike the wood box's strip, which rises from its pivot.
        place.size = new Vector2(0.5f, 0.1f);
        var effect = Child(root, "Effect", typeof(SpriteRenderer), typeof(Animator)).AddComponent<MushroomEffect>();
        // The effect has one mound-up trigger for each of levels 1 to 4, and the shining has one
        // light beam for each of levels 1 to 5. Each trigger is its own 0.5-long clip built by
        // GardenAnimator.
        effect.GetComponent<Animator>().runtimeAnimatorController = GardenAnimator("MushroomEffect",
            new[] { "unBoxEffect", "growUpEffect", "1Level_moundup", "2Level_moundup", "3Level_moundup", "4Level_moundup" });
        var shining = Child(root, "Shining", typeof(SpriteRenderer), typeof(Animator)).AddComponent<MushroomShining>();
        shining.GetComponent<Animator>().runtimeAnimatorController = GardenAnimator("MushroomShining",
            new[] { "MoundUpStars", "LightBeam_level1", "LightBeam_level2", "LightBeam_level3", "LightBeam_level4", "LightBeam_level5" });
        var icon = Child(root, "Icon", typeof(SpriteRenderer), typeof(Animator), typeof(IconAnimatorEvent));
        icon.GetComponent<SpriteRenderer>().sprite = BlankSprite("MushroomIcon", 32, 32);
        // The water drop's clip plays the drop sound (IconAnimatorEvent.WaterIcon).
        icon.GetComponent<Animator>().runtimeAnimatorController = GardenAnimator("MushroomIcon", new[] { "LackWater", "Water" },
            new[] { "isWild", "isMoundFind", "isNewForCatalog", "isNewFromEgg" }, ("Water", "WaterIcon"));
        var light = Child(root, "Light", typeof(Light2D)).AddComponent<MushroomLight>();

        // AutoUpdatePolygonCollider, MushroomInteract and MushRoom all receive the same Sprite
        // child's renderer.
        Set(root.AddComponent<AutoUpdatePolygonCollider>(), ("spriteRenderer", sprite.GetComponent<SpriteRenderer>()));
        var interact = root.AddComponent<MushroomInteract>();
        Set(interact, ("spriteRenderer", sprite.GetComponent<SpriteRenderer>()),
            ("bounceCurve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f)));
        var drag = root.AddComponent<DragObjectController>();
        drag.placeCollider = place;
        Set(drag, ("groundLayer", (LayerMask)LayerMask.GetMask("MainGround")));
        // Same ground layer and blocking layers as the place tool, so dragging and placing test
        // against the same colliders.
        drag.colliderLayer = LayerMask.GetMask("MushRoomCollider", "ScreenCollider");

        var mushroom = root.AddComponent<MushRoom>();
        Set(mushroom, ("mushRoomSprite", sprite.GetComponent<SpriteRenderer>()), ("mushRoomAnimator", sprite.GetComponent<Animator>()),
            ("mushroomEffect", effect), ("mushroomShing", shining), ("mushroomIconTransform", icon.transform),
            ("mushroomIcon", icon.GetComponent<SpriteRenderer>()), ("mushroomIconAnimator", icon.GetComponent<Animator>()),
            ("mushroomLight", light), ("moundBreakSprite", BlankSprite("MoundBreak")));
        // What Unity's serializer gives a prefab: an empty event and an empty level (a mound has no level data).
        mushroom.onMushroomGrowUp = new UnityEvent<MushroomGrowthType>();
        mushroom.mushroomPerLevel = new MushroomPerLevel { mushroomPerInteracts = new List<IMushroomInteract>() };
        return mushroom;
    }

    /// <summary>The Coin template of CoinPool: a falling body with its sprite and amount label.</summary>
    private static Coin CoinPrefab()
    {
        // The coin falls under its Rigidbody2D with a circle collider of radius 0.1.
        var root = Child(prefabs, "Coin", typeof(Rigidbody2D), typeof(CircleCollider2D));
        root.GetComponent<CircleCollider2D>().radius = 0.1f;
        var sprite = Child(root, "Sprite", typeof(SpriteRenderer), typeof(Animator));
        // Collected: the getCoin trigger plays a short clip whose event hands the coin back to the pool.
        var collect = new AnimationClip { name = "CoinCollect", length = 0.5f };
        collect.AddEvent(new AnimationEvent { functionName = "RecycleCoin", time = 0.5f });
        // Two states: Idle, added first, and the collect clip, entered from any state on getCoin.
        // The collect state has no transition out, so the coin stays in it until RecycleCoin fires
        // at the clip's end.
        var controller = new AnimatorController { name = "Coin" };
        controller.AddParameter("getCoin", AnimatorControllerParameterType.Trigger);
        controller.AddState("Idle");
        controller.AddAnyStateTransition(controller.AddMotion(collect))
            .AddCondition(AnimatorConditionMode.If, 0f, "getCoin");
        sprite.GetComponent<Animator>().runtimeAnimatorController = controller;
        var money = Child(root, "Money").AddComponent<TextMeshPro>();
        var coin = root.AddComponent<Coin>();
        // The event receiver sits on the Sprite child, beside the Animator that fires RecycleCoin,
        // and points back at the Coin on the root.
        Set(sprite.AddComponent<CoinAnimationEvent>(), ("coin", coin));
        Set(coin, ("collectDistance", 0.5f), ("normalSpore", BlankSprite("Spore")), ("pearlSpore", BlankSprite("PearlSpore")),
            ("_coinSpriteRenderer", sprite.GetComponent<SpriteRenderer>()), ("_coinAnimator", sprite.GetComponent<Animator>()),
            ("moneyText", money));
        return coin;
    }

    /// <summary>
    /// An animator controller as the scripts drive it: an Idle state; each trigger plays a short
    /// clip of its name from any state and returns to Idle; each bool holds a looping state of its
    /// name while it is set. events name (state, method) pairs: the method is called as the
    /// state's clip ends.
    /// </summary>
    private static AnimatorController GardenAnimator(string name, string[] triggers, string[] bools = null,
        params (string state, string function)[] events)
    {
        var controller = new AnimatorController { name = name };
        // Idle is added before any trigger or bool state, and every trigger state returns to it.
        var idle = controller.AddMotion(new AnimationClip { name = "Idle", isLooping = true });
        foreach (var trigger in triggers)
        {
            controller.AddParameter(trigger, AnimatorControllerParameterType.Trigger);
            // Each trigger clip is 0.5 long, and every event whose state names this trigger is
            // placed at 0.5, the clip's end. Events naming a bool or an unknown state attach to no
            // clip. Star's two triggers, for example, both end in DestroyStars.
            var clip = new AnimationClip { name = trigger, length = 0.5f };
            foreach (var e in events)
                if (e.state == trigger) clip.AddEvent(new AnimationEvent { functionName = e.function, time = 0.5f });
            var state = controller.AddMotion(clip);
            // The trigger's state can be entered from any state and leaves for Idle only by exit
            // time, with no condition.
            controller.AddAnyStateTransition(state).AddCondition(AnimatorConditionMode.If, 0f, trigger);
            state.AddTransition(idle).hasExitTime = true;
        }

        // A null bools array is treated as empty.
        foreach (var flag in bools ?? new string[0])
        {
            controller.AddParameter(flag, AnimatorControllerParameterType.Bool);
            var state = controller.AddMotion(new AnimationClip { name = flag, isLooping = true });
            var enter = controller.AddAnyStateTransition(state);
            // Without this, the any-state transition would fire again each time it is checked
            // while the bool stays true, restarting the looping state.
            enter.canTransitionToSelf = false;
            enter.AddCondition(AnimatorConditionMode.If, 0f, flag);
            // The only way back to Idle is the bool turning false.
            state.AddTransition(idle).AddCondition(AnimatorConditionMode.IfNot, 0f, flag);
        }

        return controller;
    }

    /// <summary>On the canvas: the wood-box panel and its catalogue page, the status bar and the grab tip.</summary>
    private static void BuildGardenUI(WoodBox woodBox)
    {
        // MushroomUI hides its panel in Start, the catalogue page hides itself when initialized.
        gameUI = UI(canvas, "GameUI", typeof(UIReferenceComponent), typeof(ToggleGroup));
        // Each name joins a child name and a component type with an underscore, and the later Find
        // and Get calls use the part before it. Gardens_Toggle, for example, is read below as
        // Get<Toggle>(gameUI, "Gardens").
        Parts(gameUI, "MushroomNums_TextMeshProUGUI", "CoinNums_TextMeshProUGUI", "Water_Button",
            "Gardens_Toggle", "Shopping_Toggle", "MushroomList_Toggle", "Setting_Toggle",
            "GardensPage_RectTransform", "ShoppingPage_RectTransform", "MushroomsPage_RectTransform",
            "SettingPage_RectTransform", "ScrollBar_RectTransform", "Close_Button", "Announcement_Button",
            "CollectAllMushroom_Image", "CollectAllMushroom_LongPressButton", "CollectModeButton_Button");
        // Each tab is lowered with its unselected sprites until it is chosen (MushroomUI chooses Shopping in Start).
        foreach (var tab in new[] { "Gardens", "Shopping", "MushroomList", "Setting" })
        {
            // Every tab joins the one ToggleGroup on GameUI, so selecting one deselects the
            // others.
            var toggle = Get<Toggle>(gameUI, tab);
            toggle.group = gameUI.GetComponent<ToggleGroup>();
            toggle.gameObject.AddComponent<UIReferenceComponent>();
            Parts(toggle.gameObject, "Background_Image", "Icon_Image");
            var look = toggle.gameObject.AddComponent<PageToggleComponent>();
            // The chained assignment gives the Image and the unselected field one and the same
            // sprite. The selected background is 96 by 40, taller than the 32-high unselected one
            // and the tab's own 96 by 32 rect.
            look.backUnSelectedSprite = Get<Image>(toggle, "Background").sprite = BlankSprite(tab + "Back", 96, 32);
            look.backSelectedSprite = BlankSprite(tab + "BackSelected", 96, 40);
            look.iconUnSelectedSprite = Get<Image>(toggle, "Icon").sprite = BlankSprite(tab + "Icon", 32, 32);
            look.iconSelectedSprite = BlankSprite(tab + "IconSelected", 32, 32);
            var rect = (RectTransform)toggle.transform;
            // Each tab sits at y -16, half its 32-unit height below its anchor.
            rect.anchoredPosition = new Vector2(0f, -16f);
            rect.sizeDelta = new Vector2(96f, 32f);
        }
        woodBox.gameUI = gameUI;

        // Found by the name given in Parts above; the page then gets its own reference component
        // and parts.
        var page = gameUI.transform.Find("MushroomsPage").gameObject;
        page.AddComponent<UIReferenceComponent>();
        Parts(page, "mushroomList_ListView", "BarList_ListView", "LockWhenPlaceButton_Button");
        ToggleSprites(page.transform.Find("LockWhenPlaceButton").gameObject);
        // MushroomCard works on the ListView that ItemList returns, whose Content/Card item
        // carries the parts named here.
        MushroomCard(ItemList(page.transform.Find("mushroomList").gameObject, "Card", "MushRoomCard_Image",
            "MushRoomCard_Button", "MushRoomCard_Animator", "nums_TextMeshProUGUI", "nums_Image", "nums_Animator",
            "mushroomImage_Image", "hasLightIcon_Image", "new_UINew", "new_Animator", "Info_Button", "Info_Animator",
            "Sell_Button", "Sell_Animator"));
        // The shelves under the cards, one for each row of five.
        ItemList(page.transform.Find("BarList").gameObject, "Bar");
        // The panel's ScrollBar scrolls the cards with their shelves (and the gardens list).
        foreach (var list in new[] { "mushroomList", "BarList" })
            ScrollBarLink(page.transform.Find(list).gameObject, gameUI.transform.Find("ScrollBar").gameObject);
        // The info page is made before the catalogue page's fields are set, because MushroomsPage
        // and the status bar take the same instance.
        var mushroomsPage = page.AddComponent<MushroomsPage>();
        var infoPage = InfoPage();
        Set(mushroomsPage, ("ui", page.GetComponent<UIReferenceComponent>()), ("mushroomInfoPage", infoPage),
            ("normalLockPos", new Vector2(40f, -40f)), ("bigLockPos", new Vector2(80f, -40f)));
        BlankSprites(mushroomsPage, "normalCardBackground", "rarityCardBackground", "epicCardBackground",
            "legendaryCardBackground", "dlcCardBackground", "normalCardNumImage", "rarityCardNumImage",
            "epicCardNumImage", "legendaryCardNumImage", "dlcCardNumImage", "bigNormalCardNumImage",
            "bigRarityCardNumImage", "bigEpicCardNumImage", "bigLegendaryCardNumImage", "dlcCardBigBackground",
            "sellLockSprite", "sellUnLockSprite");

        // Added after the catalogue page, which it takes, and after water and gameObjectCheck,
        // which BuildGarden set.
        mushroomUI = gameUI.AddComponent<MushroomUI>();
        mushroomUI.ui = gameUI.GetComponent<UIReferenceComponent>();
        mushroomUI.water = water;
        mushroomUI.mushroomPage = mushroomsPage;
        mushroomUI.gameObjectCheck = gameObjectCheck;
        Set(mushroomUI, ("collectallmushroom_gameObject", gameUI.transform.Find("CollectAllMushroom").gameObject));
        // MushroomUI and the catalogue page make up gameManager's IInitial list, in that order.
        Set(gameManager, ("initialList", new IInitial[] { mushroomUI, mushroomsPage }));
        // The wood box's new-item marker gets MushroomUI only now that it exists.
        Set(woodBox.boxNew, ("mushroomUI", mushroomUI));

        // The status bar is a separate canvas child, not part of GameUI.
        var bar = UI(canvas, "StatusBar", typeof(UIReferenceComponent));
        Parts(bar, "Grab_Button", "Collect_Button", "Collect_Image", "Collect_LongPressButton", "Fill_Image",
            "Sell_Button", "Sell_Image", "Sell_LongPressButton", "Stats_RectTransform", "NameText_TextMeshProUGUI",
            "RarityBG_Image", "CoinGnerationText_TextMeshProUGUI", "MaxCoinText_TextMeshProUGUI", "LightIcon_Image",
            "midMushroomImage_Image", "bigMushroomImage_Image", "GrowthProgress_Slider", "WaterProgress_Slider",
            "Slider_Slider", "Growth_RectTransform", "SellNum_TextMeshProUGUI", "InfoBtn_Button");
        var configs = ScriptableObject.CreateInstance<StatusBarConfigs>();
        Set(configs, ("collectEnable", BlankSprite("CollectEnable")), ("collectDisable", BlankSprite("CollectDisable")),
            ("sellEnable", BlankSprite("SellEnable")), ("sellDisable", BlankSprite("SellDisable")),
            ("ornamentSellSprite", BlankSprite("OrnamentSell")));
        // disableVector3 is far off screen at -10000 on x and y; the grab tip below uses the same
        // point as its disablePosition.
        Set(bar.AddComponent<StatusBar>(), ("ui", bar.GetComponent<UIReferenceComponent>()), ("gameObjectCheck", gameObjectCheck),
            ("statusBarConfigs", configs), ("disableVector3", new Vector3(-10000f, -10000f, 0f)),
            ("normal_sprite", BlankSprite("NormalBG")), ("rarity_sprite", BlankSprite("RarityBG")),
            ("epic_sprite", BlankSprite("EpicBG")), ("legendary_sprite", BlankSprite("LegendaryBG")),
            ("mushroomCollector", gameUI.transform.Find("CollectAllMushroom").gameObject),
            ("mushroomCollectAll", gameUI.transform.Find("CollectAllMushroom").gameObject),
            ("mushroomUI", mushroomUI), ("mushroomInfoPage", infoPage));
        // The water slider's maximum is 100.
        Get<Slider>(bar, "WaterProgress").maxValue = 100f;

        // The grab tip's fill image is the Process child of its Frame, and the frame's transform
        // is kept as well.
        var grabTip = UI(canvas, "IconTip");
        var frame = UI(grabTip, "Frame");
        Set(grabTip.AddComponent<IconTip>(), ("grabProcess", UI(frame, "Process").AddComponent<Image>()),
            ("grabIconFrame", frame.transform), ("disablePosition", new Vector3(-10000f, -10000f, 0f)));
    }

    /// <summary>
    /// The mushroom's page (hidden until a card or the status bar's info button opens it): its
    /// three growth pictures, name on its rarity background, description and attribute icons.
    /// </summary>
    private static MushroomInfoPage InfoPage()
    {
        // The page is a child of the canvas, a sibling of GameUI rather than its child, so it can
        // be active while the wood-box panel is not.
        var page = UI(canvas, "MushroomInfoPage");
        Parts(page, "Image1_Image", "Image2_Image", "Image3_Image", "NameBackground_Image", "Name_TextMeshProUGUI",
            "Info_TextMeshProUGUI", "LightIcon_Image", "EffectIcon_Image", "YummyIcon_Image", "GrossIcon_Image",
            "ToxicIcon_Image", "LethallyToxicIcon_Image", "Real_Image", "UnKnownToxicity_Image");
        var info = page.AddComponent<MushroomInfoPage>();
        Set(info, ("image1", Get<Image>(page, "Image1")), ("image2", Get<Image>(page, "Image2")), ("image3", Get<Image>(page, "Image3")),
            ("mushroomNameBackground", Get<Image>(page, "NameBackground")),
            ("mushroomNameText", Get<TextMeshProUGUI>(page, "Name")), ("mushroomInfoText", Get<TextMeshProUGUI>(page, "Info")));
        // For these icons the field name equals the child name, so one loop sets all eight.
        foreach (var icon in new[] { "LightIcon", "EffectIcon", "YummyIcon", "GrossIcon", "ToxicIcon", "LethallyToxicIcon", "Real", "UnKnownToxicity" })
            Set(info, (icon, Get<Image>(page, icon)));
        BlankSprites(info, "normalSprite", "raritySprite", "epicSprite", "legendarySprite");
        // Each rarity pairs a sprite with a name colour: white, cyan, red and yellow for normal,
        // rarity, epic and legendary.
        Set(info, ("normalColor", Color.white), ("rarityColor", Color.cyan), ("epicColor", Color.red), ("legendaryColor", Color.yellow));
        // Pointing at the icons shows what they mean.
        var iconHelp = UI(page, "IconDescription", typeof(Image));
        // The description image starts hidden; MushroomIconPageTrigger on the Icons image is given
        // it.
        iconHelp.SetActive(false);
        Set(UI(page, "Icons", typeof(Image)).AddComponent<MushroomIconPageTrigger>(), ("mushroomIconDescriptionPage", iconHelp));
        page.SetActive(false);
        return info;
    }

    /// <summary>A catalogue card (the list's item template) and its name tip.</summary>
    private static void MushroomCard(ListView list)
    {
        // The template item is reached at Content/Card inside the list; the tip is added as its
        // child with its own reference component and animator.
        var item = Get<UIReferenceComponent>(list, "Content/Card");
        var tip = UI(item.gameObject, "Tip", typeof(UIReferenceComponent), typeof(Animator));
        Parts(tip, "TipImage_Image", "MushroomName_TextMeshProUGUI", "Rope_Image");
        var mushroomTip = tip.AddComponent<MushroomTip>();
        Set(mushroomTip, ("ui", tip.GetComponent<UIReferenceComponent>()), ("animator", tip.GetComponent<Animator>()),
            ("rect", tip.transform), ("tipimage_image", Get<Image>(tip, "TipImage")),
            ("mushroomname_textmeshprougui", Get<TextMeshProUGUI>(tip, "MushroomName")));
        // MushroomCard goes on the MushRoomCard child while card.ui stays the item's reference
        // component, so the lookups below read the item's parts through item and the lock's parts
        // through card.
        var card = Get<Transform>(item, "MushRoomCard").gameObject.AddComponent<MushroomCard>();
        card.ui = item;
        card.mushroomTip = mushroomTip;
        card.show = Color.white;
        card.hide = Color.black;
        card.numText = Get<TextMeshProUGUI>(item, "nums");
        card.numsAnimator = Get<Animator>(item, "nums");
        card.mushroomCardButtonAnimator = Get<Animator>(item, "MushRoomCard");
        card.informationButton = Get<Button>(item, "Info");
        card.informationButtonAnimator = Get<Animator>(item, "Info");
        card.sellButton = Get<Button>(item, "Sell");
        card.sellButtonAnimator = Get<Animator>(item, "Sell");
        // The sell lock shows while the pointer is on the card, so it sits on the card.
        Parts(card.gameObject, "Lock_Button", "Lock_Image");
        card.lockButton = Get<Button>(card, "Lock");
        card.lockButtonImage = Get<Image>(card, "Lock");
        card.lockButton.gameObject.SetActive(false);
        // Its named parts too (serialized, so a card drawn while the page is hidden has them before its Awake).
        card.mushroomcard_image = Get<Image>(item, "MushRoomCard");
        card.mushroomcard_button = Get<Button>(item, "MushRoomCard");
        card.nums_textmeshprougui = card.numText;
        card.nums_image = Get<Image>(item, "nums");
        card.mushroomimage_image = Get<Image>(item, "mushroomImage");
        // The card image gets a copy of its material named CatalogCard, so changes to it leave the
        // source material alone.
        card.mushroomImageMaterial = new Material(card.mushroomimage_image.material) { name = "CatalogCard" };
        card.haslighticon_image = Get<Image>(item, "hasLightIcon");
        card.new_uinew = Get<UINew>(item, "new");
        card.new_uinew.animator = Get<Animator>(item, "new");
        // Both button controllers come from GardenAnimator with no triggers or bools, so each has
        // only its Idle state.
        card.normalMushroomButtonAnimator = GardenAnimator("NormalMushroomButton", new string[0]);
        card.bigMushroomButtonAnimator = GardenAnimator("BigMushroomButton", new string[0]);
        // The card plays its Normal state when drawn; the count flickers while its animator runs.
        var cardAnimator = GardenAnimator("MushroomCardButton", new string[0]);
        cardAnimator.defaultState.name = "Normal";
        card.mushroomCardButtonAnimator.runtimeAnimatorController = cardAnimator;
        card.numsAnimator.runtimeAnimatorController = GardenAnimator("NumsRedFlicker", new string[0]);
        // The "new" marker fades out when its card is first clicked, then hides.
        card.new_uinew.animator.runtimeAnimatorController =
            Controller("UINew", Clip("New", 1f), ("onMouse", Clip("NewDisappear", 0.5f, "InvisibleNew")));
        // The tip holds a looping isShow state while that bool is set. Its default state is
        // renamed MushroomTipDefault, and a float speedFloat, which GardenAnimator does not make,
        // is added.
        var tipAnimator = GardenAnimator("MushroomTip", new string[0], new[] { "isShow" });
        tipAnimator.defaultState.name = "MushroomTipDefault";
        tipAnimator.AddParameter("speedFloat", AnimatorControllerParameterType.Float);
        mushroomTip.animator.runtimeAnimatorController = tipAnimator;
    }

    /// <summary>
    /// The mushrooms: one or more of each rarity, the ids the code names, a light one and a big
    /// one, three levels each; every kind of click effect sits on some mushroom's mature level.
    /// </summary>
    private static List<MushRoomSO> Mushrooms()
    {
        // Thirteen mushrooms with name ids counting up from 1001. After each interact's kind
        // (Base, Particle or Light), every pair is a field name and value set on that interact
        // asset.
        var mushrooms = new List<MushRoomSO>
        {
            Mushroom("MUSHROOM_Level1_1", 1001, MushRoomRarity.Normal, null,
                Interact<AnimInteractTrigger>(InteractEnum.Base, ("controller", GardenAnimator("Hop", new[] { "interact" }))),
                Interact<AudioInteract>(InteractEnum.Base, ("audioName", "RadioNoise"))),
            Mushroom("MUSHROOM_Level1_2", 1002, MushRoomRarity.Normal, null,
                Interact<AnimInteractBool>(InteractEnum.Base, ("controller", GardenAnimator("Dance", new string[0], new[] { "interact" })))),
            Mushroom("MUSHROOM_Level2_40", 1003, MushRoomRarity.Rarity, null,
                Interact<AnimInteractOneClip>(InteractEnum.Base, ("controller", GardenAnimator("Nod", new string[0])))),
            Mushroom("MUSHROOM_Level2_41", 1004, MushRoomRarity.Rarity, null,
                Interact<AnimInteractOneClipHasDefault>(InteractEnum.Base,
                    ("controller", GardenAnimator("Spin", new[] { "InteractClip" }))),
                Interact<PlayOnceParticle>(InteractEnum.Particle, ("mushroomParticleSystem", InteractParticles("SporePuff")),
                    ("offsetPos", new Vector3(0f, 0.5f, 0f)), ("isApplySceneColor", true))),
            Mushroom("MUSHROOM_Level3_30", 1005, MushRoomRarity.Epic, null,
                Interact<AnimInteractBoolPlayTime>(InteractEnum.Base,
                    ("controller", GardenAnimator("Wave", new string[0], new[] { "interact" })), ("playTime", 2f)),
                Interact<BoolLoopParticle>(InteractEnum.Particle, ("mushroomParticleSystem", InteractParticles("SporeStream", loop: true)),
                    ("offsetPos", new Vector3(0f, 0.6f, 0f)))),
            Mushroom("MUSHROOM_Level3_31", 1006, MushRoomRarity.Epic, so => so.mushroomAttributeTypes = MushroomAttributeTypes.Light,
                Interact<AnimationNonInteract>(InteractEnum.Base, ("controller", GlowAnimator())),
                Interact<MushroomTurnOnOffLightInteract>(InteractEnum.Light, ("lightDuration", 0.5f))),
            Mushroom("MUSHROOM_Level3_37", 1007, MushRoomRarity.Epic, null,
                Interact<GenerateOneBoolInteract>(InteractEnum.Particle, ("generation", EggPrefab()),
                    ("offsetPos", new Vector3(0f, 0.6f, 0f)))),
            Mushroom("MUSHROOM_Level4_7", 1008, MushRoomRarity.Legendary, null,
                Interact<AnimInteractTriggerWithParticle>(InteractEnum.Base, ("controller", GardenAnimator("Burst", new[] { "interact" })),
                    ("particleSystem", InteractParticles("BurstSpores")), ("targetAnimClipName", "interact"),
                    ("offsetPos", new Vector3(0f, 0.6f, 0f))),
                Interact<MushroomLightTimesInteract>(InteractEnum.Light, ("lightDurations", new List<LightTimesDurations>
                {
                    new LightTimesDurations { startDuration = 0f, lightDuration = 0.3f, endDuration = 1f, unLightDuration = 0.3f },
                }))),
            Mushroom("MUSHROOM_Level4_10", 1009, MushRoomRarity.Legendary, null,
                Interact<GenerateRandomItemInteract>(InteractEnum.Particle, ("generation", CloudPrefab()), ("minTimes", 2),
                    ("maxTimes", 4), ("intervalTimes", 0.2f), ("offsetPos", new Vector3(0f, 0.8f, 0f))),
                Interact<GenerateRandomItemInteract>(InteractEnum.Particle, ("generation", StarsPrefab()), ("minTimes", 2),
                    ("maxTimes", 4), ("intervalTimes", 0.2f), ("offsetPos", new Vector3(0f, 0.8f, 0f))),
                Interact<PlayOnceParticleAndAnim>(InteractEnum.Particle,
                    ("mushroomParticleSystem", InteractParticles("StarSpores", GardenAnimator("StarSpores", new[] { "interact" }))))),
            Mushroom("MUSHROOM_Level4_11", 1010, MushRoomRarity.Legendary, null,
                Interact<GenerateInteract>(InteractEnum.Particle, ("generation", BubblePrefab()), ("offsetPos", new Vector3(0f, 1f, 0f)))),
            Mushroom("MUSHROOM_Level4_14", 1011, MushRoomRarity.Legendary, so =>
                {
                    // The big mushroom replaces the empty big-sprite list with three sprites, as
                    // many as it has levels.
                    so.isBigMushroom = true;
                    so.bigMushroomListSprite = new List<Sprite> { BlankSprite("Big_0"), BlankSprite("Big_1"), BlankSprite("Big_2") };
                },
                Interact<Mushroom_4level_14_Anim>(InteractEnum.Base,
                    ("controller", GardenAnimator("Sleepy", new[] { "Click" }, new[] { "IsSleep" }))),
                Interact<MushroomLightInteract>(InteractEnum.Light)),
            Mushroom("MUSHROOM_Dlc_1", 1012, MushRoomRarity.Dlc, so => so.dlcGroup = DLCGroup.DLC1,
                Interact<GenerateRandomItemInteract>(InteractEnum.Particle, ("generation", ClownBallPrefab()), ("minTimes", 2),
                    ("maxTimes", 4), ("intervalTimes", 0.2f), ("offsetPos", new Vector3(0f, 0.6f, 0f)))),
            Mushroom("MUSHROOM_Dlc_0", 1012, MushRoomRarity.Dlc, so => so.dlcGroup = DLCGroup.DLC0,
                Interact<GenerateInteract>(InteractEnum.Particle, ("generation", BeeStickPrefab()), ("offsetPos", new Vector3(0f, 1f, 0f)))),
        };
        return mushrooms;
    }

    /// <summary>
    /// Builds three levels and the asset. Level n (0 to 2) gets growthType Seedling + n, a 48 by
    /// (48 + 16n) sprite, a price of 10·(n+1)·((int)rarity + 1), room for 5·(n+1) coins, a collider
    /// 0.3 + 0.1n wide and its coin at y 0.3 + 0.15n. For level 2 that is an 80-high sprite, a
    /// price of 30·((int)rarity + 1), 15 coins, width 0.5 and coin y 0.6.
    /// </summary>
    private static MushRoomSO Mushroom(string id, uint nameId, MushRoomRarity rarity, System.Action<MushRoomSO> extra,
        params IMushroomInteract[] matureInteracts)
    {
        var levels = new List<MushroomPerLevel>();
        // Every level needs 100 growth at 1 per second, so it takes 100 seconds to reach the next.
        for (int level = 0; level < 3; level++)
        {
            // Only the last level gets the click effects. Each level builds its own new list from
            // the array, so no two levels share one, and the first two get empty lists.
            levels.Add(new MushroomPerLevel
            {
                growthType = MushroomGrowthType.Seedling + level,
                sprites = new List<Sprite> { BlankSprite($"{id}_{level}", 48, 48 + 16 * level, true) },
                perMudTexture = BlankTexture($"{id}_Mud{level}"),
                mushroomPrice = 10 * (level + 1) * ((int)rarity + 1),
                growthToNextLevel = 100f,
                growthUpPerSecond = 1f,
                generateCoinInterval = 10f,
                maxSaveCoinsAmount = 5 * (level + 1),
                mushroomColliderWidth = 0.3f + 0.1f * level,
                coinPosition = new Vector2(0f, 0.3f + 0.15f * level),
                intervalInteractTime = 1f,
                mushroomPerInteracts = new List<IMushroomInteract>(level == 2 ? matureInteracts : new IMushroomInteract[0]),
            });
        }

        var mushroom = new MushRoomSO
        {
            name = id,
            objectID = id,
            objectNameID = nameId,
            rarity = rarity,
            spriteInLibrary = BlankSprite(id),
            lightTexture = BlankTexture(id + "_Light"),
            lightColor = Color.white,
            dayLightColor = Color.white,
            bloomColor = Color.white,
            dayBloomColor = Color.white,
            wateringAbsorptivity = 30f,
            waterLoss = 0.05f,
            minAutomaticInteractInterval = 20f,
            maxAutomaticInteractInterval = 40f,
            mushroomPerLevels = levels,
            bigMushroomListSprite = new List<Sprite>(),
        };
        // extra runs after every default above, so it may overwrite them, as the big mushroom does
        // with its sprite list; a null extra is skipped.
        extra?.Invoke(mushroom);
        return mushroom;
    }

    /// <summary>A click effect asset: its kind (where it acts) and its fields.</summary>
    private static T Interact<T>(InteractEnum kind, params (string field, object value)[] fields) where T : IMushroomInteract
    {
        // The asset is named after its type, so two effects of one type share a name, such as the
        // two GenerateRandomItemInteract on MUSHROOM_Level4_10.
        var interact = ScriptableObject.CreateInstance<T>();
        interact.name = typeof(T).Name;
        interact.interactEnum = kind;
        // Set returns the asset it filled, typed as T.
        return Set(interact, fields);
    }

    /// <summary>A particle prefab of a click effect (a one-second burst or a stream; with a controller, an animated one).</summary>
    private static ParticleSystem InteractParticles(string name, RuntimeAnimatorController controller = null, bool loop = false)
    {
        // Each particle system is a template under prefabs with a one-second duration, repeated
        // only when loop is set.
        var particles = Particles(prefabs, name, typeof(SpriteRenderer));
        var main = particles.main;
        main.loop = loop;
        main.duration = 1f;
        // An animated effect gets an Animator on the same object; with no controller, none is
        // added.
        if (controller != null) particles.gameObject.AddComponent<Animator>().runtimeAnimatorController = controller;
        return particles;
    }

    /// <summary>
    /// The glow's idle: its Default state picks 0 or 1 for DefaultIntRandom (AnimClipRandomInt) and,
    /// as it ends, plays the clip of that number, which goes back to Default.
    /// </summary>
    private static AnimatorController GlowAnimator()
    {
        var controller = new AnimatorController { name = "Glow" };
        controller.AddParameter("DefaultIntRandom", AnimatorControllerParameterType.Int);
        // Default lasts 1 and carries AnimClipRandomInt with maxInt 2; each glow state returns to
        // Default by exit time.
        var pick = Motion(controller, "Default", 1f);
        Set(pick.AddStateMachineBehaviour<AnimClipRandomInt>(), ("maxInt", 2));
        for (int i = 0; i < 2; i++)
        {
            var glow = Motion(controller, "Glow" + i, 1f);
            var play = pick.AddTransition(glow);
            play.hasExitTime = true;
            // Each glow state is entered from Default only at exit time and only while
            // DefaultIntRandom equals its index, so a 1 leads to Glow1.
            play.AddCondition(AnimatorConditionMode.Equals, i, "DefaultIntRandom");
            glow.AddTransition(pick).hasExitTime = true;
        }

        return controller;
    }

    /// <summary>The egg a click shows (the next hides it): launched up, it passes through colliders for a second, then lands.</summary>
    private static GameObject EggPrefab()
    {
        var egg = Child(prefabs, "Egg", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(CircleCollider2D));
        egg.GetComponent<SpriteRenderer>().sprite = BlankSprite("Egg", 16, 20);
        egg.GetComponent<CircleCollider2D>().radius = 0.08f;
        // The egg's component gets its own collider and body and an upward force of 5; its
        // collider radius is 0.08.
        Set(egg.AddComponent<mushroom_3level_37_egg>(), ("_collider2D", egg.GetComponent<CircleCollider2D>()),
            ("_rigidbody2D", egg.GetComponent<Rigidbody2D>()), ("forceY", 5f));
        return egg;
    }

    /// <summary>
    /// A star thrown up spinning: where it lands, the clip of its sprite plays and removes it; lit at
    /// night, its light's animator runs as it lands.
    /// </summary>
    private static GameObject StarsPrefab()
    {
        var star = Child(prefabs, "Star", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(Animator));
        star.GetComponent<CircleCollider2D>().radius = 0.08f;
        var animator = star.GetComponent<Animator>();
        animator.runtimeAnimatorController = GardenAnimator("Star", new[] { "trigger1", "trigger2" }, null,
            ("trigger1", "DestroyStars"), ("trigger2", "DestroyStars"));
        // The star's animator and its light's fade animator both start disabled, and the stars
        // component is given both.
        animator.enabled = false;
        var light = Light(star, "Light");
        var fade = light.gameObject.AddComponent<Animator>();
        var fadeController = new AnimatorController { name = "StarLight" };
        // The fade controller has a single state, StarLightFade.
        Motion(fadeController, "StarLightFade");
        fade.runtimeAnimatorController = fadeController;
        fade.enabled = false;
        var stars = star.AddComponent<mushroom_4level_10_stars>();
        // Two sprites to choose from, and hasLight on for this template.
        stars.sprites = new List<Sprite> { BlankSprite("Star_0", 16, 16), BlankSprite("Star_1", 16, 16) };
        stars.hasLight = true;
        stars.spriteRenderer = star.GetComponent<SpriteRenderer>();
        stars._rb2d = star.GetComponent<Rigidbody2D>();
        return Set(stars, ("_light", light), ("lightDestroyAnimator", fade)).gameObject;
    }

    /// <summary>A bubble that rises swaying and bursts after its lifetime (one of two clips, whose end removes it).</summary>
    private static GameObject BubblePrefab()
    {
        var bubble = Child(prefabs, "Bubble", typeof(SpriteRenderer), typeof(Animator));
        bubble.GetComponent<SpriteRenderer>().sprite = BlankSprite("Bubble", 24, 24);
        bubble.GetComponent<Animator>().runtimeAnimatorController = GardenAnimator("Bubble", new[] { "trigger1", "trigger2" }, null,
            ("trigger1", "DestroyAnimEvent"), ("trigger2", "DestroyAnimEvent"));
        // mushroom_4level_11_bubble is added with no fields set.
        bubble.AddComponent<mushroom_4level_11_bubble>();
        return bubble;
    }

    /// <summary>A clown ball a click throws out: it flies up, lands and pops a while later (particles and the ClownBall sound).</summary>
    private static GameObject ClownBallPrefab()
    {
        var ball = Child(prefabs, "ClownBall", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(CircleCollider2D));
        ball.GetComponent<CircleCollider2D>().radius = 0.08f;
        var things = ball.AddComponent<InteractDropThings>();
        things.sprites = new List<Sprite> { BlankSprite("ClownBall_0", 16, 16), BlankSprite("ClownBall_1", 16, 16) };
        things.spriteRenderer = ball.GetComponent<SpriteRenderer>();
        things._rb2d = ball.GetComponent<Rigidbody2D>();
        // The pop particle is its own template under prefabs, not a child of the ball. Each ball
        // only holds a reference to it, and the particle's component points at its own
        // ParticleSystem.
        var pop = Child(prefabs, "ClownBallParticle").AddComponent<ParticleSystem>();
        var main = pop.main;
        main.loop = false;
        main.duration = 1f;
        pop.gameObject.AddComponent<clownBallParticle>().clownBallParticleSystem = pop;
        ball.AddComponent<clownBall>().clownBallParticlePrefab = pop.gameObject;
        return ball;
    }

    /// <summary>A bee sting a click shoots up: it points along its flight, sticks in what it hits and goes 3 s later.</summary>
    private static GameObject BeeStickPrefab()
    {
        var stick = Child(prefabs, "BeeStick", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D));
        stick.GetComponent<SpriteRenderer>().sprite = BlankSprite("BeeStick", 4, 16);
        // The 4 by 16 sprite and the 0.04 by 0.16 collider have the same proportions: a narrow,
        // upright stick.
        stick.GetComponent<BoxCollider2D>().size = new Vector2(0.04f, 0.16f);
        var bee = stick.AddComponent<BeeStick>();
        bee.rb2d = stick.GetComponent<Rigidbody2D>();
        bee._destroyTime = 3f;
        return stick;
    }

    /// <summary>A small cloud that floats up and fades.</summary>
    private static GameObject CloudPrefab()
    {
        var cloud = Child(prefabs, "Cloud", typeof(SpriteRenderer));
        cloud.AddComponent<Cloud>().cloudSprites = new List<Sprite> { BlankSprite("Cloud_0", 32, 16) };
        return cloud;
    }
}
