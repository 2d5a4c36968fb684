/*
 * Runs a draggable panel that switches three weather types (rain, leaf, snow) and two scene
 * effects (firefly, Tyndall) on and off, and shows their state by swapping sprites on toggle
 * buttons. Weather buttons call the WeatherEffectController singleton and then redraw the whole
 * panel through RefreshUI, which reads every weather value back from that controller. Firefly and
 * Tyndall buttons go through the Garden singleton's SceneEffectController and its smooth play and
 * close routines. For these two effects the panel keeps local playing flags, set at click time and
 * kept while a transitioning flag is true, then re-read from the controller once the fade ends.
 * Init wires the buttons and subscribes to the controllers' start and stop events, and the refresh
 * methods use the fields it fills, so it has to run before any of them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Weather UI Controller handling weather control interactions
/// </summary>
public class WeatherUIController : MonoBehaviour,IBeginDragHandler, IDragHandler
{
    #region Properties
    
    /// <summary>
    /// Rain control UI component
    /// </summary>
    public Z.UI.UIReferenceComponent rain_ui;

    /// <summary>
    /// Leaf control UI component
    /// </summary>
    public Z.UI.UIReferenceComponent leaf_ui;

    /// <summary>
    /// Snow control UI component
    /// </summary>
    public Z.UI.UIReferenceComponent snow_ui;

    // Firefly Button
    public Button FireFlyBtn;
    public Button FireFlyOnceBtn;
    public Button FireFlyStartAndStopBtn;

    // Tyndall Button
    public Button TyndallEffectBtn;
    public Button TyndallEffectOnceBtn;
    public Button TyndallEffectStartAndStopBtn;

    #region Rain UI
    /// <summary>
    /// Rain, leaf and snow share one layout, so each has the same six members: a random-count
    /// toggle, a percentage label, an icon toggle, a once toggle, a start/stop toggle and a slider.
    /// All are looked up by name in InitializeUIComponents.
    /// </summary>
    private ToggleButtonImage rain_randomvaluebutton_button_toggle;
    private TextMeshProUGUI rain_text_textmeshprougui;
    #endregion

    #region Leaf UI
    private ToggleButtonImage leaf_randomvaluebutton_button_toggle;
    private TextMeshProUGUI leaf_text_textmeshprougui;
    #endregion

    #region Snow UI
    private ToggleButtonImage snow_randomvaluebutton_button_toggle;
    private TextMeshProUGUI snow_text_textmeshprougui;
    #endregion

    #region Rain UI
    /// <summary>
    /// On every toggle, sprite index 1 means on and 0 means off; RefreshUI picks the index from the
    /// weather controller's state.
    /// </summary>
    private ToggleButtonImage rain_icon_button_toggle;
    private ToggleButtonImage rain_oncebutton_button_toggle;
    private ToggleButtonImage rain_startandstopbutton_button_toggle;
    private Slider rain_slider_slider;
    #endregion

    #region Leaf UI
    private ToggleButtonImage leaf_icon_button_toggle;
    private ToggleButtonImage leaf_oncebutton_button_toggle;
    private ToggleButtonImage leaf_startandstopbutton_button_toggle;
    private Slider leaf_slider_slider;
    #endregion

    #region Snow UI
    private ToggleButtonImage snow_icon_button_toggle;
    private ToggleButtonImage snow_oncebutton_button_toggle;
    private ToggleButtonImage snow_startandstopbutton_button_toggle;
    private Slider snow_slider_slider;
    #endregion

    #region Firefly & Tyndall UI
    /// <summary>
    /// Cached in Awake from the inspector-assigned buttons, not looked up by name like the weather
    /// controls.
    /// </summary>
    private ToggleButtonImage fireFly_icon_button_button_toggle;
    private ToggleButtonImage fireFly_oncebutton_button_toggle;
    private ToggleButtonImage fireFly_startandstopbutton_button_toggle;

    private ToggleButtonImage tyndall_icon_button_button_toggle;
    private ToggleButtonImage tyndall_oncebutton_button_toggle;
    private ToggleButtonImage tyndall_startandstopbutton_button_toggle;
    #endregion

    /// <summary>
    /// Position of the pointer relative to the panel, captured when a drag starts so that the panel
    /// keeps its grip point instead of jumping its pivot under the cursor.
    /// </summary>
    private RectTransform _rectTransform;
    private Vector3 _pointerOffset;

    /// <summary>
    /// Only RefreshUI loads the enabled flags from the controller, so until it has run they start
    /// false; the first icon click then sends true.
    /// </summary>
    private bool isFireflyEnabled; // 萤火虫是否启用
    private bool isTyndallEnabled;  // 光效是否启用
    private bool isTyndallPlaying; // 光效是否正在播放
    private bool isFireflyPlaying; // 萤火虫是否正在播放

    /// <summary>
    /// While a transitioning flag is true, the refresh methods keep the local playing flag instead
    /// of reading the live state, so a button lit at click time stays lit during the fade.
    /// </summary>
    private bool isFireflyTransitioning; // 萤火虫是否在过渡中
    private bool isTyndallTransitioning; // 光效是否在过渡中

    /// <summary>
    /// Caches the RectTransform for dragging and the firefly and Tyndall toggles, then hides the
    /// panel until other code shows it.
    /// </summary>
    private void Awake(){
        _rectTransform = GetComponent<RectTransform>();
        fireFly_icon_button_button_toggle = FireFlyBtn.GetComponent<ToggleButtonImage>();
        fireFly_oncebutton_button_toggle = FireFlyOnceBtn.GetComponent<ToggleButtonImage>();
        fireFly_startandstopbutton_button_toggle = FireFlyStartAndStopBtn.GetComponent<ToggleButtonImage>();

        tyndall_icon_button_button_toggle = TyndallEffectBtn.GetComponent<ToggleButtonImage>();
        tyndall_oncebutton_button_toggle = TyndallEffectOnceBtn.GetComponent<ToggleButtonImage>();
        tyndall_startandstopbutton_button_toggle = TyndallEffectStartAndStopBtn.GetComponent<ToggleButtonImage>();

        gameObject.SetActive(false); //默认隐藏
    }

    /// <summary>
    /// Initialize the Weather UI Controller
    /// </summary>
    /// <param name="weatherEffectController">Weather effect controller instance</param>
    public void Init(WeatherEffectController weatherEffectController)
    {
        // Must come first: RefreshUI, which the events subscribed below can trigger, writes to the
        // fields this fills.
        InitializeUIComponents();
        weatherEffectController.OnRandomWeatherStart += RefreshUI;
        weatherEffectController.OnWeatherStop += OnWeatherStop;
        MonoSingleton<Garden>.Instance.SceneEffectController.OnEffectPlayStart += OnEffectPlayStart;
        MonoSingleton<Garden>.Instance.SceneEffectController.OnEffectPlayEnd += OnEffectPlayEnd;
        
        // Loads the current playing state so that a panel opened while an effect already runs
        // shows the right sprites straight away.
        isFireflyPlaying = MonoSingleton<Garden>.Instance.SceneEffectController.isEffectPlaying(EffectEnum.Firefly);
        isTyndallPlaying = MonoSingleton<Garden>.Instance.SceneEffectController.isEffectPlaying(EffectEnum.Tyndall);

        RefreshFireflyUI();
        RefreshTyndallUI();
    }

    /// <summary>
    /// The stopped weather type is ignored because RefreshUI redraws all three weather rows anyway.
    /// </summary>
    private void OnWeatherStop(EffectEnum weather)
    {
        RefreshUI();
    }

    /// <summary>
    /// Same shape as OnEffectPlayEnd: for the effect that changed, re-read its playing state,
    /// redraw its three toggles, then persist the controller's state.
    /// </summary>
    private void OnEffectPlayStart(EffectEnum effectEnum)
    {
        // Both the start and end events of the light beam clear its transition flag. The event
        // itself means the fade has finished, so the local playing flags below can take the
        // controller's live state again.
        if (effectEnum == EffectEnum.Tyndall) isTyndallTransitioning = false; //重置过渡状态
        if (effectEnum == EffectEnum.Firefly)
        {
            isFireflyPlaying = MonoSingleton<Garden>.Instance.SceneEffectController.isEffectPlaying(EffectEnum.Firefly);
            RefreshFireflyUI();
        }else if (effectEnum == EffectEnum.Tyndall)
        {

            isTyndallPlaying = MonoSingleton<Garden>.Instance.SceneEffectController.isEffectPlaying(EffectEnum.Tyndall);
            RefreshTyndallUI();
        }
        // Runs for every effect type reported, including ones this panel does not show.
        MonoSingleton<Garden>.Instance.SceneEffectController.OnSave();

    }

    /// <summary>
    /// Firefly's transitioning flag is not cleared here; its coroutines clear it themselves once
    /// the fade finishes.
    /// </summary>
    private void OnEffectPlayEnd(EffectEnum effectEnum)
    {
        if (effectEnum == EffectEnum.Tyndall) isTyndallTransitioning = false; //重置过渡状态
        if (effectEnum == EffectEnum.Firefly)
        {
            isFireflyPlaying = MonoSingleton<Garden>.Instance.SceneEffectController.isEffectPlaying(EffectEnum.Firefly);
            RefreshFireflyUI();
        }
        else if (effectEnum == EffectEnum.Tyndall)
        {
            isTyndallPlaying = MonoSingleton<Garden>.Instance.SceneEffectController.isEffectPlaying(EffectEnum.Tyndall);
            RefreshTyndallUI();
        }
        MonoSingleton<Garden>.Instance.SceneEffectController.OnSave();
    }
    
    /// <summary>
    /// 初始化UI组件和事件监听
    /// </summary>
    private void InitializeUIComponents()
    {
        // Rain UI initialization
        var rain_icon_button = rain_ui.GetUI<Button>("Rain_Icon_Button");
        // Each lookup name has to match a child registered in the UIReferenceComponent; the
        // toggles are read from the same GameObject as the button.
        rain_icon_button.onClick.AddListener(OnRainIconBtnClick);
        rain_icon_button_toggle = rain_icon_button.GetComponent<ToggleButtonImage>();

        var rain_onceButton_button = rain_ui.GetUI<Button>("Rain_OnceButton_Button");
        rain_onceButton_button.onClick.AddListener(OnRainOnceBtnClick);
        rain_oncebutton_button_toggle = rain_onceButton_button.GetComponent<ToggleButtonImage>();

        var rain_startAndStopButton_button = rain_ui.GetUI<Button>("Rain_StartAndStopButton_Button");
        rain_startAndStopButton_button.onClick.AddListener(OnRainStartAndStopBtnClick);
        rain_startandstopbutton_button_toggle = rain_startAndStopButton_button.GetComponent<ToggleButtonImage>();

        // The slider's listener fires on user drags; RefreshUI sets its value with
        // SetValueWithoutNotify, so redraws do not loop back here.
        rain_slider_slider = rain_ui.GetUI<Slider>("Rain_Slider_Slider");
        rain_slider_slider.onValueChanged.AddListener(OnRainSliderValueChange);

        var rain_randomValueButton_button = rain_ui.GetUI<Button>("Rain_RandomValueButton_Button");
        rain_randomValueButton_button.onClick.AddListener(OnRainRandomValueBtnClick);
        rain_randomvaluebutton_button_toggle = rain_randomValueButton_button.GetComponent<ToggleButtonImage>();

        rain_text_textmeshprougui = rain_ui.GetUI<TextMeshProUGUI>("Rain_Text_TextMeshProUGUI");

        // Leaf UI initialization
        var leaf_icon_button = leaf_ui.GetUI<Button>("Leaf_Icon_Button");
        leaf_icon_button.onClick.AddListener(OnLeafIconBtnClick);
        leaf_icon_button_toggle = leaf_icon_button.GetComponent<ToggleButtonImage>();

        var leaf_onceButton_button = leaf_ui.GetUI<Button>("Leaf_OnceButton_Button");
        leaf_onceButton_button.onClick.AddListener(OnLeafOnceBtnClick);
        leaf_oncebutton_button_toggle = leaf_onceButton_button.GetComponent<ToggleButtonImage>();

        var leaf_startAndStopButton_button = leaf_ui.GetUI<Button>("Leaf_StartAndStopButton_Button");
        leaf_startAndStopButton_button.onClick.AddListener(OnLeafStartAndStopBtnClick);
        leaf_startandstopbutton_button_toggle = leaf_startAndStopButton_button.GetComponent<ToggleButtonImage>();

        leaf_slider_slider = leaf_ui.GetUI<Slider>("Leaf_Slider_Slider");
        leaf_slider_slider.onValueChanged.AddListener(OnLeafSliderValueChange);

        var leaf_randomValueButton_button = leaf_ui.GetUI<Button>("Leaf_RandomValueButton_Button");
        leaf_randomValueButton_button.onClick.AddListener(OnLeafRandomValueBtnClick);
        leaf_randomvaluebutton_button_toggle = leaf_randomValueButton_button.GetComponent<ToggleButtonImage>();

        leaf_text_textmeshprougui = leaf_ui.GetUI<TextMeshProUGUI>("Leaf_Text_TextMeshProUGUI");

        // Snow UI initialization
        var snow_icon_button = snow_ui.GetUI<Button>("Snow_Icon_Button");
        snow_icon_button.onClick.AddListener(OnSnowIconBtnClick);
        snow_icon_button_toggle = snow_icon_button.GetComponent<ToggleButtonImage>();

        var snow_onceButton_button = snow_ui.GetUI<Button>("Snow_OnceButton_Button");
        snow_onceButton_button.onClick.AddListener(OnSnowOnceBtnClick);
        snow_oncebutton_button_toggle = snow_onceButton_button.GetComponent<ToggleButtonImage>();

        var snow_startAndStopButton_button = snow_ui.GetUI<Button>("Snow_StartAndStopButton_Button");
        snow_startAndStopButton_button.onClick.AddListener(OnSnowStartAndStopBtnClick);
        snow_startandstopbutton_button_toggle = snow_startAndStopButton_button.GetComponent<ToggleButtonImage>();

        snow_slider_slider = snow_ui.GetUI<Slider>("Snow_Slider_Slider");
        snow_slider_slider.onValueChanged.AddListener(OnSnowSliderValueChange);

        var snow_randomValueButton_button = snow_ui.GetUI<Button>("Snow_RandomValueButton_Button");
        snow_randomValueButton_button.onClick.AddListener(OnSnowRandomValueBtnClick);
        snow_randomvaluebutton_button_toggle = snow_randomValueButton_button.GetComponent<ToggleButtonImage>();

        snow_text_textmeshprougui = snow_ui.GetUI<TextMeshProUGUI>("Snow_Text_TextMeshProUGUI");

        // Firefly and Tyndall handlers are bound to the public buttons, with no name lookup.
        FireFlyBtn.onClick.AddListener(OnFireFlyBtnClick);
        FireFlyOnceBtn.onClick.AddListener(OnFireFlyOnceBtnClick);
        FireFlyStartAndStopBtn.onClick.AddListener(OnFireFlyStartAndStopBtnClick);

        TyndallEffectBtn.onClick.AddListener(OnTyndallEffectBtnClick);
        TyndallEffectOnceBtn.onClick.AddListener(OnTyndallEffectOnceBtnClick);
        TyndallEffectStartAndStopBtn.onClick.AddListener(OnTyndallEffectStartAndStopBtnClick);
    }

    /// <summary>
    /// Flips the Tyndall effect between continuous play and off. It does nothing while the effect
    /// is disabled, so the enable toggle has to be on first.
    /// </summary>
    private void OnTyndallEffectStartAndStopBtnClick()
    {
        if (!MonoSingleton<Garden>.Instance.SceneEffectController.IsEffectEnabled(EffectEnum.Tyndall))
        {
            return;
        }

        // The new mode is the inverse of the stored one; for example a stored false becomes true,
        // which starts playback below.
        bool _isContinuous = !MonoSingleton<Garden>.Instance.SceneEffectController.IsEffectContinuous(EffectEnum.Tyndall);
        MonoSingleton<Garden>.Instance.SceneEffectController.SetEffectContinuous(EffectEnum.Tyndall, _isContinuous, true);

        // The playing flag is set at once, before any fade ends. This sticks because both branches
        // set isTyndallTransitioning before RefreshTyndallUI runs: Unity's StartCoroutine executes
        // the coroutine body up to its first yield straight away.
        if (_isContinuous)
        {
            PlayTyndallEffectSmooth();
            isTyndallPlaying = true;
        }
        else
        {
            StartCoroutine(CloseTyndallEffectSmooth());
            isTyndallPlaying = false;
        }
        RefreshTyndallUI();
    }

    /// <summary>
    /// 平滑播放光效
    /// </summary>
    private void PlayTyndallEffectSmooth()
    {
        isTyndallTransitioning = true;
        // The playing side is not awaited here, so the transitioning flag stays true until the
        // controller raises its start or end event for Tyndall.
        MonoSingleton<Garden>.Instance.PlayEffectByEnumSmoothCorotine(EffectEnum.Tyndall);
    }

    /// <summary>
    /// 平滑关闭光效 - 确保关闭所有效果组件
    /// </summary>
    private IEnumerator CloseTyndallEffectSmooth()
    {
        isTyndallTransitioning = true;
        // Waits for the Garden close routine to finish before clearing the flag; if the panel is
        // disabled first, this coroutine stops and OnDisable clears the flag.
        yield return StartCoroutine(MonoSingleton<Garden>.Instance.CloseEffectByEnumSmooth(EffectEnum.Tyndall));
        isTyndallTransitioning = false;
    }

    /// <summary>
    /// Three cases, based on the local playing flag and the stored mode: playing continuously
    /// switches to one-shot and replays, playing one-shot closes, and not playing starts a one-shot
    /// play.
    /// </summary>
    private void OnTyndallEffectOnceBtnClick()
    {
        if (!MonoSingleton<Garden>.Instance.SceneEffectController.IsEffectEnabled(EffectEnum.Tyndall))
        {
            return;
        }

        bool _isContinuous = MonoSingleton<Garden>.Instance.SceneEffectController.IsEffectContinuous(EffectEnum.Tyndall);

        // Relies on the local flag rather than asking the controller, so during a fade the
        // decision follows the last click.
        if (isTyndallPlaying)
        {
            // For example, if Tyndall is running in continuous mode, a click here drops continuous
            // mode and plays it again smoothly, leaving the once toggle lit instead of the
            // start/stop one.
            if (_isContinuous)
            {
                MonoSingleton<Garden>.Instance.SceneEffectController.SetEffectContinuous(EffectEnum.Tyndall, false, true);
                PlayTyndallEffectSmooth();
                isTyndallPlaying = true;
            }
            else
            {
                StartCoroutine(CloseTyndallEffectSmooth());
                isTyndallPlaying = false;
            }
        }
        else
        {
            // Playback starts before the mode is set to one-shot; the refresh below reads the mode
            // after both steps.
            PlayTyndallEffectSmooth();
            MonoSingleton<Garden>.Instance.SceneEffectController.SetEffectContinuous(EffectEnum.Tyndall, false, true);
            isTyndallPlaying = true;
        }
        RefreshTyndallUI();
    }

    /// <summary>
    /// Firefly version of the Tyndall start/stop toggle; the difference is that both firefly fades
    /// run as coroutines that save when they complete.
    /// </summary>
    private void OnFireFlyStartAndStopBtnClick()
    {
        if (!MonoSingleton<Garden>.Instance.SceneEffectController.IsEffectEnabled(EffectEnum.Firefly))
        {
            return;
        }

        bool _isContinuous = !MonoSingleton<Garden>.Instance.SceneEffectController.IsEffectContinuous(EffectEnum.Firefly);
        MonoSingleton<Garden>.Instance.SceneEffectController.SetEffectContinuous(EffectEnum.Firefly, _isContinuous, true);

        if (_isContinuous)
        {
            // The 1.0f is the duration handed to the Garden play routine.
            StartCoroutine(PlayFireflyEffectSmooth(1.0f));
            isFireflyPlaying = true;
        }
        else
        {
            StartCoroutine(CloseFireflyEffectSmooth());
            isFireflyPlaying = false;
        }
        RefreshFireflyUI();
    }


    /// <summary>
    /// 平滑播放萤火虫效果
    /// </summary>
    private IEnumerator PlayFireflyEffectSmooth(float duration)
    {
        // Set before the first yield, so it is already true when the click handler calls
        // RefreshFireflyUI.
        isFireflyTransitioning = true;
        yield return StartCoroutine(MonoSingleton<Garden>.Instance.PlayEffectByEnumSmooth(EffectEnum.Firefly, duration));
        isFireflyTransitioning = false;
        // Persists only after the fade completes; a fade cut off by disabling the panel is saved
        // in OnDisable instead.
        MonoSingleton<Garden>.Instance.SceneEffectController.OnSave();
    }


    /// <summary>
    /// 平滑关闭萤火虫效果
    /// </summary>
    private IEnumerator CloseFireflyEffectSmooth()
    {
        isFireflyTransitioning = true;
        yield return StartCoroutine(MonoSingleton<Garden>.Instance.CloseEffectByEnumSmooth(EffectEnum.Firefly));
        isFireflyTransitioning = false;
        MonoSingleton<Garden>.Instance.SceneEffectController.OnSave();
    }

    /// <summary>
    /// Same three-way logic as the Tyndall once button: continuous switches to one-shot and
    /// replays, one-shot closes, idle plays once.
    /// </summary>
    private void OnFireFlyOnceBtnClick()
    {
        if (!MonoSingleton<Garden>.Instance.SceneEffectController.IsEffectEnabled(EffectEnum.Firefly))
        {
            return;
        }

        bool _isContinuous = MonoSingleton<Garden>.Instance.SceneEffectController.IsEffectContinuous(EffectEnum.Firefly);

        // Uses the local flag, which RefreshFireflyUI overwrites from live state only when no fade
        // is in progress.
        if (isFireflyPlaying)
        {
            if (_isContinuous)
            {
                MonoSingleton<Garden>.Instance.SceneEffectController.SetEffectContinuous(EffectEnum.Firefly, false, true);
                StartCoroutine(PlayFireflyEffectSmooth(1.0f));
                isFireflyPlaying = true;
            }
            else
            {
                StartCoroutine(CloseFireflyEffectSmooth());
                isFireflyPlaying = false;
            }
        }
        else
        {
            StartCoroutine(PlayFireflyEffectSmooth(1.0f));
            MonoSingleton<Garden>.Instance.SceneEffectController.SetEffectContinuous(EffectEnum.Firefly, false, true);
            isFireflyPlaying = true;
        }
        RefreshFireflyUI();
    }

    /// <summary>
    /// Toggles whether Tyndall may play at all. Enabling does not start playback; disabling fades
    /// out anything that is playing and clears the playing flag.
    /// </summary>
    private void OnTyndallEffectBtnClick()
    {
        // The local flag is the source of the new value, so it has to match the controller;
        // RefreshUI keeps them in step.
        isTyndallEnabled = !isTyndallEnabled;
        MonoSingleton<Garden>.Instance.SceneEffectController.SetEffectEnabled(EffectEnum.Tyndall, isTyndallEnabled, true);

        // 如果禁用光效，确保正在播放的光效被平滑关闭
        if (!isTyndallEnabled)
        {
            // Runs even when nothing is playing; the playing flag is cleared at once so the
            // toggles go dark without waiting for the fade.
            StartCoroutine(CloseTyndallEffectSmooth());
            isTyndallPlaying = false;
        }

        RefreshTyndallUI();
    }

    /// <summary>
    /// Firefly counterpart of OnTyndallEffectBtnClick: flips the enabled state in the controller
    /// and fades out any playback when it is turned off.
    /// </summary>
    private void OnFireFlyBtnClick()
    {
        isFireflyEnabled = !isFireflyEnabled;
        MonoSingleton<Garden>.Instance.SceneEffectController.SetEffectEnabled(EffectEnum.Firefly, isFireflyEnabled, true);

        if (!isFireflyEnabled)
        {
            StartCoroutine(CloseFireflyEffectSmooth());
            isFireflyPlaying = false;
        }

        RefreshFireflyUI();
    }

    /// <summary>
    /// Draws the three firefly toggles from the enabled and continuous values stored in the
    /// controller, together with a playing state that depends on whether a fade is running.
    /// </summary>
    private void RefreshFireflyUI()
    {
        bool _isContinuous = MonoSingleton<Garden>.Instance.SceneEffectController.IsEffectContinuous(EffectEnum.Firefly);
        bool _isEnabled = MonoSingleton<Garden>.Instance.SceneEffectController.IsEffectEnabled(EffectEnum.Firefly);
        // Starts from the local flag, which is what is shown while a fade runs.
        bool _isPlaying = isFireflyPlaying;

        // 如果不在过渡状态，强制更新状态
        if (!isFireflyTransitioning)
        {
            // Outside a fade, the controller's live state wins and is also stored back, so the
            // next once-button click branches on it.
            isFireflyPlaying = MonoSingleton<Garden>.Instance.SceneEffectController.isEffectPlaying(EffectEnum.Firefly);
            _isPlaying = isFireflyPlaying;
        }

        // At most one of the two play toggles can be lit, because they test opposite values of the
        // continuous flag; both are dark when nothing plays. For example, playing and not
        // continuous gives once = 1 and start/stop = 0.
        fireFly_icon_button_button_toggle.SetSpriteByIndex(_isEnabled ? 1 : 0);
        fireFly_oncebutton_button_toggle.SetSpriteByIndex((_isPlaying && !_isContinuous) ? 1 : 0);
        fireFly_startandstopbutton_button_toggle.SetSpriteByIndex((_isPlaying && _isContinuous) ? 1 : 0);

        LogManager.Log($"RefreshFireflyUI: enabled={_isEnabled}, isPlaying={_isPlaying}, isContinuous={_isContinuous}, isFireflyTransitioning={isFireflyTransitioning}");
    }

    /// <summary>
    /// Mirror of RefreshFireflyUI for Tyndall, using the Tyndall flags and toggles.
    /// </summary>
    private void RefreshTyndallUI()
    {
        bool _isContinuous = MonoSingleton<Garden>.Instance.SceneEffectController.IsEffectContinuous(EffectEnum.Tyndall);
        bool _isEnabled = MonoSingleton<Garden>.Instance.SceneEffectController.IsEffectEnabled(EffectEnum.Tyndall);
        bool _isPlaying = isTyndallPlaying;

        // 如果不在过渡状态，强制更新状态
        if (!isTyndallTransitioning)
        {
            isTyndallPlaying = MonoSingleton<Garden>.Instance.SceneEffectController.isEffectPlaying(EffectEnum.Tyndall);
            _isPlaying = isTyndallPlaying;
        }

        tyndall_icon_button_button_toggle.SetSpriteByIndex(_isEnabled ? 1 : 0);
        tyndall_oncebutton_button_toggle.SetSpriteByIndex((_isPlaying && !_isContinuous) ? 1 : 0);
        tyndall_startandstopbutton_button_toggle.SetSpriteByIndex((_isPlaying && _isContinuous) ? 1 : 0);
        LogManager.Log($"RefreshTyndallUI: enabled={_isEnabled}, isPlaying={_isPlaying}, isContinuous={_isContinuous}, isTyndallTransitioning={isTyndallTransitioning}");
    }

    /// <summary>
    /// Refresh UI state by reading and applying current settings
    /// </summary>
    public void RefreshUI()
    {
        // 从实时状态源重新读取萤火虫和光效的状态
        // 只有在不处于过渡状态时才强制更新状态
        isFireflyEnabled = MonoSingleton<Garden>.Instance.SceneEffectController.IsEffectEnabled(EffectEnum.Firefly);
        // The enabled flags are always re-read, but the playing flags only when no fade is
        // running, for the same reason as in the per-effect refresh methods.
        if (!isFireflyTransitioning)
        {
            isFireflyPlaying = MonoSingleton<Garden>.Instance.SceneEffectController.isEffectPlaying(EffectEnum.Firefly);
        }

        isTyndallEnabled = MonoSingleton<Garden>.Instance.SceneEffectController.IsEffectEnabled(EffectEnum.Tyndall);
        if (!isTyndallTransitioning)
        {
            isTyndallPlaying = MonoSingleton<Garden>.Instance.SceneEffectController.isEffectPlaying(EffectEnum.Tyndall);
        }
        RefreshFireflyUI();
        RefreshTyndallUI();

        // Get current particle counts
        int snowParticleCount = MonoSingleton<WeatherEffectController>.Instance.GetWeatherParticleCountPercent(EffectEnum.Snow);
        // Labels show the percentage value from the weather controller, not a raw particle count.
        snow_text_textmeshprougui.text = snowParticleCount.ToString();

        int leafParticleCount = MonoSingleton<WeatherEffectController>.Instance.GetWeatherParticleCountPercent(EffectEnum.Leaf);
        leaf_text_textmeshprougui.text = leafParticleCount.ToString();

        int rainParticleCount = MonoSingleton<WeatherEffectController>.Instance.GetWeatherParticleCountPercent(EffectEnum.Rain);
        rain_text_textmeshprougui.text = rainParticleCount.ToString();


        #region Rain
        // Icon lit means the weather type is in the controller's random pool, which the icon
        // buttons add to and remove from.
        rain_icon_button_toggle.SetSpriteByIndex(MonoSingleton<WeatherEffectController>.Instance.IsInPool(EffectEnum.Rain) ? 1 : 0);

        // IsContinuousWeather is one flag for all weather types, so only the type that is playing
        // lights either play toggle; for example, snow playing continuously lights snow's
        // start/stop toggle and leaves every rain and leaf play toggle dark.
        rain_oncebutton_button_toggle.SetSpriteByIndex(MonoSingleton<WeatherEffectController>.Instance.IsPlayingWeather(EffectEnum.Rain) && !MonoSingleton<WeatherEffectController>.Instance.IsContinuousWeather ? 1 : 0);

        rain_startandstopbutton_button_toggle.SetSpriteByIndex(MonoSingleton<WeatherEffectController>.Instance.IsPlayingWeather(EffectEnum.Rain) && MonoSingleton<WeatherEffectController>.Instance.IsContinuousWeather ? 1 : 0);

        // When the random count is on, the slider is hidden below, so the percentage cannot be set
        // by hand.
        rain_randomvaluebutton_button_toggle.SetSpriteByIndex(MonoSingleton<WeatherEffectController>.Instance.IsRandomParticleCount(EffectEnum.Rain) ? 1 : 0);

        rain_slider_slider.gameObject.SetActive(!MonoSingleton<WeatherEffectController>.Instance.IsRandomParticleCount(EffectEnum.Rain));
        // Set without notify so a redraw does not play the slider sound or write the count back to
        // the controller.
        rain_slider_slider.SetValueWithoutNotify(rainParticleCount);
        #endregion

        #region Leaf
        leaf_icon_button_toggle.SetSpriteByIndex(MonoSingleton<WeatherEffectController>.Instance.IsInPool(EffectEnum.Leaf) ? 1 : 0);

        leaf_oncebutton_button_toggle.SetSpriteByIndex(MonoSingleton<WeatherEffectController>.Instance.IsPlayingWeather(EffectEnum.Leaf) && !MonoSingleton<WeatherEffectController>.Instance.IsContinuousWeather ? 1 : 0);

        leaf_startandstopbutton_button_toggle.SetSpriteByIndex(MonoSingleton<WeatherEffectController>.Instance.IsPlayingWeather(EffectEnum.Leaf) && MonoSingleton<WeatherEffectController>.Instance.IsContinuousWeather ? 1 : 0);

        leaf_randomvaluebutton_button_toggle.SetSpriteByIndex(MonoSingleton<WeatherEffectController>.Instance.IsRandomParticleCount(EffectEnum.Leaf) ? 1 : 0);

        leaf_slider_slider.gameObject.SetActive(!MonoSingleton<WeatherEffectController>.Instance.IsRandomParticleCount(EffectEnum.Leaf));
        leaf_slider_slider.SetValueWithoutNotify(leafParticleCount);
        #endregion

        #region Snow 
        snow_icon_button_toggle.SetSpriteByIndex(MonoSingleton<WeatherEffectController>.Instance.IsInPool(EffectEnum.Snow) ? 1 : 0);

        snow_oncebutton_button_toggle.SetSpriteByIndex(MonoSingleton<WeatherEffectController>.Instance.IsPlayingWeather(EffectEnum.Snow) && !MonoSingleton<WeatherEffectController>.Instance.IsContinuousWeather ? 1 : 0);

        snow_startandstopbutton_button_toggle.SetSpriteByIndex(MonoSingleton<WeatherEffectController>.Instance.IsPlayingWeather(EffectEnum.Snow) && MonoSingleton<WeatherEffectController>.Instance.IsContinuousWeather ? 1 : 0);

        snow_randomvaluebutton_button_toggle.SetSpriteByIndex(MonoSingleton<WeatherEffectController>.Instance.IsRandomParticleCount(EffectEnum.Snow) ? 1 : 0);

        snow_slider_slider.gameObject.SetActive(!MonoSingleton<WeatherEffectController>.Instance.IsRandomParticleCount(EffectEnum.Snow));
        snow_slider_slider.SetValueWithoutNotify(snowParticleCount);
        #endregion
    }

    #region Event Handlers


    #region Snow UI Callbacks
    private void OnSnowRandomValueBtnClick()
    {

        // Flips the random particle count for snow; RefreshUI then lights the toggle and hides or
        // shows the slider to match.
        MonoSingleton<WeatherEffectController>.Instance.ToggleRandomParticleCount(EffectEnum.Snow);
        RefreshUI(); // This will update the slider's visibility
    }

    /// <summary>
    /// Values below 1 are pushed back to 1 and not applied, so dragging to 0 leaves the stored
    /// count at its previous value.
    /// </summary>
    private void OnSnowSliderValueChange(float value)
    {
        if (value < 1)
        {
            snow_slider_slider.SetValueWithoutNotify(1); // Ensure it doesn't go below 1 if that's the min for percentage
            return;
        }
        MonoSingleton<AudioManager>.Instance.PlaySFX("AudioSetting");
        // The cast truncates, so for example 42.6 is stored as 42; the leaf slider rounds instead,
        // which would store 43.
        MonoSingleton<WeatherEffectController>.Instance.SetWeatherParticleCount(EffectEnum.Snow, (int)value);
        snow_text_textmeshprougui.text = value.ToString();
    }

    /// <summary>
    /// Mode and playback are handled by the weather controller's toggle; the panel only redraws
    /// afterwards.
    /// </summary>
    private void OnSnowStartAndStopBtnClick()
    {
        MonoSingleton<WeatherEffectController>.Instance.ToggleContinuousWeather(EffectEnum.Snow);
        RefreshUI(); // Visual state depends on current weather and IsContinuousWeather
    }

    private void OnSnowOnceBtnClick()
    {
        // Same three cases as the effect once buttons: playing continuously asks for a single play
        // of snow, playing once stops the current weather, and idle plays snow once.
        if (MonoSingleton<WeatherEffectController>.Instance.IsPlayingWeather(EffectEnum.Snow))
        {
            if (MonoSingleton<WeatherEffectController>.Instance.IsContinuousWeather)
            {
                MonoSingleton<WeatherEffectController>.Instance.PlayWeatherOnce(EffectEnum.Snow, true);
            }
            else
            {
                // Stops whatever weather is current, which the check above has shown to be snow.
                MonoSingleton<WeatherEffectController>.Instance.StopCurrentWeather(true);
            }
        }
        else
        {
            MonoSingleton<WeatherEffectController>.Instance.PlayWeatherOnce(EffectEnum.Snow, true);
        }
        RefreshUI();
    }

    /// <summary>
    /// Adds snow to the random pool or removes it, based on its current membership, so each click
    /// flips it.
    /// </summary>
    private void OnSnowIconBtnClick()
    {
        if (MonoSingleton<WeatherEffectController>.Instance.IsInPool(EffectEnum.Snow))
        {
            MonoSingleton<WeatherEffectController>.Instance.RemoveFromRandomPool(EffectEnum.Snow, true);
        }
        else
        {
            MonoSingleton<WeatherEffectController>.Instance.AddToRandomPool(EffectEnum.Snow, true);
        }
        RefreshUI();
    }
    #endregion

    #region Leaf UI Callbacks
    /// <summary>
    /// Same as the snow handler: flips random count for leaves and redraws, which hides or shows
    /// the leaf slider.
    /// </summary>
    private void OnLeafRandomValueBtnClick()
    {
        MonoSingleton<WeatherEffectController>.Instance.ToggleRandomParticleCount(EffectEnum.Leaf);
        RefreshUI();
    }

    /// <summary>
    /// Same floor of 1 as the other sliders, but rounds to the nearest whole number instead of
    /// truncating.
    /// </summary>
    private void OnLeafSliderValueChange(float value)
    {
        if (value < 1)
        {
            leaf_slider_slider.SetValueWithoutNotify(1);
            return;
        }
        MonoSingleton<AudioManager>.Instance.PlaySFX("AudioSetting");
        int particleCount = Mathf.RoundToInt(value); // Explicitly round to int
        MonoSingleton<WeatherEffectController>.Instance.SetWeatherParticleCount(EffectEnum.Leaf, particleCount);
        leaf_text_textmeshprougui.text = particleCount.ToString();
    }

    /// <summary>
    /// Leaf version of the start/stop toggle; the weather controller decides whether this starts or
    /// stops leaves.
    /// </summary>
    private void OnLeafStartAndStopBtnClick()
    {
        MonoSingleton<WeatherEffectController>.Instance.ToggleContinuousWeather(EffectEnum.Leaf);
        RefreshUI(); // Visual state depends on current weather and IsContinuousWeather
    }

    /// <summary>
    /// Same three-way branching as the snow once button, applied to leaves.
    /// </summary>
    private void OnLeafOnceBtnClick()
    {
        // If Leaf is currently playing, toggle it. Otherwise, play for once.
        if (MonoSingleton<WeatherEffectController>.Instance.IsPlayingWeather(EffectEnum.Leaf))
        {
            if (MonoSingleton<WeatherEffectController>.Instance.IsContinuousWeather)
            {
                MonoSingleton<WeatherEffectController>.Instance.PlayWeatherOnce(EffectEnum.Leaf, true);
            }
            else
            {
                MonoSingleton<WeatherEffectController>.Instance.StopCurrentWeather(true);
            }
        }
        else
        {
            MonoSingleton<WeatherEffectController>.Instance.PlayWeatherOnce(EffectEnum.Leaf, true);
        }
        RefreshUI();
    }

    /// <summary>
    /// Flips whether leaves are in the random pool, then redraws so the icon sprite matches.
    /// </summary>
    private void OnLeafIconBtnClick()
    {
        if (MonoSingleton<WeatherEffectController>.Instance.IsInPool(EffectEnum.Leaf))
        {
            MonoSingleton<WeatherEffectController>.Instance.RemoveFromRandomPool(EffectEnum.Leaf, true);
        }
        else
        {
            MonoSingleton<WeatherEffectController>.Instance.AddToRandomPool(EffectEnum.Leaf, true);
        }
        RefreshUI();
    }
    #endregion

    #region Rain UI Callbacks
    /// <summary>
    /// Flips random particle count for rain and redraws, which toggles the rain slider's
    /// visibility.
    /// </summary>
    private void OnRainRandomValueBtnClick()
    {
        MonoSingleton<WeatherEffectController>.Instance.ToggleRandomParticleCount(EffectEnum.Rain);
        RefreshUI();
    }

    /// <summary>
    /// Values below 1 snap back to 1 without notify and are not applied; other values play the
    /// setting sound and store the count.
    /// </summary>
    private void OnRainSliderValueChange(float value)
    {
        if (value < 1)
        {
            rain_slider_slider.SetValueWithoutNotify(1);
            return;
        }
        MonoSingleton<AudioManager>.Instance.PlaySFX("AudioSetting");
        // Truncating cast, as for snow: 42.6 becomes 42.
        MonoSingleton<WeatherEffectController>.Instance.SetWeatherParticleCount(EffectEnum.Rain, (int)value);
        rain_text_textmeshprougui.text = value.ToString();
    }

    /// <summary>
    /// Rain version of the start/stop toggle; the redraw reads back the resulting mode and playing
    /// state.
    /// </summary>
    private void OnRainStartAndStopBtnClick()
    {
        MonoSingleton<WeatherEffectController>.Instance.ToggleContinuousWeather(EffectEnum.Rain);
        RefreshUI(); // Visual state depends on current weather and IsContinuousWeather
    }

    /// <summary>
    /// Same three-way branching as the other weather once buttons, applied to rain.
    /// </summary>
    private void OnRainOnceBtnClick()
    {
        // If Rain is currently playing, toggle it. Otherwise, play for once.
        if (MonoSingleton<WeatherEffectController>.Instance.IsPlayingWeather(EffectEnum.Rain))
        {
            if (MonoSingleton<WeatherEffectController>.Instance.IsContinuousWeather)
            {
                MonoSingleton<WeatherEffectController>.Instance.PlayWeatherOnce(EffectEnum.Rain, true);
            }
            else
            {
                MonoSingleton<WeatherEffectController>.Instance.StopCurrentWeather(true);
            }
        }
        else
        {
            MonoSingleton<WeatherEffectController>.Instance.PlayWeatherOnce(EffectEnum.Rain, true);
        }
        RefreshUI();
    }

    /// <summary>
    /// Flips rain's membership in the random pool, then redraws.
    /// </summary>
    private void OnRainIconBtnClick()
    {
        if (MonoSingleton<WeatherEffectController>.Instance.IsInPool(EffectEnum.Rain))
        {
            MonoSingleton<WeatherEffectController>.Instance.RemoveFromRandomPool(EffectEnum.Rain, true);
        }
        else
        {
            MonoSingleton<WeatherEffectController>.Instance.AddToRandomPool(EffectEnum.Rain, true);
        }
        RefreshUI();
    }
    #endregion
    #endregion

    #region Drag Handlers
    /// <summary>
    /// Passing null as the camera is what Unity expects for a Screen Space - Overlay canvas. If the
    /// point cannot be mapped, the old offset is kept.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_rectTransform, eventData.position, null, out var localPoint))
        {
            // Despite its name, localPoint holds a world-space point, so the offset is panel
            // position minus pointer position, both in world space.
            _pointerOffset = _rectTransform.position - localPoint;
        }
    }

    /// <summary>
    /// Moves the panel so that the pointer keeps the offset captured in OnBeginDrag; a point that
    /// cannot be mapped leaves the panel where it is.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_rectTransform, eventData.position, null, out var localPoint))
        {
            // For example, with the panel at (100, 50) and the drag starting at (120, 60), the
            // offset is (-20, -10); the pointer at (200, 90) then places the panel at (180, 80).
            _rectTransform.position = _pointerOffset + localPoint;
        }
    }
    #endregion
    #endregion

    /// <summary>
    /// Hides the panel when the application loses focus; regaining focus does not show it again.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        // Only loss of focus is acted on.
        if (focus) return;
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Deactivating the object stops its running coroutines, so CloseTyndallEffectSmooth and the
    /// firefly fades never reach the lines that clear their flags (and, for the fireflies, save).
    /// The flags are cleared here so the next refresh reads live state again, and a cut firefly
    /// fade saves here.
    /// </summary>
    private void OnDisable()
    {
        gameObject.SetActive(false);
        isTyndallTransitioning = false; // 重置过渡状态
        // Tyndall's close coroutine does not save, so only a cut firefly fade needs a save here;
        // checking the flag first skips the save when no firefly fade was running.
        if (isFireflyTransitioning)
        {
            isFireflyTransitioning = false;
            MonoSingleton<Garden>.Instance.SceneEffectController.OnSave();
        }
    }
}
