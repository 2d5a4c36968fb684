/*
 * Runs the settings panel. Awake looks up each control by name through ui and binds it to handlers
 * that pass the choice to singleton managers such as Garden, AudioManager, GameManager and
 * WindowController, and that usually write it into SaveManager's settingData. When SaveManager
 * raises OnDataLoaded, OnLoad pushes saved values, or defaults for a new game, back into the
 * controls. Assigning a slider, toggle or dropdown value fires its listener when the value
 * changes, so many handlers run again during load, and isJustEnteringGame marks that span. The two
 * auto-change buttons cycle an index through sceneTimes or timeTimes, where index 0 means off.
 * Switching displays runs as a coroutine that moves the window, waits a frame, then raises the
 * static OnChangeDisplay event.
 */
using System;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Z.Core.Localization;
using Z.UI;


public class SettingPage : MonoBehaviour
{
    /// <summary>
    /// True only while OnLoad runs. Handlers that fire because OnLoad assigns control values check
    /// it, so OnToggleStopGenerateMud shows its tip only for a change the player makes.
    /// </summary>
    private bool isJustEnteringGame = false;
    public CameraController cameraController;
    public UIReferenceComponent ui;
    public ScreenBoundCollider screenBoundCollider;
    private int _currentDisplayIndex = 0;
    public GameObject creditsList;
    [SerializeField] private SaveBackupList saveBackupList;
    private void Awake()
    {
        // OnLoad only hears loads raised after this subscription, so data loaded before this Awake
        // never reaches the controls.
        MonoSingleton<SaveManager>.Instance.OnDataLoaded += OnLoad;
        ontop_toggle = ui.GetUI<Toggle>("OnTop_Toggle");
        ontop_toggle.onValueChanged.AddListener(Top);
        // Appends to GameManager's existing OnTopChanged handlers rather than replacing them.
        MonoSingleton<GameManager>.Instance.OnTopChanged += OnTopChanged;
        button1_button = ui.GetUI<Button>("Button1_Button");
        button2_button = ui.GetUI<Button>("Button2_Button");
        button1_button.onClick.AddListener(ClickButton1);
        button2_button.onClick.AddListener(ClickButton2);
        changedisplay_tmp_dropdown = ui.GetUI<TMP_Dropdown>("ChangeDisplay_TMP_Dropdown");
        SetupDisplayDropdown();
        up_button = ui.GetUI<Button>("Up_Button");
        down_button = ui.GetUI<Button>("Down_Button");
        reset_button = ui.GetUI<Button>("Reset_Button");
        up_button.onClick.AddListener(RiseUp);
        down_button.onClick.AddListener(GetDown);
        reset_button.onClick.AddListener(ResetHeight);
        changescenebutton_button = ui.GetUI<Button>("ChangeSceneButton_Button");
        changescenebutton_button.onClick.AddListener(ChangeScene);
        autochangescenebutton_button = ui.GetUI<Button>("AutoChangeSceneButton_Button");
        scenechangetimetext_textmeshprougui = ui.GetUI<TextMeshProUGUI>("SceneChangeTimeText_TextMeshProUGUI");
        autochangescenebutton_image = ui.GetUI<Image>("AutoChangeSceneButton_Image");
        autochangescenebutton_button.onClick.AddListener(OnAutoSceneButtonClick);
        wallpaperbutton_button = ui.GetUI<Button>("WallpaperButton_Button");
        wallpaperbutton_button.onClick.AddListener(FullScreenWallPaper);
        desktopwallpaperbutton_button = ui.GetUI<Button>("DesktopWallPaperButton_Button");
        desktopwallpaperbutton_button.onClick.AddListener(DeskTopWallPaper);
        language_tmp_dropdown = ui.GetUI<TMP_Dropdown>("Language_TMP_Dropdown");
        language_tmp_dropdown.onValueChanged.AddListener(OnLanguageChange);
        timechangebutton_button = ui.GetUI<Button>("TimeChangeButton_Button");
        timechangeimage_image = ui.GetUI<Image>("TimeChangeImage_Image");
        timechangebutton_button.onClick.AddListener(ChangeTime);
        // Garden raises OnChangeTime with a bool that OnChangeTime treats as night, so the time
        // button's sprites follow Garden whenever it raises the event.
        MonoSingleton<Garden>.Instance.OnChangeTime += OnChangeTime;
        autochangebutton_image = ui.GetUI<Image>("AutoChangeButton_Image");
        timechangetimeincreasebutton_button = ui.GetUI<Button>("TimeChangeTimeIncreaseButton_Button");
        timechangetimetext_textmeshprougui = ui.GetUI<TextMeshProUGUI>("TimeChangeTimeText_TextMeshProUGUI");
        timechangetimeincreasebutton_button.onClick.AddListener(OnAutoTimeButtonClick);
        quit_button = ui.GetUI<Button>("QUIT_Button");
        quit_and_save_button = ui.GetUI<Button>("QUIT_AND_SAVE_Button");
        quit_button.onClick.AddListener(MonoSingleton<GameManager>.Instance.QuitGame);
        quit_and_save_button.onClick.AddListener(MonoSingleton<GameManager>.Instance.QuitGame);
        sfx_Slider = ui.GetUI<Slider>("SFX_Slider");
        bgm_Slider = ui.GetUI<Slider>("BGM_Slider");
        // The sliders hand their raw position to AudioManager, and OnLoad converts saved volumes
        // back into this slider scale.
        sfx_Slider.onValueChanged.AddListener(MonoSingleton<AudioManager>.Instance.SetSFXVolume);
        bgm_Slider.onValueChanged.AddListener(MonoSingleton<AudioManager>.Instance.SetBGMVolume);
        prevbgm_button = ui.GetUI<Button>("PrevBgm_Button");
        loopbgm_toggle = ui.GetUI<Toggle>("LoopBgm_Toggle");
        nextbgm_button = ui.GetUI<Button>("NextBgm_Button");
        loopbgm_image = ui.GetUI<Image>("LoopBgm_Image");
        prevbgm_button.onClick.AddListener(OnClickPreBgm);
        nextbgm_button.onClick.AddListener(OnClickNextBgm);
        loopbgm_toggle.onValueChanged.AddListener(OnToggleLoopBGM);
        ui.GetUI<Button>("WeatherButton_Button").onClick.AddListener(OnWeatherBtnClick);
        ui.GetUI<Button>("GetLogButton_Button").onClick.AddListener(OnGetLogBtnClick);
        ui.GetUI<Button>("MusicButton_Button").onClick.AddListener(OnMusicBtnClick);
        ui.GetUI<Button>("GuideButton_Button").onClick.AddListener(OnGuideBtnClick);
        developmentbutton_button = ui.GetUI<Button>("DevelopmentButton_Button");
        developmentbutton_button.onClick.AddListener(ShowCredits);
        // The page hides itself here, but Awake is an ordinary method call, so the wiring below
        // still runs.
        gameObject.SetActive(false);

        Button toggleWeatherBtn = ui.GetUI<Button>("ToggleWeatherButton_Button");
        toggleWeatherBtn.onClick.AddListener(OnToggleWeatherButtonClick);
        // Sprite index 1 marks enabled and 0 marks disabled, both in the click handlers and in
        // OnLoad.
        toggleWeather = toggleWeatherBtn.GetComponent<ToggleButtonImage>();
        Button toggleWhiteNoiseBtn = ui.GetUI<Button>("ToggleWhiteNoiseButton_Button");
        toggleWhiteNoiseBtn.onClick.AddListener(OnToggleWhiteNoiseButtonClick);
        toggleWhiteNoise = toggleWhiteNoiseBtn.GetComponent<ToggleButtonImage>();

        showtaskbaricontoggle_toggle = ui.GetUI<Toggle>("ShowTaskbarIconToggle_Toggle");
        showtaskbaricontoggle_toggle.onValueChanged.AddListener(OnShowTaskbarIconToggleChanged);

        stopgenerratemud_toggle = ui.GetUI<Toggle>("StopGenerrateMud_Toggle");
        stopgenerratemud_toggle.onValueChanged.AddListener(OnToggleStopGenerateMud);

        ui.GetUI<Button>("AnimalButton_Button").onClick.AddListener(OnAnimalBtnClick);

        stopscrollscene_toggle = ui.GetUI<Toggle>("StopScrollScene_Toggle");
        stopscrollscene_toggle.onValueChanged.AddListener(OnToggleScrollEdge);

        // Steps the canvas scale by one unit and does not go past 4: 2 becomes 3, and at 4 the
        // click leaves it unchanged. The factor is saved even when nothing changed.
        ui.GetUI<Button>("ScaleUpBtn_Button").onClick.AddListener(() =>
        {
            if (mainCanvasScaler.scaleFactor < 4f)
            {
                mainCanvasScaler.scaleFactor += 1f;
            }
            MonoSingleton<SaveManager>.Instance.gameData.settingData.canvasScaleFactor = mainCanvasScaler.scaleFactor;
        });
        // Mirror of the scale-up step: 3 becomes 2, and at 1 the value stays put. OnLoad restores
        // the saved factor into mainCanvasScaler.
        ui.GetUI<Button>("ScaleDownBtn_Button").onClick.AddListener(() =>
        {
            if (mainCanvasScaler.scaleFactor > 1f)
            {
                mainCanvasScaler.scaleFactor -= 1f;
            }
            MonoSingleton<SaveManager>.Instance.gameData.settingData.canvasScaleFactor = mainCanvasScaler.scaleFactor;
        });
        ui.GetUI<Button>("SaveBackupList_Button").onClick.AddListener(() =>
        {
            saveBackupList.gameObject.SetActive(!saveBackupList.isActiveAndEnabled);
        });
    }

