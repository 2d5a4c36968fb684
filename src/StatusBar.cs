/*
 * Drives a screen-space status panel that floats over a selected mushroom or ornament.
 * ResetMushroom or ResetOrnament binds the target and rewires the shared grab, sell and collect
 * buttons. ShowOnMushroom or ShowOnOrnament then anchors the panel using the target the Reset call
 * stored, so the Reset call comes first. While shown, Update keeps the panel over the target and
 * hides it on a click outside UI, and FixedUpdate refreshes growth, water and time-to-mature for
 * mushrooms. Selling, collecting and dragging update save data, the pool and the garden, then hide
 * the panel by moving it to disableVector3.
 */
using System;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Z.UI;

public class StatusBar : MonoSingleton<StatusBar>
{
    #region UI组件

    /// <summary>
    /// Name-keyed lookup of child UI elements; every element field in the region below is fetched
    /// through it once in Awake.
    /// </summary>
    public UIReferenceComponent ui;
    public GameObjectCheck gameObjectCheck;

    private Camera _mainCamera;

    //交互UI组件
    private Button grab_button;

    private LongPressButton collect_longpressbutton;
    private Image collect_fill_image;
    private Image collect_image;
    private Button collect_button;
    private Button sell_button;
    private Image sell_image;
    private LongPressButton sell_longpressbutton;

    //面板
    private RectTransform stats_recttransform; //控制栈管理

    //属性面板
    private Image lighticon_image;

    private TextMeshProUGUI nametext_textmeshprougui;

    private Image raritybg_image;

    private TextMeshProUGUI coingnerationtext_textmeshprougui;

    private TextMeshProUGUI maxcointext_textmeshprougui;

    //出售左头显示
    private TextMeshProUGUI sellnum_textmeshprougui;

    //增长面板
    private Image midmushroomimage_image;

    private Image bigmushroomimage_image;
    private Slider growthprogress_slider;
    private Slider waterprogress_slider;
    private RectTransform growth_recttransform;
    private Slider slider_slider;
    private Button infobtn_button;

    #endregion

    /// <summary>
    /// Invoked with the collected mushroom's objectID after CollectMushroom has removed it from the
    /// garden.
    /// </summary>
    public UnityAction<string> OnCollect; //当蘑菇主动收获时触发

    /// <summary>
    /// The price label is hidden by making its text transparent, so it stays active and keeps its
    /// place in the layout.
    /// </summary>
    private Color priceNumClearColor = Color.clear;

    [SerializeField]
    private Color normalTextNameColor = Color.white;

    [SerializeField]
    private Color rarityTextNameColor = Color.white;

    [SerializeField]
    private Color epicTextNameColor = Color.white;

    [SerializeField]
    private Color legendaryTextNameColor = Color.white;

    public Color priceNumColor = Color.white;

    public StatusBarConfigs statusBarConfigs;

    [SerializeField]
    private Vector3 disableVector3;

    private Transform _currentTransform;

    /// <summary>
    /// Height added above the target's pivot, derived in the Show methods so that the panel sits at
    /// the requested world height.
    /// </summary>
    private float _verticalDistance;
    public MushRoom _currentMushroom;
    private Ornament _currentOrnament;

    [HideInInspector]
    public bool isShow;

    /// <summary>
    /// Set by ShowOnMushroom and cleared by ShowOnOrnament or the toggle-close path; it gates
    /// FixedUpdate.
    /// </summary>
    private bool _isShowOnMushroom;

    private readonly Vector3 _upVector = Vector3.up;
    /// <summary>
    /// Reused and cleared on every physics step to build the time-to-mature label.
    /// </summary>
    private StringBuilder matureTimeSB = new StringBuilder(20);

    [Header("稀有度配置")]
    [SerializeField]
    private Sprite normal_sprite;

    [SerializeField]
    private Sprite rarity_sprite;

    [SerializeField]
    private Sprite epic_sprite;

    [SerializeField]
    private Sprite legendary_sprite;

    [SerializeField]
    private GameObject mushroomCollector;

    [SerializeField]
    private GameObject mushroomCollectAll;

