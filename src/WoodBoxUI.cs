/*
 * Runs a button panel that follows the wood box on screen and toggles window-on-top, mute,
 * borderless wallpaper, water and camera zoom. Awake subscribes to the load, top, mute and
 * wallpaper events, wires the buttons, then hides the panel. The click handlers only call the
 * managers. Sprite swaps happen only in the event handlers, so the icons follow the reported state
 * and not the clicks. While ShowWoodBoxUI(true) holds, Update moves the panel every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class WoodBoxUI : MonoBehaviour
{
    private bool _isShowing = false;

    public CameraController cameraController;

    [SerializeField] private Water water;

    [SerializeField] private Vector3 offset;

    [SerializeField] private Button topButton;
    [SerializeField] private Button muteButton;
    [SerializeField] private Button backGroundButton;
    [SerializeField] private Button waterButton;
    [SerializeField] private Button scaleBigButton;
    [SerializeField] private Button scaleSmallButton;
    [SerializeField] private Button minSizeButton;
    [SerializeField] private Sprite nonTopSprite;
    [SerializeField] private Sprite nonTopPressSprite;

    [SerializeField] private Sprite topSprite;
    [SerializeField] private Sprite topPressSprite;
    [SerializeField] private Sprite unMuteSprite;
    [SerializeField] private Sprite unMutePressSprite;
    [SerializeField] private Sprite muteSprite;
    [SerializeField] private Sprite mutePressSprite;
    [SerializeField] private Sprite unWallpaperSprite;
    [SerializeField] private Sprite unWallpaperPressedSprite;
    [SerializeField] private Sprite wallpaperSprite;
    [SerializeField] private Sprite wallpaperPressSprite;

    private void Awake()
    {
        // Subscribing here, before the object deactivates itself below, lets the panel receive
        // these events while it is hidden.
        MonoSingleton<SaveManager>.Instance.OnDataLoaded += OnLoaded;
        MonoSingleton<GameManager>.Instance.OnTopChanged += OnTopChange;
        MonoSingleton<AudioManager>.Instance.OnMute += OnMuteChange;
        MonoSingleton<WindowController>.Instance.OnChangeWallPaper += OnFullScreenChange;

        topButton.onClick.AddListener(Top);
        muteButton.onClick.AddListener(MuteVoice);
        backGroundButton.onClick.AddListener(FullScreen);
        waterButton.onClick.AddListener(OnClickWaterButton);
        scaleBigButton.onClick.AddListener(ScaleBigGame);
        scaleSmallButton.onClick.AddListener(ScaleSmallGame);
        minSizeButton.onClick.AddListener(WindowsFunc.HideWindow);
        // The panel starts inactive and must be activated elsewhere. ShowWoodBoxUI only decides
        // whether it follows the box.
        gameObject.SetActive(false);
    }

    private void OnLoaded(GameData data)
    {
        // Applies the saved settings to the sprites only, without calling the managers.
        OnTopChange(data.settingData.isTop);
        OnMuteChange(data.settingData.isMute);
    }

    private void Update()
    {
        if (!_isShowing)
        {
            return;
        }

        // The position is the box's screen point plus the offset scaled by twice the pixel scale.
        // For example, offset (0, 40, 0) at scale 1.5 places the panel 120 units above the box.
        transform.position = MonoSingleton<GameManager>.Instance.mainCamera
            .WorldToScreenPoint(MonoSingleton<WoodBox>.Instance.transform.position) +
            offset * CameraController.currentPxScale * 2;
    }

    public void ShowWoodBoxUI(bool show)
    {
        _isShowing = show;
    }

    private void Top()
    {
        // Reads the current top state from the window wrapper and requests the opposite.
        if (MonoSingleton<GameManager>.Instance.transparentWindows.isGameTop)
        {
            MonoSingleton<GameManager>.Instance.Top(false);
            return;
        }

        MonoSingleton<GameManager>.Instance.Top(true);
    }

    private void OnTopChange(bool isTop)
    {
        // SpriteState is a struct, so it must be copied out, changed and assigned back for the
        // pressed sprite to take effect.
        if (isTop)
        {
            topButton.image.sprite = topSprite;
            SpriteState state = topButton.spriteState;
            state.pressedSprite = topPressSprite;
            topButton.spriteState = state;
            return;
        }

        topButton.image.sprite = nonTopSprite;
        SpriteState nonTopState = topButton.spriteState;
        nonTopState.pressedSprite = nonTopPressSprite;
        topButton.spriteState = nonTopState;
    }

    private void MuteVoice()
    {
        // Unmuting sets the master volume from the white-noise UI's value. Muting passes the value
        // of GetMasterVolume back into SetMasterVolume.
        if (MonoSingleton<AudioManager>.Instance.isMute)
        {
            MonoSingleton<AudioManager>.Instance.Mute(false);
            MonoSingleton<WhiteNoiseManager>.Instance.SetMasterVolume(
                MonoSingleton<WhiteNoiseManager>.Instance.whiteNoiseUIController.GetUIMasterVolume());
            return;
        }

        MonoSingleton<AudioManager>.Instance.Mute(true);
        MonoSingleton<WhiteNoiseManager>.Instance.SetMasterVolume(MonoSingleton<WhiteNoiseManager>.Instance
            .GetMasterVolume());
    }

    private void OnMuteChange(bool isMute)
    {
        if (isMute)
        {
            muteButton.image.sprite = muteSprite;
            SpriteState state = topButton.spriteState;
            state.pressedSprite = mutePressSprite;
            muteButton.spriteState = state;
            return;
        }

        muteButton.image.sprite = unMuteSprite;
        SpriteState unMuteState = topButton.spriteState;
        unMuteState.pressedSprite = unMutePressSprite;
        muteButton.spriteState = unMuteState;
    }

    private void FullScreen()
    {
        MonoSingleton<WindowController>.Instance.SetFullScreen();
    }

    private void OnFullScreenChange(WallPaperType wallPaperType)
    {
        // Only BorderlessFullScreen gets the wallpaper sprites, and every other type shows the
        // unwallpaper pair.
        if (wallPaperType == WallPaperType.BorderlessFullScreen)
        {
            backGroundButton.image.sprite = wallpaperSprite;
            SpriteState state = topButton.spriteState;
            state.pressedSprite = wallpaperPressSprite;
            backGroundButton.spriteState = state;
            return;
        }

        backGroundButton.image.sprite = unWallpaperSprite;
        SpriteState unWallpaperState = topButton.spriteState;
        unWallpaperState.pressedSprite = unWallpaperPressedSprite;
        backGroundButton.spriteState = unWallpaperState;
    }

    private void OnClickWaterButton()
    {
        // Opens the water view first, then closes the box.
        water.ShowWater();
        MonoSingleton<WoodBox>.Instance.CloseBox();
    }

    private void ScaleSmallGame()
    {
        // The small-scale button calls MagnificationUpPx and the big-scale button calls
        // MagnificationDownPx, each passing 2.
        cameraController.MagnificationUpPx(2);
    }

    private void ScaleBigGame()
    {
        cameraController.MagnificationDownPx(2);
    }
}