    private void OnToggleScrollEdge(bool isOn)
    {
        // The camera flag is the inverse of the toggle, but the save stores the toggle state
        // itself. OnLoad assigns that saved value back to the toggle, which fires this handler
        // when the value differs and rebuilds the camera flag. Example: toggle on saves true and
        // turns edge scrolling off.
        MonoSingleton<GameManager>.Instance.cameraController.edgeScrollingEnabled = !isOn;
        MonoSingleton<SaveManager>.Instance.gameData.settingData.edgeScrollingEnabled = isOn;
    }

    private void OnAnimalBtnClick()
    {
        MonoSingleton<AnimalManager>.Instance.AnimalUIController.OnShow();
        MonoSingleton<AudioManager>.Instance.PlaySFX("SettingButton");
    }

    private void OnToggleStopGenerateMud(bool isOn)
    {
        MonoSingleton<Garden>.Instance.stopGenerateMud = isOn;
        MonoSingleton<SaveManager>.Instance.gameData.settingData.stopGenerateMud = isOn;
        // Assigning the toggle from OnLoad also lands here. The isJustEnteringGame check keeps the
        // tip for the player's own changes, so restoring a saved on state stays silent.
        if (isOn && !isJustEnteringGame)
        {
            MonoSingleton<Tips>.Instance.ShowTip(MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization(81), 3f);
        }
    }