    [SerializeField]
    private MushroomUI mushroomUI;

    [SerializeField]
    private MushroomInfoPage mushroomInfoPage;

    protected override void Awake()
    {
        // Camera used each frame to project the target into screen space.
        _mainCamera = MonoSingleton<GameManager>.Instance.mainCamera;

        //交互UI组件
        grab_button = ui.GetUI<Button>("Grab_Button");
        collect_longpressbutton =
            ui.GetUI<LongPressButton>("Collect_LongPressButton");
        collect_button = ui.GetUI<Button>("Collect_Button");
        collect_image = ui.GetUI<Image>("Collect_Image");
        collect_fill_image = ui.GetUI<Image>("Fill_Image");
        sell_button = ui.GetUI<Button>("Sell_Button");
        sell_image = ui.GetUI<Image>("Sell_Image");
        sell_longpressbutton = ui.GetUI<LongPressButton>("Sell_LongPressButton");

        stats_recttransform = ui.GetUI<RectTransform>("Stats_RectTransform");

        nametext_textmeshprougui = ui.GetUI<TextMeshProUGUI>("NameText_TextMeshProUGUI");
        raritybg_image = ui.GetUI<Image>("RarityBG_Image");
        coingnerationtext_textmeshprougui =
            ui.GetUI<TextMeshProUGUI>("CoinGnerationText_TextMeshProUGUI");
        maxcointext_textmeshprougui =
            ui.GetUI<TextMeshProUGUI>("MaxCoinText_TextMeshProUGUI");
        lighticon_image = ui.GetUI<Image>("LightIcon_Image");

        midmushroomimage_image = ui.GetUI<Image>("midMushroomImage_Image");
        bigmushroomimage_image = ui.GetUI<Image>("bigMushroomImage_Image");
        growthprogress_slider = ui.GetUI<Slider>("GrowthProgress_Slider");
        waterprogress_slider = ui.GetUI<Slider>("WaterProgress_Slider");
        growth_recttransform = ui.GetUI<RectTransform>("Growth_RectTransform");

        sellnum_textmeshprougui = ui.GetUI<TextMeshProUGUI>("SellNum_TextMeshProUGUI");

        slider_slider = ui.GetUI<Slider>("Slider_Slider");

        infobtn_button = ui.GetUI<Button>("InfoBtn_Button");

        infobtn_button.onClick.AddListener(OnClickInfoButton);

        // Hovering the sell button reveals the price, and holding it drives the slider and the
        // hold sound; both finishing and releasing reset them. The Reset methods clear
        // onLongPressFinished before adding the sell action, which also drops OnLongPressUp from
        // that event, so after that the slider is reset on release.
        sell_longpressbutton.onPointerEnter.AddListener(ShowPriceText);
        sell_longpressbutton.onPointerExit.AddListener(HidePriceText);
        sell_longpressbutton.onLongPress.AddListener(OnSellLongPress);
        sell_longpressbutton.onLongPressFinished.AddListener(OnLongPressUp);
        sell_longpressbutton.onLongPressEnd.AddListener(OnLongPressUp);
        // Holding collect fills its ring and plays the hold sound; the release collects (Collect_Button).
        collect_longpressbutton.onLongPressStart.AddListener(OnCollectStart);
        collect_longpressbutton.onLongPress.AddListener(OnCollectLongPress);
        collect_longpressbutton.onLongPressEnd.AddListener(OnCollectPressUp);

        // The panel starts with the price hidden and is parked off-screen.
        HidePriceText();
        HideObject();
    }

    private void OnCollectStart()
    {
        MonoSingleton<AudioManager>.Instance.StartHoldSFX("HoldGrabMushroom");
    }

    private void OnCollectLongPress(float progress)
    {
        // The ring starts a fifth full so the hold shows at once: progress 0.5 gives a fillAmount
        // of 0.7, and Image clamps anything above 1.
        collect_fill_image.fillAmount = progress + 0.2f;
    }

    private void OnCollectPressUp()
    {
        collect_fill_image.fillAmount = 0f;
        MonoSingleton<AudioManager>.Instance.StopHoldSFX("HoldGrabMushroom");
    }

