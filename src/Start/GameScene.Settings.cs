using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Z.UI;

/// <summary>
/// The camera (with its wallpaper camera), the garden list page, the settings page with the canvas
/// scaler and the backup list, and the gardens with their scenes and times of day.
/// </summary>
public static partial class GameScene
{
    private static CameraController cameraController;
    private static WallPaperCamera wallPaperCamera;
    private static GameObject settingPage;

    private static void BuildSettings()
    {
        mainCamera.tag = "MainCamera";
        mainCamera.transform.position = new Vector3(0f, 0f, -10f);
        var cam = mainCamera.AddComponent<Camera>();
        cam.orthographicSize = 5.4f;
        mainCamera.AddComponent<PixelPerfectCamera>();
        // Watches the window's size: the zoom, the garden's scale and the drag ghost follow it.
        mainCamera.AddComponent<CameraSizeAdapter>();
        var wallpaperCam = Child(mainCamera, "WallpaperCamera", typeof(Camera));
        wallPaperCamera = wallpaperCam.AddComponent<WallPaperCamera>();
        Set(wallPaperCamera, ("wallPaperCamera", wallpaperCam.GetComponent<Camera>()),
            ("wallPaperMask", (LayerMask)LayerMask.GetMask("Wallpaper")));
        cameraController = mainCamera.AddComponent<CameraController>();
        // The zoom is static: a start (a new process) begins at 1x, the save then replays its zoom.
        CameraController.currentPxScale = 1;
        cameraController.cam = cam;
        cameraController.wallpaperCamera = wallPaperCamera;
        cameraController.gameObjectScaleControl = garden.GetComponent<GameObjectScaleControl>();
        cameraController.gameObjectCheck = gameObjectCheck;
        gameManager.cameraController = cameraController;

        BuildGardenList();
        BuildSettingPage();
    }

    /// <summary>
    /// The gardens page (GardensPage of the wood-box panel); it hides itself in Awake. A row is a
    /// buy slot (button and price) or an owned garden (its name, which the player may edit, the
    /// door, and the stored coins of another garden or the marker of the current one).
    /// </summary>
    private static void BuildGardenList()
    {
        var page = gameUI.transform.Find("GardensPage").gameObject;
        page.AddComponent<UIReferenceComponent>();
        Parts(page, "GardenList_ListView", "currentMaxMushroom_TextMeshProUGUI", "nextMaxMushroom_TextMeshProUGUI",
            "UpgradeGardenBtn_LongPressButton", "price_TextMeshProUGUI", "purchaseFill_Image");
        ItemList(page.transform.Find("GardenList").gameObject, "Garden", "BuyGardenButton_Button", "BoughtGarden_RectTransform");
        ScrollBarLink(page.transform.Find("GardenList").gameObject, gameUI.transform.Find("ScrollBar").gameObject);
        var row = page.transform.Find("GardenList/Content/Garden").gameObject;
        Parts(row.transform.Find("BuyGardenButton").gameObject, "Price_TextMeshProUGUI");
        var bought = row.transform.Find("BoughtGarden").gameObject;
        Parts(bought, "GardenName_TMP_InputField", "EnterGarden_Button", "OtherGarden_RectTransform",
            "LocationGardenImage_RectTransform");
        var name = bought.transform.Find("GardenName").gameObject;
        Parts(name, "GardenName_Temp_TextMeshProUGUI", "ChangeName_Button", "ChangeName_Image");
        Parts(bought.transform.Find("OtherGarden").gameObject, "GardenCoins_Button", "coinsNum_TextMeshProUGUI");
        bought.transform.Find("EnterGarden").gameObject.AddComponent<GardenListDoorBtn>();

        var changeName = Get<Button>(name, "ChangeName");
        changeName.gameObject.SetActive(false);
        var input = name.GetComponent<TMP_InputField>();
        input.interactable = false;
        var nameArea = name.AddComponent<GardenNameChangeArea>();
        nameArea.changeButton = changeName;
        nameArea.inputField = input;
        BlankSprites(nameArea, "normalSprite", "normalPressSprite", "editingButtonSprite", "pressEditingButtonSprite");
        Set(page.AddComponent<GardenListPage>(), ("ui", page.GetComponent<UIReferenceComponent>()),
            ("pressedPricePos", new Vector2(0f, -4f)));
    }