    private void OnShowTaskbarIconToggleChanged(bool enable)
    {
        MonoSingleton<GameManager>.Instance.transparentWindows.SetTaskbarIconEnable(enable);
        MonoSingleton<SaveManager>.Instance.gameData.settingData.enableTaskbarIcon = enable;
    }

    private void OnToggleWhiteNoiseButtonClick()
    {
        MonoSingleton<WhiteNoiseManager>.Instance.ToggleEnable();
        // The state is read back after toggling rather than assumed, so the icon matches whatever
        // the manager ends up with.
        toggleWhiteNoise.SetSpriteByIndex(MonoSingleton<WhiteNoiseManager>.Instance.GetEnable() ? 1 : 0);
    }

    private void OnToggleWeatherButtonClick()
    {
        MonoSingleton<WeatherEffectController>.Instance.ToggleEnable();
        toggleWeather.SetSpriteByIndex(MonoSingleton<WeatherEffectController>.Instance.GetEnable() ? 1 : 0);
    }

    private void OnGuideBtnClick()
    {

    }

    /// <summary>
    /// 打开白噪音界面
    /// </summary>
    private void OnMusicBtnClick()
    {
        MonoSingleton<WhiteNoiseManager>.Instance.ToggleUI();
        MonoSingleton<AudioManager>.Instance.PlaySFX("SettingButton");
    }