    /// <summary>
    /// Opens the box and the mushroom list, scrolls to the current mushroom's listIndex from its
    /// library entry, shows its info page and hides the panel.
    /// </summary>
    private void OnClickInfoButton()
    {
        //打开木箱
        MonoSingleton<WoodBox>.Instance.OpenBox();
        mushroomUI.OpenMushroomList();
        mushroomUI.mushroomPage.ScrollTo(
            MonoSingleton<SaveManager>.Instance.gameData.LibraryMushroomDataDic[
                _currentMushroom.mushRoomSO.objectID
            ].listIndex
        );
        mushroomInfoPage.ShowMushroomInfoPage(_currentMushroom.mushRoomSO);
        HideObject();
    }

    private void OnSellLongPress(float progress)
    {
        // Uses the same 0.2 head start as the collect ring. StartHoldSFX is called on every
        // progress report, which means every frame of the hold.
        slider_slider.value = progress + 0.2f;
        MonoSingleton<AudioManager>.Instance.StartHoldSFX("HoldBuyEggButton");
    }

    private void OnLongPressUp()
    {
        slider_slider.value = 0f;
        // OnLongPressUp is also reached through onLongPressEnd, which LongPressButton fires from
        // OnDisable, so the AudioManager instance is tested before use.
        if (MonoSingleton<AudioManager>.Instance)
        {
            MonoSingleton<AudioManager>.Instance.StopHoldSFX("HoldBuyEggButton");
        }
    }