    /// <summary>The settings page (SettingPage of the wood-box panel); it hides itself in Awake.</summary>
    private static void BuildSettingPage()
    {
        settingPage = gameUI.transform.Find("SettingPage").gameObject;
        settingPage.AddComponent<UIReferenceComponent>();
        Parts(settingPage, "OnTop_Toggle", "Button1_Button", "Button2_Button", "ChangeDisplay_TMP_Dropdown",
            "Up_Button", "Down_Button", "Reset_Button", "ChangeSceneButton_Button", "AutoChangeSceneButton_Button",
            "AutoChangeSceneButton_Image", "SceneChangeTimeText_TextMeshProUGUI", "WallpaperButton_Button",
            "DesktopWallPaperButton_Button", "Language_TMP_Dropdown", "TimeChangeButton_Button", "TimeChangeImage_Image",
            "AutoChangeButton_Image", "TimeChangeTimeIncreaseButton_Button", "TimeChangeTimeText_TextMeshProUGUI",
            "QUIT_Button", "QUIT_AND_SAVE_Button", "BGM_Slider", "SFX_Slider", "PrevBgm_Button", "NextBgm_Button",
            "LoopBgm_Toggle", "LoopBgm_Image", "WeatherButton_Button", "GetLogButton_Button", "MusicButton_Button",
            "GuideButton_Button", "DevelopmentButton_Button", "ToggleWeatherButton_Button",
            "ToggleWhiteNoiseButton_Button", "ShowTaskbarIconToggle_Toggle", "StopGenerrateMud_Toggle",
            "AnimalButton_Button", "StopScrollScene_Toggle", "ScaleUpBtn_Button", "ScaleDownBtn_Button",
            "SaveBackupList_Button");
        foreach (var slider in new[] { "BGM", "SFX" })
            Get<Slider>(settingPage, slider).maxValue = 10f;
        // Start as a new game's settings are: the music repeats its track, the taskbar icon shows.
        var loop = BlankSprite("Loop");
        Get<Toggle>(settingPage, "LoopBgm").isOn = true;
        Get<Image>(settingPage, "LoopBgm").sprite = loop;
        Get<Toggle>(settingPage, "ShowTaskbarIconToggle").isOn = true;
        // A new game has weather and white noise on: the page's sprite for on (index 1) until a save loads.
        foreach (var toggle in new[] { "ToggleWeatherButton", "ToggleWhiteNoiseButton" })
            ToggleSprites(settingPage.transform.Find(toggle).gameObject).SetSpriteByIndex(1);
        // The languages in ELanguageType order (the page sets index + 1).
        Get<TMP_Dropdown>(settingPage, "Language").options.AddRange(new[]
        {
            new TMP_Dropdown.OptionData("English"), new TMP_Dropdown.OptionData("简体中文"),
        });

        var backups = UI(settingPage, "BackupList", typeof(ListView));
        backups.SetActive(false);
        var backupList = backups.AddComponent<SaveBackupList>();
        Set(backupList, ("listView", ItemList(backups, "Backup", "SaveBackup_Button", "FileName_TextMeshProUGUI")));

        Set(settingPage.AddComponent<SettingPage>(), ("ui", settingPage.GetComponent<UIReferenceComponent>()),
            ("cameraController", cameraController), ("screenBoundCollider", screenBound), ("saveBackupList", backupList),
            ("mainCanvasScaler", canvas.GetComponent<CanvasScaler>()),
            ("sceneTimes", new[] { 0f, 5f, 10f, 30f }), ("timeTimes", new[] { 0f, 5f, 10f, 30f }),
            ("daySprite", BlankSprite("Day")), ("daySpritePressed", BlankSprite("DayPressed")),
            ("nightSprite", BlankSprite("Night")), ("nightSpritePressed", BlankSprite("NightPressed")),
            ("autoTimeOpenSprite", BlankSprite("AutoOpen")), ("autoTimeOpenPressedSprite", BlankSprite("AutoOpenPressed")),
            ("autoTimeCloseSprite", BlankSprite("AutoClose")), ("autoTimeClosePressedSprite", BlankSprite("AutoClosePressed")),
            ("loopImageSprite", loop), ("unLoopImageSprite", BlankSprite("UnLoop")));
    }