    private float lastGetLogClickTime = 0;
    private const float GetLogClickInterval = 5f;

    private void OnGetLogBtnClick()
    {
        // Ignores clicks less than 5 seconds after the last accepted one. The timestamp starts at
        // 0, so clicks in the first 5 seconds of Time.time are ignored too. For example, a click
        // at 3.2 gives 3.2 - 0 < 5 and returns.
        if (Time.time - lastGetLogClickTime < GetLogClickInterval)
        {
            return;
        }
        // The time is recorded before the log work starts, so repeated clicks during that work are
        // throttled.
        lastGetLogClickTime = Time.time;
        LogManager.PhoneSystemInfo();
        StorageSystem.CompressPersistentDataToLogZipAsync(null);
    }

    /// <summary>
    /// 打开天气界面
    /// </summary>
    private void OnWeatherBtnClick()
    {
        MonoSingleton<WeatherEffectController>.Instance.ToggleUI();
        MonoSingleton<AudioManager>.Instance.PlaySFX("SettingButton");
    }

    private void OnLoad(GameData data)
    {
        isJustEnteringGame = true;
        if (MonoSingleton<GameManager>.Instance.isNewGame)
        {
            sfx_Slider.value = 5f;
            bgm_Slider.value = 5f;
            // The dropdown index is the language enum value minus one, the inverse of
            // OnLanguageChange. Assigning it fires that handler when the value differs.
            language_tmp_dropdown.value = (int)MonoSingleton<GameManager>.Instance.localizationMgr.CurrentLanguage - 1;

            // Each auto handler adds one before using its index. Resetting the time index to 0
            // therefore selects entry 1 of timeTimes, or wraps to 0 (off) when the array has fewer
            // than two entries. The scene index advances from whatever it holds. Both calls also
            // play the SettingButton sound.
            _currentTimeTimeIndex = 0;
            OnAutoTimeButtonClick();
            OnAutoSceneButtonClick();
        }
        else
        {
            // Maps a saved volume onto the slider scale: -30 gives 0, 6 gives 10, and 0 gives 300
            // / 36, about 8.33. A changed value fires onValueChanged, so AudioManager receives the
            // slider position.
            sfx_Slider.value = (data.settingData.sfxVolume + 30f) / 36f * 10f;
            bgm_Slider.value = (data.settingData.bgmVolume + 30f) / 36f * 10f;
            language_tmp_dropdown.value = (int)data.settingData.language - 1;
            // Garden timeIndex 1 selects the night sprites; any other value selects day.
            OnChangeTime(data.GardenDataDic[data.currentGarden].timeIndex == 1);

            // Stores one less than the saved index because the click handlers below add one before
            // applying it. Example: a saved autoTimeIndex of 2 becomes 1, and the click makes it 2
            // and applies timeTimes[2]. A saved 0 becomes -1, then 0, which restores the off
            // state.
            _currentTimeTimeIndex = data.settingData.autoTimeIndex - 1;
            _sceneTimeTimeIndex = data.settingData.autoSceneIndex - 1;
            OnAutoTimeButtonClick();
            OnAutoSceneButtonClick();
            toggleWeather.SetSpriteByIndex(data.settingData.enableAllWindowModeCanPlayWeatherEffect ? 1 : 0);
            toggleWhiteNoise.SetSpriteByIndex(data.settingData.enableWhiteNoiseEffect ? 1 : 0);
            // Toggle.isOn only fires its listener when the value changes, so the next line applies
            // the taskbar setting directly for the case where the toggle already matched.
            showtaskbaricontoggle_toggle.isOn = data.settingData.enableTaskbarIcon;
            MonoSingleton<GameManager>.Instance.transparentWindows.SetTaskbarIconEnable(data.settingData.enableTaskbarIcon);
            screenBoundCollider.taskbarInfoOffset = data.settingData.taskbarInfoOffset;
            screenBoundCollider.UpdateCollider();
            stopgenerratemud_toggle.isOn = data.settingData.stopGenerateMud;
            stopscrollscene_toggle.isOn = data.settingData.edgeScrollingEnabled;
            // The loop toggle stands for SingleLoop, and any other saved mode leaves it off. A
            // change fires OnToggleLoopBGM, which saves the mode again.
            loopbgm_toggle.isOn = data.settingData.bgmLoopMode == AudioManager.BgmLoopMode.SingleLoop;
            LogManager.Log("加载任务栏高度:" + data.settingData.taskbarInfoOffset);
            mainCanvasScaler.scaleFactor = data.settingData.canvasScaleFactor;
        }
        isJustEnteringGame = false;
    }

