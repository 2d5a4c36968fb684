/*
 * Runs the draggable main game panel, binding named child widgets through a UI reference lookup
 * and showing one page per tab toggle. Initialize subscribes the coin and mushroom labels to
 * manager change events. Start wires the buttons, toggles and long-press collector, selects the
 * shopping tab and then hides the panel until something reopens it. Save-load, enable and drag
 * callbacks then adjust collector visibility, a capacity tip and the panel position.
 */
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Z.UI;

public class MushroomUI : IInitial, IBeginDragHandler, IDragHandler
{
    public Water water;
    public UIReferenceComponent ui;
    public MushroomsPage mushroomPage;

    private Button water_button;

    private RectTransform _rectTransform;

    /// <summary>
    /// Offset from the grab point to the panel origin, taken at drag start so the panel doesn't
    /// jump to put its origin under the pointer.
    /// </summary>
    private Vector3 _pointerOffset;

    public GameObjectCheck gameObjectCheck;

    private Toggle gardens_toggle;
    private Toggle shopping_toggle;
    private Toggle mushroomlist_toggle;
    private Toggle setting_toggle;

    private RectTransform gardenspage_recttransform;
    private RectTransform shoppingpage_recttransform;
    private RectTransform mushroomspage_recttransform;
    private RectTransform settingpage_recttransform;

    private TextMeshProUGUI mushroomnums_textmeshprougui;
    private TextMeshProUGUI coinnums_textmeshprougui;

    private RectTransform scrollbar_recttransform;
    private Button close_button;

    private Image collectallmushroom_image;
    public Color collectAllMushroomColor;

    private LongPressButton collectallmushroom_longpressbutton;
    [SerializeField] private GameObject collectallmushroom_gameObject;

    /// <summary>
    /// Reused across mushroom-count updates so each update refills one buffer instead of building a
    /// new one.
    /// </summary>
    private readonly StringBuilder _mushroomNumsStringBuilder = new StringBuilder(64);

    public override void Initialize()
    {
        mushroomnums_textmeshprougui = ui.GetUI<TextMeshProUGUI>("MushroomNums_TextMeshProUGUI");
        coinnums_textmeshprougui = ui.GetUI<TextMeshProUGUI>("CoinNums_TextMeshProUGUI");

        MonoSingleton<GameManager>.Instance.OnCoinChanged += OnCoinChanged;
        MonoSingleton<Garden>.Instance.OnMushroomChanged += OnMushroomChanged;
    }

    private void Start()
    {
        _rectTransform = GetComponent<RectTransform>();

        water_button = ui.GetUI<Button>("Water_Button");
        water_button.onClick.AddListener(WaterButtonClick);

        gardens_toggle = ui.GetUI<Toggle>("Gardens_Toggle");
        shopping_toggle = ui.GetUI<Toggle>("Shopping_Toggle");
        mushroomlist_toggle = ui.GetUI<Toggle>("MushroomList_Toggle");
        setting_toggle = ui.GetUI<Toggle>("Setting_Toggle");

        gardenspage_recttransform = ui.GetUI<RectTransform>("GardensPage_RectTransform");
        shoppingpage_recttransform = ui.GetUI<RectTransform>("ShoppingPage_RectTransform");
        mushroomspage_recttransform = ui.GetUI<RectTransform>("MushroomsPage_RectTransform");
        settingpage_recttransform = ui.GetUI<RectTransform>("SettingPage_RectTransform");

        scrollbar_recttransform = ui.GetUI<RectTransform>("ScrollBar_RectTransform");
        close_button = ui.GetUI<Button>("Close_Button");

        // Collector visibility depends on save data, so it is decided when loading finishes rather
        // than here.
        MonoSingleton<SaveManager>.Instance.OnDataLoaded += OnLoaded;

        close_button.onClick.AddListener(MonoSingleton<WoodBox>.Instance.CloseBox);

        SetToggleValueChange(gardens_toggle, gardenspage_recttransform);
        SetToggleValueChange(shopping_toggle, shoppingpage_recttransform);
        SetToggleValueChange(mushroomlist_toggle, mushroomspage_recttransform);
        SetToggleValueChange(setting_toggle, settingpage_recttransform);

        Button announcement_button = ui.GetUI<Button>("Announcement_Button");
        announcement_button.onClick.AddListener(() => MonoSingleton<GameManager>.Instance.ShowCurrentAnnouncement(true));
        announcement_button.onClick.AddListener(MonoSingleton<WoodBox>.Instance.CloseBox);

        collectallmushroom_image = ui.GetUI<Image>("CollectAllMushroom_Image");
        collectallmushroom_longpressbutton = ui.GetUI<LongPressButton>("CollectAllMushroom_LongPressButton");
        // Hold progress tints the collect-all image, completing the hold collects every mushroom,
        // and onLongPressEnd puts the white tint back.
        collectallmushroom_longpressbutton.onLongPress.AddListener(OnLongPress);
        collectallmushroom_longpressbutton.onLongPressFinished.AddListener(MonoSingleton<GameManager>.Instance.CollectAllMushroom);
        collectallmushroom_longpressbutton.onLongPressEnd.AddListener(OnLongPressUp);

        ui.GetUI<Button>("CollectModeButton_Button").onClick.AddListener(MonoSingleton<GameManager>.Instance.CollectMode);

        // Selecting the shopping tab before hiding the panel leaves the shopping page active for
        // the next time the panel opens.
        shopping_toggle.isOn = true;

        gameObject.SetActive(false);
    }