    private void Update()
    {
        // The panel is screen-space UI, so each frame the target position plus the vertical offset
        // is projected through the main camera.
        if (isShow)
        {
            //更新位置
            transform.position = _mainCamera.WorldToScreenPoint(
                _currentTransform.position
                + _upVector * _verticalDistance
            );
            // Clicks on UI, including this panel's own buttons, leave it open; any left or right
            // click elsewhere closes it.
            if (gameObjectCheck.isPointerOverUI)
            {
                return;
            }

            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                HideObject();
            }
        }
    }

    private void FixedUpdate()
    {
        if (!_isShowOnMushroom || !isShow)
        {
            return;
        }

        //更新增长进度条
        switch (_currentMushroom.growthType)
        {
            // The slider spans both stages: a seedling shows its growth directly, and a sapling
            // adds level 0's growthToNextLevel. With stage lengths of 100 and 200, a sapling at
            // growth 50 shows 150 of 300. The mature case is pinned to the maximum by
            // SetMushroomGrowth.
            case MushroomGrowthType.Seedling:
                growthprogress_slider.value = _currentMushroom.currentGrowth;
                break;
            case MushroomGrowthType.Sapling:
                growthprogress_slider.value =
                    _currentMushroom.mushRoomSO.mushroomPerLevels[0].growthToNextLevel
                    + _currentMushroom.currentGrowth;
                break;
        }

        waterprogress_slider.value = _currentMushroom.currentWater;

        // Builds text such as 2m10s from whole minutes and truncated seconds.
        matureTimeSB.Clear();
        matureTimeSB.Append(CalculateRemainTimeToMature(out var seconds));
        matureTimeSB.Append('m');
        matureTimeSB.Append((int)seconds);
        matureTimeSB.Append('s');
        coingnerationtext_textmeshprougui.text = matureTimeSB.ToString();
    }

    /// <summary>
    /// Estimates the seconds left in the current level as remaining growth over growthUpPerSecond,
    /// doubles it when water is under 5, then splits it. Example: growthToNextLevel 100,
    /// currentGrowth 35 and rate 0.5 give 130 s, so seconds is 10 and 2 is returned. With water 3
    /// it becomes 260 s, so seconds is 20 and 4 is returned.
    /// </summary>
    private float CalculateRemainTimeToMature(out float seconds)
    {
        float remainTime = 0;
        if (_currentMushroom.currentWater < 5)
        {
            remainTime =
                (
                    _currentMushroom.mushroomPerLevel.growthToNextLevel
                    - _currentMushroom.currentGrowth
                ) / _currentMushroom.mushroomPerLevel.growthUpPerSecond * 2;
        }
        else
        {
            remainTime =
                (
                    _currentMushroom.mushroomPerLevel.growthToNextLevel
                    - _currentMushroom.currentGrowth
                ) / _currentMushroom.mushroomPerLevel.growthUpPerSecond;
        }

        seconds = remainTime % 60;

        remainTime /= 60;
        return Mathf.Floor(remainTime);
    }

    /// <summary>
    /// Binds an ornament and rewires the shared buttons for it: grab drags it, a completed sell
    /// hold sells it, and the price label shows its objectPrice. A different previously shown
    /// ornament and any current mushroom lose their isStatusShow flag.
    /// </summary>
    public void ResetOrnament(Ornament ornament)
    {
        if (ornament != _currentOrnament && _currentOrnament != null)
        {
            _currentOrnament.isStatusShow = false;
        }

        if (_currentMushroom != null)
        {
            _currentMushroom.isStatusShow = false;
        }

        _currentOrnament = ornament;

        //按钮初始化
        grab_button.onClick.RemoveAllListeners();
        // The buttons are shared by mushrooms and ornaments, so listeners are cleared first to
        // drop the handler for the previous target.
        grab_button.onClick.AddListener(DragOrnament);

        sell_image.sprite = statusBarConfigs.ornamentSellSprite;
        sell_longpressbutton.gameObject.SetActive(true);
        sell_longpressbutton.onLongPressFinished.RemoveAllListeners();
        sell_longpressbutton.onLongPressFinished.AddListener(SellOrnament);

        //按钮初始化末尾

        sellnum_textmeshprougui.text = ornament.ornamentSO.objectPrice.ToString(
            CultureInfo.InvariantCulture
        );
        // Sets the label's width to the text's preferred width so the rect fits the number.
        Vector2 sizeDelta = sellnum_textmeshprougui.rectTransform.sizeDelta;
        sizeDelta.x = sellnum_textmeshprougui.preferredWidth;
        sellnum_textmeshprougui.rectTransform.sizeDelta = sizeDelta;
    }

    private void SellOrnament()
    {
        // An ornament still carrying mushrooms is not sold; a localized tip shows for two seconds
        // instead.
        if (_currentOrnament.mushRoomsOnOrnament.Count > 0)
        {
            MonoSingleton<Tips>.Instance.ShowTip(
                MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization(
                    11U
                ),
                2f,
                false
            );
            return;
        }

        // Removes the ornament from the current garden's save entry and from the garden, pays its
        // price, then raises OnSellOrnament. Destroy takes effect at the end of the frame, so
        // _currentOrnament can still be read after it.
        MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic[
            MonoSingleton<SaveManager>.Instance.gameData.currentGarden
        ].currentOraments.Remove(_currentOrnament.guid);

        Destroy(_currentOrnament.gameObject);
        MonoSingleton<Garden>.Instance.RemoveCurrentOrnament(_currentOrnament.guid);
        HideObject();
        //给玩家货币
        MonoSingleton<GameManager>.Instance.AddCoin(_currentOrnament.ornamentSO.objectPrice
        );
        _currentOrnament.OnSellOrnament?.Invoke();
    }

    /// <summary>
    /// Binds a mushroom and rebuilds the panel for it. Unlocked species get the sell and info
    /// buttons and their real name, while locked ones show a placeholder name and no sell. Mature
    /// mushrooms get the collect button; others get the time-to-mature text.
    /// </summary>
    public void ResetMushroom(MushRoom mushroom)
    {
        if (mushroom != _currentMushroom && _currentMushroom != null)
        {
            _currentMushroom.isStatusShow = false;
        }

        if (_currentOrnament != null)
        {
            _currentOrnament.isStatusShow = false;
        }

        // Only the mushroom shown keeps the growth listener, once.
        if (_currentMushroom != null)
        {
            _currentMushroom.onMushroomGrowUp.RemoveListener(SetMushroomGrowth);
        }

        _currentMushroom = mushroom;

        //按钮初始化
        grab_button.onClick.RemoveAllListeners();
        grab_button.onClick.AddListener(DragMushroom);

        if (
            MonoSingleton<SaveManager>.Instance.gameData.LibraryMushroomDataDic[
                mushroom.mushRoomSO.objectID
            ].isUnLocked
        )
        {
            sell_button.gameObject.SetActive(true);
            sell_longpressbutton.gameObject.SetActive(true);
            infobtn_button.gameObject.SetActive(true);
            sell_image.sprite = statusBarConfigs.sellEnable;
            sell_longpressbutton.onLongPressFinished.RemoveAllListeners();
            sell_longpressbutton.onLongPressFinished.AddListener(SellMushroom);
        }
        else
        {
            sell_button.gameObject.SetActive(false);
            sell_longpressbutton.gameObject.SetActive(false);
            infobtn_button.gameObject.SetActive(false);
            sell_image.sprite = statusBarConfigs.sellDisable;
        }

        if (mushroom.growthType == MushroomGrowthType.Mature)
        {
            collect_button.gameObject.SetActive(true);
            collect_image.sprite = statusBarConfigs.collectEnable;
            coingnerationtext_textmeshprougui.gameObject.SetActive(false);

            collect_button.onClick.RemoveAllListeners();
            collect_button.onClick.AddListener(CollectMushroom);
        }
        else
        {
            coingnerationtext_textmeshprougui.gameObject.SetActive(true);
            collect_image.sprite = statusBarConfigs.collectDisable;
            collect_button.gameObject.SetActive(false);
            collect_fill_image.fillAmount = 0f;
        }

        // Applies the current stage now and follows later stage changes; this listener is removed
        // at the start of the next ResetMushroom, so it is attached once.
        SetMushroomGrowth(mushroom.growthType);
        mushroom.onMushroomGrowUp.AddListener(SetMushroomGrowth);

        //按钮初始化末尾

        //状态初始化
        lighticon_image.gameObject.SetActive(mushroom.HasLight());
        nametext_textmeshprougui.text =
            MonoSingleton<SaveManager>.Instance.gameData.LibraryMushroomDataDic[
                mushroom.mushRoomSO.objectID
            ].isUnLocked
                ? MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization(
                    mushroom.mushRoomSO.objectNameID
                )
                : "? ? ?";
        nametext_textmeshprougui.color = GetRarityColor(mushroom.mushRoomSO.rarity);
        raritybg_image.sprite = GetRaritySprite(mushroom.mushRoomSO.rarity);
        // FixedUpdate replaces this with the time-to-mature text while the panel is shown on a
        // mushroom.
        coingnerationtext_textmeshprougui.text =
            "1g/" + mushroom.mushroomPerLevel.generateCoinInterval + "s";
        sellnum_textmeshprougui.text = mushroom.mushroomPerLevel.mushroomPrice.ToString();

        Vector2 sizeDelta = sellnum_textmeshprougui.rectTransform.sizeDelta;
        sizeDelta.x = sellnum_textmeshprougui.preferredWidth;
        sellnum_textmeshprougui.rectTransform.sizeDelta = sizeDelta;
    }

    private void DragMushroom()
    {
        _currentMushroom.dragObjectController.DragItem();
        HideObject();
    }

    private void DragOrnament()
    {
        _currentOrnament.dragObjectController.DragItem();
        HideObject();
    }

    /// <summary>
    /// Collects the current mushroom: its library count goes up, and it leaves the garden save
    /// entry, the pool and the garden list. The panel hides, then OnCollect, the sound, the
    /// collector unlock, the achievement check and the tip follow.
    /// </summary>
    private void CollectMushroom()
    {
        //蘑菇图鉴数量加1
        MonoSingleton<SaveManager>.Instance.gameData.LibraryMushroomDataDic[
            _currentMushroom.mushRoomSO.objectID
        ].nums++;

        //从花园数据中去除该蘑菇
        MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic[
            MonoSingleton<SaveManager>.Instance.gameData.currentGarden
        ].currentMushrooms.Remove(_currentMushroom.guid);

        //放回游戏对象池
        MonoSingleton<MushRoomPool>.Instance.ReleaseMushroom(_currentMushroom);

        //从花园植物列表中去除
        MonoSingleton<Garden>.Instance.RemoveCurrentMushroom(_currentMushroom);

        HideObject();

        OnCollect?.Invoke(_currentMushroom.mushRoomSO.objectID);

        MonoSingleton<AudioManager>.Instance.PlaySFX(
            "grabMushroomButton",
            false,
            null
        );

        // Recounts the library so the normal-mushroom total read below is current.
        MonoSingleton<GameManager>.Instance.GetCurrentLibraryMushroomNums();

        // The first time the library holds two or more normal mushrooms, the save flag is set and
        // both collector objects are shown; later collects skip this.
        if (
            !MonoSingleton<SaveManager>.Instance.gameData.isUnlockedMushroomCollector
            && MonoSingleton<GameManager>.Instance.currentLibraryNormalMushroomTotalNums
                >= 2
        )
        {
            MonoSingleton<SaveManager>.Instance.gameData.isUnlockedMushroomCollector =
                true;
            mushroomCollector.SetActive(true);
            mushroomCollectAll.SetActive(true);
        }

        // 触发成就检查
        try
        {
            // An achievement failure is only logged as a warning, so the rest of the collect still
            // runs.
            MonoSingleton<SteamSDK.SteamAchievementManager>.Instance.TriggerAchievementCheck(
                "Achievement_Library_Mushroom_Count"
            );
        }
        catch (Exception e)
        {
            Debug.LogWarning("触发成就检查失败: " + e.Message);
        }

        //提示1
        if (!MonoSingleton<SaveManager>.Instance.gameData.neverShowMushroomCollectTip)
        {
            // The tip's toggle writes straight into neverShowMushroomCollectTip, so ticking it
            // stops this tip on later collects.
            MonoSingleton<Tips>.Instance.ShowTip(
                MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization(52U),
                MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization((uint)TipUI.Common),
                1f,
                isOn =>
                {
                    MonoSingleton<SaveManager>.Instance.gameData.neverShowMushroomCollectTip =
                        isOn;
                }
            );
        }
    }

    /// <summary>
    /// Unlike collecting, selling pays the current level's mushroomPrice and leaves the library
    /// count unchanged.
    /// </summary>
    private void SellMushroom()
    {
        //从花园数据中去除
        MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic[
            MonoSingleton<SaveManager>.Instance.gameData.currentGarden
        ].currentMushrooms.Remove(_currentMushroom.guid);

        //给玩家货币
        MonoSingleton<GameManager>.Instance.AddCoin(
            _currentMushroom.mushroomPerLevel.mushroomPrice
        );

        //放回游戏对象池
        MonoSingleton<MushRoomPool>.Instance.ReleaseMushroom(_currentMushroom);

        //从花园植物列表中去除
        MonoSingleton<Garden>.Instance.RemoveCurrentMushroom(_currentMushroom);

        MonoSingleton<AudioManager>.Instance.PlaySFX(
            "GardenGetCoin",
            false,
            null
        );
        HideObject();
    }

    /// <summary>
    /// Anchors the panel over the current mushroom. Passing isShowOnSameMushroom while the panel is
    /// open closes it instead, so the call works as a toggle.
    /// </summary>
    public void ShowOnMushroom(
        float verticalDistance,
        Transform targetTransform,
        bool isShowOnSameMushroom
    )
    {
        //如果当前关闭的状态栏是已被打开的，则直接关闭并返回
        if (isShow & isShowOnSameMushroom)
        {
            HideObject();
            _currentMushroom.isStatusShow = false;
            _isShowOnMushroom = false;
            return;
        }

        //转换为上栈显示状态
        stats_recttransform.gameObject.SetActive(true); //推送栈

        // Mushrooms show the stats area, which ShowOnOrnament hides; the target transform is kept
        // for Update to follow.
        _currentTransform = targetTransform;

        // Stored as an offset from the target's pivot: a verticalDistance of 3 with the target at
        // y 1 gives 2, and Update keeps the panel 2 above the target.
        _verticalDistance = verticalDistance - targetTransform.position.y;

        _currentMushroom.isStatusShow = true;

        isShow = true;
        _isShowOnMushroom = true;
    }

    public void ShowOnOrnament(
        float verticalDistance,
        Transform targetTransform,
        bool isShowOnSameOrnament
    )
    {
        //如果当前关闭的状态栏是已被打开的，则直接关闭并返回
        if (isShow & isShowOnSameOrnament)
        {
            HideObject();
            _currentOrnament.isStatusShow = false;
            return;
        }

        // Ornaments show no stats, collect or info controls, only the sell image.
        stats_recttransform.gameObject.SetActive(false);

        sell_image.gameObject.SetActive(true);
        collect_button.gameObject.SetActive(false);
        infobtn_button.gameObject.SetActive(false);

        _currentTransform = targetTransform;

        _verticalDistance = verticalDistance - targetTransform.position.y;

        _currentOrnament.isStatusShow = true;

        isShow = true;
        _isShowOnMushroom = false;
    }

    private void HidePriceText()
    {
        sellnum_textmeshprougui.color = priceNumClearColor;
    }

    private void ShowPriceText()
    {
        sellnum_textmeshprougui.color = priceNumColor;
    }

    /// <summary>
    /// Hides the panel by moving it to disableVector3 rather than deactivating it, so its scripts
    /// keep running, but Update and FixedUpdate do nothing while isShow is false. The targets'
    /// isStatusShow flags are left as they are.
    /// </summary>
    public void HideObject()
    {
        isShow = false;
        transform.position = disableVector3;

        HidePriceText();
    }

    /// <summary>
    /// Dlc shares the legendary color; a value outside these cases shows red.
    /// </summary>
    private Color GetRarityColor(MushRoomRarity rarity)
    {
        switch (rarity)
        {
            case MushRoomRarity.Normal:
                return normalTextNameColor;
            case MushRoomRarity.Rarity:
                return rarityTextNameColor;
            case MushRoomRarity.Epic:
                return epicTextNameColor;
            case MushRoomRarity.Legendary:
                return legendaryTextNameColor;
            case MushRoomRarity.Dlc:
                return legendaryTextNameColor;
            default:
                return Color.red;
        }
    }

    /// <summary>
    /// Dlc reuses the legendary sprite; other values return null.
    /// </summary>
    private Sprite GetRaritySprite(MushRoomRarity rarity)
    {
        switch (rarity)
        {
            case MushRoomRarity.Normal:
                return normal_sprite;
            case MushRoomRarity.Rarity:
                return rarity_sprite;
            case MushRoomRarity.Epic:
                return epic_sprite;
            case MushRoomRarity.Legendary:
                return legendary_sprite;
            case MushRoomRarity.Dlc:
                return legendary_sprite;
            default:
                return null;
        }
    }

    /// <summary>
    /// Sets the slider's range to the first two levels' growthToNextLevel added together, so
    /// mushroomPerLevels needs at least two entries. It then shows the mid and big images stage by
    /// stage, and the mature stage pins the slider at its maximum.
    /// </summary>
    private void SetMushroomGrowth(MushroomGrowthType growth)
    {
        growthprogress_slider.maxValue =
            _currentMushroom.mushRoomSO.mushroomPerLevels[0].growthToNextLevel
            + _currentMushroom.mushRoomSO.mushroomPerLevels[1].growthToNextLevel;

        switch (growth)
        {
            case MushroomGrowthType.Seedling:
                midmushroomimage_image.enabled = false;
                bigmushroomimage_image.enabled = false;
                break;
            case MushroomGrowthType.Sapling:
                midmushroomimage_image.enabled = true;
                bigmushroomimage_image.enabled = false;
                break;
            case MushroomGrowthType.Mature:
                midmushroomimage_image.enabled = true;
                bigmushroomimage_image.enabled = true;
                growthprogress_slider.value = growthprogress_slider.maxValue;
                break;
        }
    }

    /// <summary>
    /// Losing window focus closes the panel.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus)
        {
            HideObject();
        }
    }
}