    private void ChangeScene()
    {
        MonoSingleton<Garden>.Instance.ChangeSceneInGarden();
        MonoSingleton<AudioManager>.Instance.PlaySFX("SettingButton");
    }

    private void OnAutoSceneButtonClick()
    {
        // Each click moves one entry on and wraps past the end to 0. Index 0 always means off, so
        // sceneTimes[0] is never applied. With three entries the order is 1, 2, 0, 1, and an empty
        // array always lands on 0.
        _sceneTimeTimeIndex++;
        MonoSingleton<AudioManager>.Instance.PlaySFX("SettingButton");
        if (_sceneTimeTimeIndex >= sceneTimes.Length)
        {
            _sceneTimeTimeIndex = 0;
        }
        if (_sceneTimeTimeIndex == 0)
        {
            MonoSingleton<Garden>.Instance.isAutoSceneOpen = false;
            scenechangetimetext_textmeshprougui.text = "0";
            autochangescenebutton_image.sprite = autoTimeCloseSprite;
            // SpriteState is a struct, so it is copied, changed and assigned back. Changing only
            // the copy would not reach the button.
            SpriteState spriteState = autochangescenebutton_button.spriteState;
            spriteState.pressedSprite = autoTimeClosePressedSprite;
            autochangescenebutton_button.spriteState = spriteState;
        }
        else
        {
            MonoSingleton<Garden>.Instance.isAutoSceneOpen = true;
            // Garden gets the entry multiplied by 60, while the label shows the entry itself in
            // the invariant culture. An entry of 2.5 sets 150 and shows "2.5" in every locale.
            MonoSingleton<Garden>.Instance.autoSceneChangeTime = sceneTimes[_sceneTimeTimeIndex] * 60f;
            scenechangetimetext_textmeshprougui.text = sceneTimes[_sceneTimeTimeIndex].ToString(CultureInfo.InvariantCulture);
            autochangescenebutton_image.sprite = autoTimeOpenSprite;
            SpriteState spriteState = autochangescenebutton_button.spriteState;
            spriteState.pressedSprite = autoTimeOpenPressedSprite;
            autochangescenebutton_button.spriteState = spriteState;
        }
        // The index, not the time value, is saved. OnLoad subtracts one and replays this method to
        // restore it.
        MonoSingleton<SaveManager>.Instance.gameData.settingData.autoSceneIndex = _sceneTimeTimeIndex;
    }

    private void ChangeTime()
    {
        // The day/night sprite is not set here. It follows from Garden raising OnChangeTime, which
        // Awake bound to this page's OnChangeTime.
        MonoSingleton<Garden>.Instance.ChangeTime();
        MonoSingleton<AudioManager>.Instance.PlaySFX("SettingButton");
    }

    private void OnChangeTime(bool isNight)
    {
        // Night returns early after swapping both the shown sprite and the pressed sprite.
        // Otherwise the day pair is applied the same way.
        if (isNight)
        {
            timechangeimage_image.sprite = nightSprite;
            SpriteState spriteState = timechangebutton_button.spriteState;
            spriteState.pressedSprite = nightSpritePressed;
            timechangebutton_button.spriteState = spriteState;
            return;
        }
        timechangeimage_image.sprite = daySprite;
        SpriteState daySpriteState = timechangebutton_button.spriteState;
        daySpriteState.pressedSprite = daySpritePressed;
        timechangebutton_button.spriteState = daySpriteState;
    }