    private void OnLoaded(GameData data)
    {
        // Only hides the collector; an unlocked save leaves it as laid out in the scene.
        if (!data.isUnlockedMushroomCollector)
        {
            collectallmushroom_longpressbutton.gameObject.SetActive(false);
            collectallmushroom_gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        // When the garden is at or above capacity, the full-garden tip appears each time the panel
        // opens, unless no save is loaded yet or the player has opted out; the tip's toggle result
        // is stored as that opt-out flag.
        if (MonoSingleton<Garden>.Instance.currentMushroom >= MonoSingleton<Garden>.Instance.maxMushroom)
        {
            if (MonoSingleton<SaveManager>.Instance.gameData == null) return;
            if (!MonoSingleton<SaveManager>.Instance.gameData.neverShowMaxMushroomTip)
            {
                MonoSingleton<Tips>.Instance.ShowTip(MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization(51), MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization((uint)TipUI.Common), 1f, 1f, (isOn) =>
                {
                    MonoSingleton<SaveManager>.Instance.gameData.neverShowMaxMushroomTip = isOn;
                });
            }
        }
    }

    private void OnLongPress(float progress)
    {
        // Blends from plain white at progress 0 to the full tint at 1; for example, 0.5 gives the
        // colour halfway between them.
        collectallmushroom_image.color = Color.Lerp(Color.white, collectAllMushroomColor, progress);
    }

    private void OnLongPressUp()
    {
        collectallmushroom_image.color = Color.white;
    }

    /// <summary>
    /// The listener shows target while its toggle is on and hides it when off; a page that has just
    /// been shown also plays the page sound and sets the scrollbar.
    /// </summary>
    private void SetToggleValueChange(Toggle toggle, RectTransform target)
    {
        toggle.onValueChanged.AddListener((value) =>
        {
            target.gameObject.SetActive(value);
            if (!value) return;

            MonoSingleton<AudioManager>.Instance.PlaySFX("UIPage");

            // The shopping page leaves the scrollbar as it was, the settings page hides it and any
            // other page shows it.
            if (target == shoppingpage_recttransform) return;

            scrollbar_recttransform.gameObject.SetActive(target != settingpage_recttransform);
        });
    }

    private void OnCoinChanged(int beforeCoin, int coin)
    {
        coinnums_textmeshprougui.text = coin.ToString();
    }

    /// <summary>
    /// Writes "current/max", so 7 mushrooms with a maximum of 20 gives "7/20"; the maximum is read
    /// from the garden on every call.
    /// </summary>
    private void OnMushroomChanged(int currentMushroomNums)
    {
        _mushroomNumsStringBuilder.Clear();
        _mushroomNumsStringBuilder.Append(currentMushroomNums.ToString());
        _mushroomNumsStringBuilder.Append("/");
        _mushroomNumsStringBuilder.Append(MonoSingleton<Garden>.Instance.maxMushroom.ToString());

        mushroomnums_textmeshprougui.text = _mushroomNumsStringBuilder.ToString();
    }

    private void WaterButtonClick()
    {
        water.ShowWater();
        MonoSingleton<WoodBox>.Instance.CloseBox();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // The null camera maps screen points as for a screen-space overlay canvas; if the point
        // can't be mapped, the previous offset is kept.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_rectTransform, eventData.position, null, out var worldPoint))
        {
            _pointerOffset = _rectTransform.position - worldPoint;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_rectTransform, eventData.position, null, out var worldPoint))
        {
            // Adding the stored offset keeps the point first pressed under the pointer throughout
            // the drag.
            _rectTransform.position = _pointerOffset + worldPoint;
        }
    }

    public void OpenMushroomList()
    {
        // When this turns the toggle on, its listener shows the mushroom list page.
        mushroomlist_toggle.isOn = true;
    }
}