    /// <summary>The gardens, in list order (owned ones, then the next one to buy).</summary>
    private static List<GardenSO> Gardens() => new List<GardenSO>
    {
        GardenSo("GARDEN_1", "Garden 1", 0, 60f, Scene("Meadow", 2, 2), Scene("Forest", 3, 2)),
        GardenSo("GARDEN_2", "Garden 2", 300, 90f, Scene("Lake", 2, 3), Scene("Snowfield", 1, 1)),
    };

    /// <summary>A garden: its price, its scenes and three capacity levels (10, 15 and 20 mushrooms).</summary>
    private static GardenSO GardenSo(string id, string shownName, int price, float generateTime, params Scenes[] scenes) =>
        new GardenSO(price)
        {
            name = id,
            gardenID = id,
            gardenName_Temp = shownName,
            generateMushroomTime = generateTime,
            generateMushroomRate = 0.05f,
            scenesList = scenes.ToList(),
            sceneMaxMushroomsLevel = new List<GardenLevel>
            {
                new GardenLevel { maxMushroomNums = 10, upgradeLevelPrice = 0 },
                new GardenLevel { maxMushroomNums = 15, upgradeLevelPrice = 300 },
                new GardenLevel { maxMushroomNums = 20, upgradeLevelPrice = 600 },
            },
        };

    /// <summary>A scene: back and front grass, a plant prefab, its effects, and its day and night.</summary>
    private static Scenes Scene(string name, int backGrass, int frontGrass)
    {
        var plants = Child(prefabs, name + "Plants");
        Child(plants, "Plant", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = BlankSprite(name + "Plant");
        Child(plants, "Bush", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = BlankSprite(name + "Bush");
        plants.AddComponent<ScenePlant>();
        return new Scenes
        {
            name = name,
            dayTimeData = new List<SceneDayTimeData>
            {
                DayTime(name + "Day", false, Color.white),
                DayTime(name + "Night", true, new Color(0.45f, 0.5f, 0.75f, 1f)),
            },
            backGrass = Enumerable.Range(0, backGrass).Select(i => BlankSprite(name + "BackGrass" + i, 640, 64)).ToList(),
            frontGrass = Enumerable.Range(0, frontGrass).Select(i => BlankSprite(name + "FrontGrass" + i, 640, 64)).ToList(),
            sceneEffects = sceneEffectData,
            scenePlantPrefab = plants,
        };
    }

    /// <summary>
    /// A time of day: its mask colours, two wallpaper layers, and the volume for each scene effect
    /// (Garden looks up the entry of the playing effect, None included).
    /// </summary>
    private static SceneDayTimeData DayTime(string name, bool isNight, Color mask) => new SceneDayTimeData
    {
        name = name,
        isNight = isNight,
        timeMaskColor = mask,
        grassTimeMaskColor = mask,
        effectColor = mask,
        dayTimeEffectVolumes = new[] { EffectEnum.None, EffectEnum.Firefly, EffectEnum.Tyndall }.Select(effect =>
            new DayTimeEffectVolumeData
            {
                effectEnum = effect, changeDuration = 1f, contrast = effect == EffectEnum.None ? 0f : 10f,
                postExposure = (isNight ? -0.5f : 0f) + (effect == EffectEnum.None ? 0f : 0.2f),
            }).ToArray(),
        timeWallPapers = new[] { BlankSprite(name + "Wallpaper", 1920, 1080), BlankSprite(name + "Clouds", 1920, 1080) },
    };
}