    private void OnAutoTimeButtonClick()
    {
        // Same cycle as OnAutoSceneButtonClick but over timeTimes. It also saves isOpenAutoTime:
        // false when the index lands on 0, true otherwise.
        _currentTimeTimeIndex++;
        MonoSingleton<AudioManager>.Instance.PlaySFX("SettingButton");
        if (_currentTimeTimeIndex >= timeTimes.Length)
        {
            _currentTimeTimeIndex = 0;
        }
        if (_currentTimeTimeIndex == 0)
        {
            MonoSingleton<Garden>.Instance.isAutoTimeOpen = false;
            timechangetimetext_textmeshprougui.text = "0";
            autochangebutton_image.sprite = autoTimeCloseSprite;
            SpriteState spriteState = timechangetimeincreasebutton_button.spriteState;
            spriteState.pressedSprite = autoTimeClosePressedSprite;
            timechangetimeincreasebutton_button.spriteState = spriteState;
            MonoSingleton<SaveManager>.Instance.gameData.settingData.isOpenAutoTime = false;
        }
        else
        {
            MonoSingleton<Garden>.Instance.isAutoTimeOpen = true;
            MonoSingleton<Garden>.Instance.autoTimeChangeTime = timeTimes[_currentTimeTimeIndex] * 60f;
            timechangetimetext_textmeshprougui.text = timeTimes[_currentTimeTimeIndex].ToString(CultureInfo.InvariantCulture);
            autochangebutton_image.sprite = autoTimeOpenSprite;
            SpriteState spriteState = timechangetimeincreasebutton_button.spriteState;
            spriteState.pressedSprite = autoTimeOpenPressedSprite;
            timechangetimeincreasebutton_button.spriteState = spriteState;
            MonoSingleton<SaveManager>.Instance.gameData.settingData.isOpenAutoTime = true;
        }
        MonoSingleton<SaveManager>.Instance.gameData.settingData.autoTimeIndex = _currentTimeTimeIndex;
    }

    private void OnClickPreBgm()
    {
        MonoSingleton<AudioManager>.Instance.PlayPrevBGM(0f);
        MonoSingleton<AudioManager>.Instance.PlaySFX("SettingButton");
    }

    private void OnClickNextBgm()
    {
        MonoSingleton<AudioManager>.Instance.PlayNextBGM(0f);
        MonoSingleton<AudioManager>.Instance.PlaySFX("SettingButton");
    }

    private void OnToggleLoopBGM(bool value)
    {
        if (value)
        {
            MonoSingleton<AudioManager>.Instance.SetBgmLoopMode(AudioManager.BgmLoopMode.SingleLoop);
            loopbgm_image.sprite = loopImageSprite;
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.SetBgmLoopMode(AudioManager.BgmLoopMode.PlaylistLoop);
            loopbgm_image.sprite = unLoopImageSprite;
        }
        // The mode is read back from AudioManager after setting it, so the save holds the mode the
        // manager actually kept.
        MonoSingleton<SaveManager>.Instance.gameData.settingData.bgmLoopMode = MonoSingleton<AudioManager>.Instance.bgmLoopMode;
        MonoSingleton<AudioManager>.Instance.PlaySFX("SettingButton");
    }

    private void ClickButton1()
    {
        cameraController.MagnificationUpPx(2);
        MonoSingleton<AudioManager>.Instance.PlaySFX("SettingButton");
    }

    private void ClickButton2()
    {
        cameraController.MagnificationDownPx(2);
        MonoSingleton<AudioManager>.Instance.PlaySFX("SettingButton");
    }

    private void GetDown()
    {
        // The offset steps by one with no bound in this code. UpdateCollider runs after each
        // change so the collider uses the new value, and the result is saved for OnLoad to
        // restore.
        screenBoundCollider.taskbarInfoOffset--;
        screenBoundCollider.UpdateCollider();
        MonoSingleton<AudioManager>.Instance.PlaySFX("SettingButton");
        MonoSingleton<SaveManager>.Instance.gameData.settingData.taskbarInfoOffset = screenBoundCollider.taskbarInfoOffset;
    }

