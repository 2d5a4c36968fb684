using System.Collections.Generic;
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
        var wallpaperCam = Child(mainCamera, "WallpaperCamera", typeof(Camera));
        wallPaperCamera = wallpaperCam.AddComponent<WallPaperCamera>();
        Set(wallPaperCamera, ("wallPaperCamera", wallpaperCam.GetComponent<Camera>()),
            ("wallPaperMask", (LayerMask)LayerMask.GetMask("Wallpaper")));
        cameraController = mainCamera.AddComponent<CameraController>();
        cameraController.cam = cam;
        cameraController.wallpaperCamera = wallPaperCamera;
        cameraController.gameObjectScaleControl = gameManager.gameSceneScaleControl;
        cameraController.gameObjectCheck = gameObjectCheck;
        gameManager.cameraController = cameraController;

        BuildGardenList();
        BuildSettingPage();
    }

    /// <summary>The gardens page (GardensPage of the wood-box panel); it hides itself in Awake.</summary>
    private static void BuildGardenList()
    {
        var page = gameUI.transform.Find("GardensPage").gameObject;
        page.AddComponent<UIReferenceComponent>();
        Parts(page, "GardenList_ListView", "currentMaxMushroom_TextMeshProUGUI", "nextMaxMushroom_TextMeshProUGUI",
            "UpgradeGardenBtn_LongPressButton", "price_TextMeshProUGUI", "purchaseFill_Image");
        ItemList(page.transform.Find("GardenList").gameObject, "Garden", "BuyGardenButton_Button", "Price_TextMeshProUGUI",
            "BoughtGarden_RectTransform", "GardenName_TMP_InputField", "GardenCoins_Button", "coinsNum_TextMeshProUGUI",
            "EnterGarden_Button", "OtherGarden_RectTransform", "LocationGardenImage_RectTransform",
            "GardenName_Temp_TextMeshProUGUI");
        Set(page.AddComponent<GardenListPage>(), ("ui", page.GetComponent<UIReferenceComponent>()));
    }

    /// <summary>The settings page (SettingPage of the wood-box panel); it hides itself in Awake.</summary>
    private static void BuildSettingPage()
    {
        canvas.GetComponent<CanvasScaler>().scaleFactor = 1f;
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
            settingPage.transform.Find(slider).GetComponent<Slider>().maxValue = 10f;
        ToggleSprites(settingPage.transform.Find("ToggleWeatherButton").gameObject);
        ToggleSprites(settingPage.transform.Find("ToggleWhiteNoiseButton").gameObject);
        // The languages in ELanguageType order (the page sets index + 1).
        settingPage.transform.Find("Language").GetComponent<TMP_Dropdown>().options.AddRange(new[]
        {
            new TMP_Dropdown.OptionData("English"), new TMP_Dropdown.OptionData("简体中文"),
        });

        var backups = UI(canvas, "SaveBackupList", typeof(ListView));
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
            ("loopImageSprite", BlankSprite("Loop")), ("unLoopImageSprite", BlankSprite("UnLoop")));
    }

    /// <summary>The gardens, in list order (owned ones, then the next one to buy).</summary>
    private static List<GardenSO> Gardens() => new List<GardenSO>
    {
        new GardenSO(0)
        {
            name = "GARDEN_1",
            gardenID = "GARDEN_1",
            gardenName_Temp = "Garden 1",
            generateMushroomTime = 60f,
            generateMushroomRate = 0.05f,
            scenesList = new List<Scenes> { Scene("Meadow") },
            sceneMaxMushroomsLevel = new List<GardenLevel>
            {
                new GardenLevel { maxMushroomNums = 6, upgradeLevelPrice = 0 },
                new GardenLevel { maxMushroomNums = 9, upgradeLevelPrice = 500 },
                new GardenLevel { maxMushroomNums = 12, upgradeLevelPrice = 1500 },
            },
        },
    };

    /// <summary>A scene: grass, a plant prefab, and its day and night.</summary>
    private static Scenes Scene(string name)
    {
        var plants = Child(prefabs, name + "Plants");
        Child(plants, "Plant", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = BlankSprite(name + "Plant");
        plants.AddComponent<ScenePlant>();
        return new Scenes
        {
            name = name,
            dayTimeData = new List<SceneDayTimeData>
            {
                DayTime(name + "Day", false, Color.white),
                DayTime(name + "Night", true, new Color(0.45f, 0.5f, 0.75f, 1f)),
            },
            backGrass = new List<Sprite> { BlankSprite(name + "BackGrass0", 640, 64), BlankSprite(name + "BackGrass1", 640, 64) },
            frontGrass = new List<Sprite> { BlankSprite(name + "FrontGrass0", 640, 64), BlankSprite(name + "FrontGrass1", 640, 64) },
            sceneEffects = new SceneEffectData[0],
            scenePlantPrefab = plants,
        };
    }

    private static SceneDayTimeData DayTime(string name, bool isNight, Color mask) => new SceneDayTimeData
    {
        name = name,
        isNight = isNight,
        timeMaskColor = mask,
        grassTimeMaskColor = mask,
        effectColor = mask,
        // Garden looks up the entry of the playing scene effect, None included.
        dayTimeEffectVolumes = new[]
        {
            new DayTimeEffectVolumeData { effectEnum = EffectEnum.None, changeDuration = 1f, postExposure = isNight ? -0.5f : 0f },
        },
        timeWallPapers = new[] { BlankSprite(name + "Wallpaper", 1920, 1080) },
    };
}