    private void RiseUp()
    {
        screenBoundCollider.taskbarInfoOffset++;
        screenBoundCollider.UpdateCollider();
        MonoSingleton<AudioManager>.Instance.PlaySFX("SettingButton");
        MonoSingleton<SaveManager>.Instance.gameData.settingData.taskbarInfoOffset = screenBoundCollider.taskbarInfoOffset;
    }

    private void ResetHeight()
    {
        // Reset sets the offset to 0 and follows the same update-then-save order as RiseUp and
        // GetDown.
        screenBoundCollider.taskbarInfoOffset = 0;
        screenBoundCollider.UpdateCollider();
        MonoSingleton<AudioManager>.Instance.PlaySFX("SettingButton");
        MonoSingleton<SaveManager>.Instance.gameData.settingData.taskbarInfoOffset = screenBoundCollider.taskbarInfoOffset;
    }

    private void FullScreenWallPaper()
    {
        MonoSingleton<WindowController>.Instance.SetFullScreen();
        MonoSingleton<AudioManager>.Instance.PlaySFX("WallPaper");
    }
    private void DeskTopWallPaper()
    {
        MonoSingleton<WindowController>.Instance.SetWallPaper();
        MonoSingleton<AudioManager>.Instance.PlaySFX("WallPaper");
        // The wallpaper tip shows only while the saved flag is false. The flag is set right after,
        // so the tip appears once per save data.
        if (!MonoSingleton<SaveManager>.Instance.gameData.settingData.isShowedWallpaperTips)
        {
            MonoSingleton<Tips>.Instance.ShowTip(MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization(12));
            MonoSingleton<SaveManager>.Instance.gameData.settingData.isShowedWallpaperTips = true;
        }
    }

    private void Top(bool isTop)
    {
        // Sends the toggle state to GameManager, while OnTopChanged copies GameManager's state
        // back to the toggle. Setting isOn fires onValueChanged when it differs, so a change
        // raised by GameManager also runs this method and plays the sound.
        MonoSingleton<GameManager>.Instance.Top(isTop);
        MonoSingleton<AudioManager>.Instance.PlaySFX("Top");
    }

    private void OnTopChanged(bool isTop)
    {
        ontop_toggle.isOn = isTop;
    }

    private void SetupDisplayDropdown()
    {
        // Rebuilds the list with one entry per element of Display.displays, labelled from 1. Two
        // displays give "Display 1" and "Display 2", and option index 0 stands for the first.
        changedisplay_tmp_dropdown.ClearOptions();
        print("显示器数量:" + Display.displays.Length);

        for (int i = 0; i < Display.displays.Length; i++)
        {
            changedisplay_tmp_dropdown.options.Add(new TMP_Dropdown.OptionData(string.Format("Display {0}", i + 1)));
        }

        changedisplay_tmp_dropdown.onValueChanged.AddListener(OnDisplayChanged);
    }

    private void OnDisplayChanged(int index)
    {
        StartCoroutine(ChangeDisplay(index));
        MonoSingleton<AudioManager>.Instance.PlaySFX("SettingButton");
    }

    private System.Collections.IEnumerator ChangeDisplay(int index)
    {
        // Rejects indices outside Display.displays before any state changes, so
        // _currentDisplayIndex and the window stay as they were.
        if (index < 0 || index >= Display.displays.Length)
        {
            Debug.LogError(string.Format("Invalid display index: {0}", index));
            yield break;
        }

        _currentDisplayIndex = index;
        DisplayChange.MoveWindowToDisplayCenter(index);
        // When reached from OnDisplayChanged, the dropdown already holds this index, so the
        // assignment does not fire onValueChanged again. RefreshShownValue updates the caption.
        changedisplay_tmp_dropdown.value = _currentDisplayIndex;
        changedisplay_tmp_dropdown.RefreshShownValue();

        Debug.Log(string.Format("Switched to Display {0}", _currentDisplayIndex + 1));

        // Waits one frame so the steps below run after the window move.
        yield return null;

        MonoSingleton<GameManager>.Instance.Top(true);

        // The camera coroutine is started on this page's MonoBehaviour, so it runs only while this
        // object stays active.
        StartCoroutine(cameraController.ReSetMagnificationPx());

        // Subscribers receive the zero-based display index. With none attached, the
        // null-conditional call does nothing.
        OnChangeDisplay?.Invoke(index);
    }

    public static event Action<int> OnChangeDisplay;

    private void OnLanguageChange(int index)
    {
        // Option index 0 maps to enum value 1, matching the minus-one mapping in OnLoad.
        MonoSingleton<GameManager>.Instance.localizationMgr.SetCurrentLanguage((LocalizationManager.ELanguageType)(index + 1));
        MonoSingleton<AudioManager>.Instance.PlaySFX("SettingButton");
    }

    private void ShowCredits()
    {
        creditsList.gameObject.SetActive(true);
        MonoSingleton<WoodBox>.Instance.CloseBox();//打开致谢界面时关闭盒子
    }

    private Button changescenebutton_button;
    private Button quit_button;
    private Button quit_and_save_button;
    private ToggleButtonImage toggleWeather;
    private ToggleButtonImage toggleWhiteNoise;
    private Toggle showtaskbaricontoggle_toggle;
    private Toggle stopgenerratemud_toggle;
    private Toggle stopscrollscene_toggle;
    /// <summary>
    /// The scale buttons move this by one and stop at 4 going up and 1 going down. OnLoad restores
    /// the saved factor as it is.
    /// </summary>
    [SerializeField] private UnityEngine.UI.CanvasScaler mainCanvasScaler;
    private Image autochangescenebutton_image;
    private Button autochangescenebutton_button;
    private TextMeshProUGUI scenechangetimetext_textmeshprougui;
    /// <summary>
    /// Position in sceneTimes, saved as autoSceneIndex; 0 means automatic scene change is off.
    /// </summary>
    private int _sceneTimeTimeIndex = 0;
    /// <summary>
    /// Entry 0 is never applied because index 0 means off. The other entries are shown as text and
    /// multiplied by 60 before reaching Garden.
    /// </summary>
    public float[] sceneTimes;
    public Sprite daySprite;
    public Sprite daySpritePressed;
    public Sprite nightSprite;
    public Sprite nightSpritePressed;
    private Button timechangebutton_button;
    private Image timechangeimage_image;
    /// <summary>
    /// These four sprites are shared by both auto buttons and mark on and off for scene changes and
    /// time changes alike.
    /// </summary>
    [Header("自动切换时间设置")]
    public Sprite autoTimeOpenSprite;
    public Sprite autoTimeOpenPressedSprite;
    public Sprite autoTimeCloseSprite;
    public Sprite autoTimeClosePressedSprite;
    private Image autochangebutton_image;
    /// <summary>
    /// Position in timeTimes, saved as autoTimeIndex; 0 means automatic time change is off.
    /// </summary>
    private int _currentTimeTimeIndex = 0;
    /// <summary>
    /// Same layout as sceneTimes: entry 0 is unused, and the rest are shown and multiplied by 60
    /// for Garden.
    /// </summary>
    public float[] timeTimes;
    private Button timechangetimeincreasebutton_button;
    private TextMeshProUGUI timechangetimetext_textmeshprougui;
    private Slider sfx_Slider;
    private Slider bgm_Slider;
    private Button prevbgm_button;
    private Toggle loopbgm_toggle;
    private Button nextbgm_button;
    private Image loopbgm_image;
    public Sprite loopImageSprite;
    public Sprite unLoopImageSprite;
    private Button button1_button;
    private Button button2_button;
    private Button up_button;
    private Button down_button;
    private Button reset_button;
    private Button desktopwallpaperbutton_button;
    private Button wallpaperbutton_button;
    private Toggle ontop_toggle;
    private TMP_Dropdown changedisplay_tmp_dropdown;
    private TMP_Dropdown language_tmp_dropdown;
    private Button developmentbutton_button;
}
