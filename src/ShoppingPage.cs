/*
 * Runs a shop screen with two modes: hatching mushroom eggs and buying or placing garden
 * ornaments. Start looks up widgets from two reference components, binds toggles, arrows and
 * long-press events, and asks a data channel for every ornament asset to fill a list view. On the
 * egg side, the selected egg index decides which price and rarity weights BuyEgg gets; BuyEgg
 * checks garden room, charges, draws a rarity and spawns a mushroom that a callback fills and
 * registers. On the ornament side, selecting an item records its price, IDs and library state in
 * the _current* fields, and the long-press and click handlers read those fields to charge, update
 * the saved library entry and place the ornament.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Z.Core.Localization;
using Z.UI;

public class ShoppingPage : MonoBehaviour
{
    /// <summary>
    /// Reused for every chance label so each label is built in the same buffer; it is cleared
    /// before each value.
    /// </summary>
    private readonly StringBuilder _chanceTextBuilder = new(10);
    private int _buyEggTimes;
    /// <summary>
    /// Index of the egg on show, 0 to 5 in the order normal, rarity, super rarity, epic, legendary,
    /// dlc. It matches both the eggRarities index and the CircularLayoutGroup slot.
    /// </summary>
    public int _currentEggIndex;

    public OrnamentPageUIScriptableObject ornamentConfig;
    /// <summary>
    /// -1 means no list item is selected yet. OnItemRender compares against this to decide which
    /// cell gets the visible highlight.
    /// </summary>
    public int _currentOrnamentIndex = -1;
    /// <summary>
    /// Holds the objectID of the selected ornament. BuyOrnament, BuyBoughtOrnament and
    /// GenerateOrnament turn it back into a string as a library key or a data request ID.
    /// </summary>
    private readonly StringBuilder _currentOrnamentID = new(100);
    private uint _currentOrnamentNameID;
    /// <summary>
    /// Set by the selection handler to the name ID plus one, and read again by OnChangeLanguage to
    /// rebuild the description text.
    /// </summary>
    private uint _currentOrnamentDescriptionID;
    /// <summary>
    /// Base price of the selected ornament. A first purchase charges twice this, and a repurchase
    /// charges it once.
    /// </summary>
    private int _currentPrice;

    /// <summary>
    /// ui holds the widgets for the list, egg area and mode toggles. detailui holds the ornament
    /// detail panel and its purchase button.
    /// </summary>
    public UIReferenceComponent ui;
    public UIReferenceComponent detailui;


    [SerializeField] private Sprite normalBack;
    [SerializeField] private Sprite demoLockBack;
    /// <summary>
    /// Anchored positions for the price label: pressedPricePos is applied when a long press starts,
    /// and defaultPricePos is restored on release.
    /// </summary>
    [SerializeField] private Vector2 defaultPricePos;
    [SerializeField] private Vector2 pressedPricePos;

    #region OrnamentPurchase

    private ListView ornamentlist_listview;
    private ToggleGroup ornamentlist_togglegroup;
    private List<ScriptableObject> ornamentlist;
    private RectTransform ornamentshop_recttransform;
    private TextMeshProUGUI ornamentname_textmeshprougui;

    private Image layericon_image;
    private Image ornamentimage_image;
    private TextMeshProUGUI ornamentdescription_textmeshprougui;

    private Button ornamentbutton_button;
    private Image ornamentbutton_image;
    private TextMeshProUGUI ornamentprice_textmeshprougui;

    private LongPressButton ornamentbutton_longpressbutton;
    private Image progress_image;

    #endregion
    
    #region EggPurchase

    private Toggle egg_normal_toggle;
    private Toggle egg_rarity_toggle;
    private Toggle egg_superrarity_toggle;
    private Toggle egg_epic_toggle;
    private Toggle egg_legendary_toggle;
    private Toggle egg_dlc_toggle;

    [HideInInspector] public EggDetail eggdetail_eggdetail;

    /// <summary>
    /// Multicast callback run after each successful egg purchase. Start subscribes SaveData first
    /// and ShowEggTip second, and they run in that order.
    /// </summary>
    public Action onBuyMushroomAction;
    
    public Sprite egg_normal_sprite;
    public Sprite egg_rarity_sprite;
    public Sprite egg_superrarity_sprite;
    public Sprite egg_epic_sprite;
    public Sprite egg_legendary_sprite;
    public Sprite egg_dlc_sprite;

    /// <summary>
    /// Rarity drawn by BuyEgg just before spawning, and read by HandleMushroomSpawnCallback to
    /// fetch matching mushroom data.
    /// </summary>
    private MushRoomRarity _currentRarity;

    #endregion

    private Toggle ornamentlisttoogle_toggle;
    private Toggle eggbtn_toggle;
    private RectTransform eggs_recttransform;
    private CircularLayoutGroup eggs_circularlayoutgroup;
    private Button leftarrow_button;
    private Button rightarrow_button;
    private RectTransform scrollbar_recttransform;

    /// <summary>
    /// 按钮是否购买后切换为放置
    /// </summary>
    private bool _isBought = false;

    private void Start()
    {
        // Every widget lookup comes before Raise_All_SO below, because HandleDataCallback writes
        // to ornamentlist_listview.
        ornamentshop_recttransform = ui.GetUI<RectTransform>("OrnamentShop_RectTransform");
        ornamentlist_listview = ui.GetUI<ListView>("OrnamentList_ListView");
        eggs_recttransform = ui.GetUI<RectTransform>("Eggs_RectTransform");
        ornamentlist_togglegroup = ui.GetUI<ToggleGroup>("OrnamentList_ToggleGroup");
        ornamentlisttoogle_toggle = ui.GetUI<Toggle>("OrnamentListToogle_Toggle");
        eggbtn_toggle = ui.GetUI<Toggle>("eggBtn_Toggle");
        ornamentname_textmeshprougui = detailui.GetUI<TextMeshProUGUI>("OrnamentName_TextMeshProUGUI");
        layericon_image = detailui.GetUI<Image>("LayerIcon_Image");
        ornamentimage_image = detailui.GetUI<Image>("OrnamentImage_Image");
        ornamentdescription_textmeshprougui = detailui.GetUI<TextMeshProUGUI>("OrnamentDescription_TextMeshProUGUI");
        ornamentbutton_button = detailui.GetUI<Button>("OrnamentButton_Button");
        ornamentbutton_image = detailui.GetUI<Image>("OrnamentButton_Image");
        ornamentprice_textmeshprougui = detailui.GetUI<TextMeshProUGUI>("OrnamentPrice_TextMeshProUGUI");
        ornamentbutton_longpressbutton = detailui.GetUI<LongPressButton>("OrnamentButton_LongPressButton");
        progress_image = detailui.GetUI<Image>("progress_Image");

        // The four long-press stages map to: move the price label, fill the progress bar, reset on
        // release, and charge on completion.
        ornamentbutton_longpressbutton.onLongPressStart.AddListener(PressTextPos);
        ornamentbutton_longpressbutton.onLongPress.AddListener(BuyOrnamentProgress);
        ornamentbutton_longpressbutton.onLongPressEnd.AddListener(BuyOrnamentButtonUp);
        ornamentbutton_longpressbutton.onLongPressFinished.AddListener(BuyOrnament);

        // Supplies the ornament assets to HandleDataCallback, which sizes the list view and binds
        // its item renderer.
        MonoSingleton<DataEventChannel>.Instance.Raise_All_SO("ORNAMENT", HandleDataCallback);

        egg_normal_toggle = ui.GetUI<Toggle>("egg_normal_Toggle");
        egg_rarity_toggle = ui.GetUI<Toggle>("egg_rarity_Toggle");
        egg_superrarity_toggle = ui.GetUI<Toggle>("egg_superRarity_Toggle");
        egg_epic_toggle = ui.GetUI<Toggle>("egg_epic_Toggle");
        egg_legendary_toggle = ui.GetUI<Toggle>("egg_legendary_Toggle");
        egg_dlc_toggle = ui.GetUI<Toggle>("egg_dlc_Toggle");
        eggdetail_eggdetail = ui.GetUI<EggDetail>("EggDetail_EggDetail");
        eggs_circularlayoutgroup = ui.GetUI<CircularLayoutGroup>("eggs_CircularLayoutGroup");
        leftarrow_button = ui.GetUI<Button>("LeftArrow_Button");
        rightarrow_button = ui.GetUI<Button>("RightArrow_Button");
        scrollbar_recttransform = ui.GetUI<RectTransform>("ScrollBar_RectTransform");


        egg_normal_toggle.onValueChanged.AddListener(NormalEggClick);
        egg_rarity_toggle.onValueChanged.AddListener(RarityEggClick);
        egg_superrarity_toggle.onValueChanged.AddListener(SuperRarityEggClick);
        egg_epic_toggle.onValueChanged.AddListener(EpicEggClick);
        egg_legendary_toggle.onValueChanged.AddListener(LegendaryEggClick);
        egg_dlc_toggle.onValueChanged.AddListener(DlcEggClick);
        leftarrow_button.onClick.AddListener(LeftArrowButtonClicked);
        rightarrow_button.onClick.AddListener(RightArrowButtonClicked);

        // The Invoke calls below run the handlers directly without changing any toggle's isOn.
        // This opens the egg view, hides the ornament shop and scrollbar, and fills the detail
        // panel for the normal egg. Because _currentEggIndex starts at 0, the normal handler shows
        // chance text but does not rotate.
        ornamentlisttoogle_toggle.onValueChanged.AddListener(OnOrnamentToggleClick);
        eggbtn_toggle.onValueChanged.AddListener(OnEggToggleClick);
        eggbtn_toggle.onValueChanged.Invoke(true);
        egg_normal_toggle.onValueChanged.Invoke(true);
        ornamentlist_listview.gameObject.SetActive(false);

        GameManager.Instance.localizationMgr.OnLanguageChangeCallback += OnChangeLanguage;
        onBuyMushroomAction += SaveManager.Instance.SaveData;
        onBuyMushroomAction += ShowEggTip;
    }


    /// <summary>
    /// Shows the egg hint after each purchase until the player ticks the box. The callback stores
    /// the tick state in the save data, and that flag gates the next call.
    /// </summary>
    void ShowEggTip()
    {
        if (SaveManager.Instance.gameData.neverShowMushroomEggTip == false)
        {
            Tips.Instance.ShowTip(GameManager.Instance.localizationMgr.GetLocalization(50),
                GameManager.Instance.localizationMgr.GetLocalization((uint)TipUI.Common)
                , 1,
                (isOn) => { SaveManager.Instance.gameData.neverShowMushroomEggTip = isOn; });
        }
    }

    void PressTextPos()
    {
        ornamentprice_textmeshprougui.rectTransform.anchoredPosition = pressedPricePos;
    }

    /// <summary>
    /// On the first enable this runs before Start, so scrollbar_recttransform is still null and the
    /// method returns early. On later enables the scrollbar is shown only while the ornament toggle
    /// is on.
    /// </summary>
    private void OnEnable()
    {
        if (scrollbar_recttransform == null) return;
        scrollbar_recttransform.gameObject.SetActive(ornamentlisttoogle_toggle.isOn);
    }

    /// <summary>
    /// Re-reads the stored name and description IDs in the new language. Double quotes are stripped
    /// from the description the same way the selection handler does.
    /// </summary>
    private void OnChangeLanguage(LocalizationManager.ELanguageType languageType)
    {
        ornamentname_textmeshprougui.text =
            GameManager.Instance.localizationMgr.GetLocalization(_currentOrnamentNameID);
        ornamentdescription_textmeshprougui.text =
            GameManager.Instance.localizationMgr.GetLocalization(_currentOrnamentDescriptionID).Replace("\"", "");
    }

    /// <summary>
    /// Fills five labels from ornamentConfig.eggRarities[index], each as its range plus a percent
    /// sign. For example, normalRange 60 gives "60%". An index outside the array throws.
    /// </summary>
    private void ShowEggChanceRarityText(int index)
    {
        _chanceTextBuilder.Clear();
        _chanceTextBuilder.Append(ornamentConfig.eggRarities[index].normalRange);
        _chanceTextBuilder.Append("%");
        eggdetail_eggdetail.normalChangeText.text = _chanceTextBuilder.ToString();
        _chanceTextBuilder.Clear();
        _chanceTextBuilder.Append(ornamentConfig.eggRarities[index].rarityRange);
        _chanceTextBuilder.Append("%");
        eggdetail_eggdetail.rarityChangeText.text = _chanceTextBuilder.ToString();
        _chanceTextBuilder.Clear();
        _chanceTextBuilder.Append(ornamentConfig.eggRarities[index].epicRange);
        _chanceTextBuilder.Append("%");
        eggdetail_eggdetail.epicChangeText.text = _chanceTextBuilder.ToString();
        _chanceTextBuilder.Clear();
        _chanceTextBuilder.Append(ornamentConfig.eggRarities[index].legendaryRange);
        _chanceTextBuilder.Append("%");
        eggdetail_eggdetail.legendaryChangeText.text = _chanceTextBuilder.ToString();
        _chanceTextBuilder.Clear();
        _chanceTextBuilder.Append(ornamentConfig.eggRarities[index].dlcRange);
        _chanceTextBuilder.Append("%");
        eggdetail_eggdetail.dlcChangeText.text = _chanceTextBuilder.ToString();
    }

    #region EggPurchase

    /// <summary>
    /// The part before the isOn check runs on both on and off events. Whichever egg handler runs
    /// last therefore decides the sprite, price text and purchase listener shown in the egg detail.
    /// </summary>
    private void NormalEggClick(bool isOn)
    {
        eggdetail_eggdetail.SetImage(egg_normal_sprite);

        eggdetail_eggdetail.priceText.text = ornamentConfig.normalEggPrice.ToString();
        // Clearing runtime listeners before binding leaves a single purchase listener on the
        // long-press button, tied to this egg. The lambda reads the price from ornamentConfig when
        // the press finishes, not when it is bound.
        eggdetail_eggdetail.get1EggLongPressButton.onLongPressFinished.RemoveAllListeners();
        eggdetail_eggdetail.get1EggLongPressButton.onLongPressFinished.AddListener(() =>
            BuyEgg(0, ornamentConfig.normalEggPrice, "1_3_openStar", "leaf_green"));

        eggdetail_eggdetail.mushroomNameText.text = "";

        eggdetail_eggdetail.openLightAnimator.SetTrigger(EggDetail.Click);
        eggdetail_eggdetail.openStarsAnimator.Play("Default");
        if (isOn == false)
        {
            return;
        }

        ShowEggChanceRarityText(0);


        // Re-selecting the egg already shown skips the rotation and its sound.
        if (_currentEggIndex == 0)
        {
            return;
        }

        eggs_circularlayoutgroup.RotateToIndex(0, 0.5f);

        _currentEggIndex = 0;

        MonoSingleton<AudioManager>.Instance.PlaySFX("EggRotate");
    }

    private void RarityEggClick(bool isOn)
    {
        eggdetail_eggdetail.SetImage(egg_rarity_sprite);
        eggdetail_eggdetail.priceText.text = ornamentConfig.rarityEggPrice.ToString();
        eggdetail_eggdetail.get1EggLongPressButton.onLongPressFinished.RemoveAllListeners();
        eggdetail_eggdetail.get1EggLongPressButton.onLongPressFinished.AddListener(() => BuyEgg(1,
            ornamentConfig.rarityEggPrice, "1_3_openStar", "leaf_green"));
        eggdetail_eggdetail.mushroomNameText.text = "";

        eggdetail_eggdetail.openLightAnimator.SetTrigger(EggDetail.Click);
        eggdetail_eggdetail.openStarsAnimator.Play("Default");
        if (isOn == false)
        {
            return;
        }

        // Here the index check comes before ShowEggChanceRarityText, so the chance labels refresh
        // only when the shown egg changes to this one.
        if (_currentEggIndex == 1)
        {
            return;
        }

        ShowEggChanceRarityText(1);

        eggs_circularlayoutgroup.RotateToIndex(1, 0.5f);

        _currentEggIndex = 1;

        MonoSingleton<AudioManager>.Instance.PlaySFX("EggRotate");
    }

    private void SuperRarityEggClick(bool isOn)
    {
        eggdetail_eggdetail.SetImage(egg_superrarity_sprite);
        eggdetail_eggdetail.priceText.text = ornamentConfig.superRarityEggPrice.ToString();
        eggdetail_eggdetail.get1EggLongPressButton.onLongPressFinished.RemoveAllListeners();
        eggdetail_eggdetail.get1EggLongPressButton.onLongPressFinished.AddListener(() => BuyEgg(2,
            ornamentConfig.superRarityEggPrice, "1_3_openStar", "leaf_green"));
        eggdetail_eggdetail.mushroomNameText.text = "";

        eggdetail_eggdetail.openLightAnimator.SetTrigger(EggDetail.Click);
        eggdetail_eggdetail.openStarsAnimator.Play("Default");
        if (isOn == false)
        {
            return;
        }

        ShowEggChanceRarityText(2);

        if (_currentEggIndex == 2)
        {
            return;
        }

        eggs_circularlayoutgroup.RotateToIndex(2, 0.5f);

        _currentEggIndex = 2;

        MonoSingleton<AudioManager>.Instance.PlaySFX("EggRotate");
    }

    private void EpicEggClick(bool isOn)
    {
        eggdetail_eggdetail.SetImage(egg_epic_sprite);
        eggdetail_eggdetail.priceText.text = ornamentConfig.epicEggPrice.ToString();
        eggdetail_eggdetail.get1EggLongPressButton.onLongPressFinished.RemoveAllListeners();
        eggdetail_eggdetail.get1EggLongPressButton.onLongPressFinished.AddListener(() => BuyEgg(3,
            ornamentConfig.epicEggPrice, "4_openStar", "leaf_green"));
        eggdetail_eggdetail.mushroomNameText.text = "";

        eggdetail_eggdetail.openLightAnimator.SetTrigger(EggDetail.Click);
        eggdetail_eggdetail.openStarsAnimator.Play("Default");
        if (isOn == false)
        {
            return;
        }

        ShowEggChanceRarityText(3);

        if (_currentEggIndex == 3)
        {
            return;
        }

        eggs_circularlayoutgroup.RotateToIndex(3, 0.5f);

        _currentEggIndex = 3;

        MonoSingleton<AudioManager>.Instance.PlaySFX("EggRotate");
    }

    private void LegendaryEggClick(bool isOn)
    {
        eggdetail_eggdetail.SetImage(egg_legendary_sprite);
        eggdetail_eggdetail.priceText.text = ornamentConfig.legendaryEggPrice.ToString();
        eggdetail_eggdetail.get1EggLongPressButton.onLongPressFinished.RemoveAllListeners();
        eggdetail_eggdetail.get1EggLongPressButton.onLongPressFinished.AddListener(() => BuyEgg(4,
            ornamentConfig.legendaryEggPrice, "5_openStar", "leaf_yellow"));
        eggdetail_eggdetail.mushroomNameText.text = "";

        eggdetail_eggdetail.openLightAnimator.SetTrigger(EggDetail.Click);
        eggdetail_eggdetail.openStarsAnimator.Play("Default");
        if (isOn == false)
        {
            return;
        }

        ShowEggChanceRarityText(4);


        if (_currentEggIndex == 4)
        {
            return;
        }

        eggs_circularlayoutgroup.RotateToIndex(4, 0.5f);

        _currentEggIndex = 4;

        MonoSingleton<AudioManager>.Instance.PlaySFX("EggRotate");
    }

    private void DlcEggClick(bool isOn)
    {
        eggdetail_eggdetail.SetImage(egg_dlc_sprite);
        eggdetail_eggdetail.priceText.text = ornamentConfig.dlcEggPrice.ToString();
        eggdetail_eggdetail.get1EggLongPressButton.onLongPressFinished.RemoveAllListeners();
        eggdetail_eggdetail.get1EggLongPressButton.onLongPressFinished.AddListener(() => BuyEgg(5,
            ornamentConfig.dlcEggPrice, "5_openStar", "leaf_yellow"));
        eggdetail_eggdetail.mushroomNameText.text = "";

        eggdetail_eggdetail.openLightAnimator.SetTrigger(EggDetail.Click);
        eggdetail_eggdetail.openStarsAnimator.Play("Default");
        if (isOn == false)
        {
            return;
        }

        ShowEggChanceRarityText(5);


        if (_currentEggIndex == 5)
        {
            return;
        }

        eggs_circularlayoutgroup.RotateToIndex(5, 0.5f);

        _currentEggIndex = 5;

        MonoSingleton<AudioManager>.Instance.PlaySFX("EggRotate");
    }

    /// <summary>
    /// The checks run in a fixed order: garden capacity first, then a free spawn position, then
    /// payment. Money is taken only after a slot and a position are known. Any failed check returns
    /// before a rarity is drawn or anything is spawned.
    /// </summary>
    private void BuyEgg(int eggRarityIndex, int price, string openStarAnimationName, string leafAnimationName)
    {
        // At or above the cap, the garden arrow hint always shows. The text tip shows only until
        // its never-show flag is set.
        if (Garden.Instance.currentMushroom >= Garden.Instance.maxMushroom)
        {
            Tips.Instance.ArrowMushroom();
            if (SaveManager.Instance.gameData.neverShowMaxMushroomTip == false)
            {
                Tips.Instance.ShowTip(GameManager.Instance.localizationMgr.GetLocalization(51),
                    GameManager.Instance.localizationMgr.GetLocalization((uint)TipUI.Common)
                    , 1, 1,
                    (isOn) => { SaveManager.Instance.gameData.neverShowMaxMushroomTip = isOn; });
            }


            return;
        }

        Vector2 pos = Vector2.zero;
        if (!Garden.Instance.GetRandomEnoughPosition(ref pos))
        {
            return;
        }

        if (!GameManager.Instance.BuyItem(price))
        {
            return;
        }

        // _currentRarity must be set before SpawnMushroom, because HandleMushroomSpawnCallback
        // reads it to pick the mushroom data.
        _currentRarity = GetMushroomRarity(ornamentConfig.eggRarities[eggRarityIndex]);

        MonoSingleton<MushRoomPool>.Instance.SpawnMushroom(pos, HandleMushroomSpawnCallback);

        // The opening animations start here even if the spawn callback later finds no data and
        // destroys the mushroom.
        eggdetail_eggdetail.openStarsAnimator.Play(openStarAnimationName);
        eggdetail_eggdetail.openLeafAnimator.Play(leafAnimationName, 0, 0);

        MonoSingleton<AudioManager>.Instance.PlaySFX("UIPurchase");


        onBuyMushroomAction?.Invoke();
    }

    /// <summary>
    /// Wraps around the six eggs: stepping left from 0 gives 5.
    /// </summary>
    private void LeftArrowButtonClicked()
    {
        int newEggIndex = _currentEggIndex - 1;
        if (newEggIndex < 0)
        {
            newEggIndex = 5;
        }

        SetEggByIndex(newEggIndex);
    }

    /// <summary>
    /// Wraps forward: stepping right from 5 gives 0.
    /// </summary>
    private void RightArrowButtonClicked()
    {
        int newEggIndex = _currentEggIndex + 1;
        if (newEggIndex > 5)
        {
            newEggIndex = 0;
        }

        SetEggByIndex(newEggIndex);
    }

    /// <summary>
    /// Turning a toggle on fires its onValueChanged handler only if its value changes, so selecting
    /// the egg already on does nothing. Indices outside 0 to 5 are ignored.
    /// </summary>
    private void SetEggByIndex(int index)
    {
        switch (index)
        {
            case 0:
                egg_normal_toggle.isOn = true;
                break;
            case 1:
                egg_rarity_toggle.isOn = true;
                break;
            case 2:
                egg_superrarity_toggle.isOn = true;
                break;
            case 3:
                egg_epic_toggle.isOn = true;
                break;
            case 4:
                egg_legendary_toggle.isOn = true;
                break;
            case 5:
                egg_dlc_toggle.isOn = true;
                break;
        }
    }
    #endregion

    /// <summary>
    /// The sound plays on both on and off events of the ornament toggle.
    /// </summary>
    private void OnOrnamentToggleClick(bool isOn)
    {
        ornamentlist_listview.gameObject.SetActive(isOn);
        ornamentshop_recttransform.gameObject.SetActive(isOn);

        
        MonoSingleton<AudioManager>.Instance.PlaySFX("EggOrnamentBtn");
    }

    /// <summary>
    /// Shows the egg area and hides the ornament shop and its scrollbar, or the reverse when isOn
    /// is false.
    /// </summary>
    private void OnEggToggleClick(bool isOn)
    {
        eggs_recttransform.gameObject.SetActive(isOn);

        ornamentshop_recttransform.gameObject.SetActive(!isOn);

        scrollbar_recttransform.gameObject.SetActive(!isOn);
    }

    #region EggPurchase

    /// <summary>
    /// Runs once per hatched mushroom. If the data source returns no MushRoomSO, the spawned
    /// object is destroyed and nothing is added to the garden.
    /// </summary>
    private void HandleMushroomSpawnCallback(MushRoom mushroom)
    {
        bool hasData = false;
        // hasData is read as soon as Raise_Rarity returns. Only a callback that runs during this
        // call and yields a MushRoomSO keeps the mushroom.
        MonoSingleton<DataEventChannel>.Instance.Raise_Rarity(_currentRarity, (so) =>
        {
            var soTemp = so as MushRoomSO;

            if (soTemp == null)
            {
                return;
            }

            hasData = true;
            // The hatch preview uses the first sprite of the first growth level, so each
            // MushRoomSO needs at least one level with one sprite.
            eggdetail_eggdetail.SetMushroomImage(soTemp.mushroomPerLevels[0].sprites[0]);

            mushroom.InitMushroomData(soTemp);
            mushroom.GrowUp();
            // Sets a fixed starting water value of 60 after GrowUp and before the egg-hatch
            // coroutine starts.
            mushroom.currentWater = 60;
            StartCoroutine(mushroom.InitFromEgg());
        });

        // The registry may not call back at all when the rarity has no mushroom on offer.
        if (!hasData)
        {
            Destroy(mushroom.gameObject);
            return;
        }

        // Legendary and Dlc share the same sound and effect. A rarity not listed here plays
        // neither but is still added to the garden below.
        switch (mushroom.mushRoomSO.rarity)
        {
            case MushRoomRarity.Normal:
                MonoSingleton<AudioManager>.Instance.PlaySFX("eggLevel1");
                eggdetail_eggdetail.openLightAnimator.Play("1_openEffect", 0, 0);
                break;
            case MushRoomRarity.Rarity:
                MonoSingleton<AudioManager>.Instance.PlaySFX("eggLevel2");
                eggdetail_eggdetail.openLightAnimator.Play("3_openEffect", 0, 0);
                break;
            case MushRoomRarity.Epic:
                MonoSingleton<AudioManager>.Instance.PlaySFX("eggLevel3");
                eggdetail_eggdetail.openLightAnimator.Play("4_openEffect", 0, 0);
                break;
            case MushRoomRarity.Legendary:
                MonoSingleton<AudioManager>.Instance.PlaySFX("eggLevel4");
                eggdetail_eggdetail.openLightAnimator.Play("5_openEffect", 0, 0);
                break;
            case MushRoomRarity.Dlc:
                MonoSingleton<AudioManager>.Instance.PlaySFX("eggLevel4");
                eggdetail_eggdetail.openLightAnimator.Play("5_openEffect", 0, 0);
                break;
        }

        // The garden counter is raised here, not in BuyEgg, so a destroyed spawn does not count
        // toward the cap checked at the top of BuyEgg.
        Garden.Instance.AddCurrentMushroom(mushroom);
        Garden.Instance.currentMushroom++;
        Garden.Instance.OnMushroomChanged?.Invoke(Garden.Instance.currentMushroom);

        eggdetail_eggdetail.mushroomNameText.text =
            GameManager.Instance.localizationMgr.GetLocalization(mushroom.mushRoomSO.objectNameID);

        // The counter resets only when the tip shows. For example, the fifth hatch shows it and
        // sets the counter to 0, and the next tip needs five more hatches. Once the never-show
        // flag is set, the counter keeps counting but nothing shows.
        _buyEggTimes++;
        if (SaveManager.Instance.gameData.neverShowMushroomBuyEgg5TimesTip == false && _buyEggTimes >= 5)
        {
            _buyEggTimes = 0;
            Tips.Instance.ShowTip(GameManager.Instance.localizationMgr.GetLocalization(71),
                GameManager.Instance.localizationMgr.GetLocalization((uint)TipUI.Common)
                , 1, 1,
                (isOn) => { SaveManager.Instance.gameData.neverShowMushroomBuyEgg5TimesTip = isOn; });
        }
    }

    /// <summary>
    /// Weighted draw over cumulative ranges. Random.Range with ints excludes the upper bound, so
    /// randomValue lies in 0 to total minus 1. dlcRange is not summed, so with non-negative ranges
    /// and a positive total the draw ends at Legendary at the latest. Dlc is returned only when the
    /// four ranges sum to zero, since Random.Range(0, 0) yields 0 and no check passes.
    /// </summary>
    private MushRoomRarity GetMushroomRarity(eggRarity eggrarity)
    {
        // 计算总概率
        int totalProbability = eggrarity.normalRange + eggrarity.rarityRange + eggrarity.epicRange +
                               eggrarity.legendaryRange;

        // 生成一个在0到总概率之间的随机数
        int randomValue = UnityEngine.Random.Range(0, totalProbability);

        // 累加概率，根据随机数确定落在哪个稀有度区域
        int cumulativeProbability = 0;

        // Example with ranges 60, 25, 10 and 5: total is 100. A roll of 72 fails 72 < 60, then
        // passes 72 < 85, so the result is Rarity. A roll of 97 passes only at 97 < 100, giving
        // Legendary.
        cumulativeProbability += eggrarity.normalRange;
        if (randomValue < cumulativeProbability)
        {
            return MushRoomRarity.Normal;
        }

        cumulativeProbability += eggrarity.rarityRange;
        if (randomValue < cumulativeProbability)
        {
            return MushRoomRarity.Rarity;
        }

        cumulativeProbability += eggrarity.epicRange;
        if (randomValue < cumulativeProbability)
        {
            return MushRoomRarity.Epic;
        }

        cumulativeProbability += eggrarity.legendaryRange;
        if (randomValue < cumulativeProbability)
        {
            return MushRoomRarity.Legendary;
        }

        return MushRoomRarity.Dlc;
    }

    #endregion

    #region OrnamentPurchase

    /// <summary>
    /// Keeps the asset list for OnItemRender to index into and sets the item count. Each call adds
    /// one more OnItemRender listener to the list view.
    /// </summary>
    private void HandleDataCallback(List<ScriptableObject> data)
    {
        ornamentlist = data;
        ornamentlist_listview.numItems = (uint)data.Count;
        ornamentlist_listview.onItemRender.AddListener(OnItemRender);
    }

    /// <summary>
    /// Builds one list cell for data index index. Entries that are not OrnamentSO leave the cell as
    /// it was.
    /// </summary>
    private void OnItemRender(int index, UIReferenceComponent uiComponent)
    {
        var ornament = ornamentlist[index] as OrnamentSO;

        if (ornament == null)
        {
            return;
        }

        Image ornamentsprite_image = uiComponent.GetUI<Image>("OrnamentSprite_Image");
        Toggle ornament_toggle = uiComponent.GetUI<Toggle>("Ornament_Toggle");

        Image selected_image = uiComponent.GetUI<Image>("Selected_Image");
        Image background_image = uiComponent.GetUI<Image>("Background_Image");

        // Only the cell whose index matches the current selection gets an opaque highlight. All
        // others get alpha 0.
        if (index == _currentOrnamentIndex)
        {
            selected_image.color = new Color(1, 1, 1, 1);
            _currentOrnamentIndex = index;
        }
        else
        {
            selected_image.color = new Color(1, 1, 1, 0);
        }

        ornamentsprite_image.enabled = true;

        background_image.sprite = normalBack;

        ornament_toggle.interactable = true;

        ornamentsprite_image.sprite = ornament.ornamentCatalogSprite;
        // Sprite.pivot is in pixels, and RectTransform.pivot is normalized. For example, a pivot
        // of (32, 16) on a 64 by 64 sprite becomes (0.5, 0.25), which keeps the cell image
        // anchored where the sprite's own pivot is.
        Vector2 ornamentsprite_image_normalize_pivot = new Vector2(
            ornament.ornamentCatalogSprite.pivot.x / ornament.ornamentCatalogSprite.rect.size.x,
            ornament.ornamentCatalogSprite.pivot.y / ornament.ornamentCatalogSprite.rect.size.y);

        ornamentsprite_image.rectTransform.pivot = ornamentsprite_image_normalize_pivot;
        ornamentsprite_image.SetNativeSize();
        ornament_toggle.group = ornamentlist_togglegroup;
        // Clearing first keeps one selection handler per toggle when the same cell UI is rendered
        // again. The handler captures this call's index, ornament and selected_image.
        ornament_toggle.onValueChanged.RemoveAllListeners();
        // Runs on both on and off events. The highlight differs between them, but the detail panel
        // is rebuilt either way, so the last event decides what the panel shows. Each run also
        // shows the button again and clears _isBought before the library state picks the button
        // mode.
        ornament_toggle.onValueChanged.AddListener((value) =>
        {
            ornamentbutton_button.gameObject.SetActive(true);
            _isBought = false;

            if (value == true)
            {
                selected_image.color = new Color(1, 1, 1, 1);

                _currentOrnamentIndex = index;
                MonoSingleton<AudioManager>.Instance.PlaySFX("UIOrnamentSelect");
            }
            else
            {
                selected_image.color = new Color(1, 1, 1, 0);
            }

            _currentPrice = ornament.objectPrice;
            _currentOrnamentNameID = ornament.objectNameID;
            ornamentname_textmeshprougui.text =
                GameManager.Instance.localizationMgr.GetLocalization(_currentOrnamentNameID);
            switch (ornament.ornamentLayer)
            {
                case OrnamentLayer.Front:
                    layericon_image.sprite = ornamentConfig.frontLayerIcon;
                    break;
                case OrnamentLayer.Middle:
                    layericon_image.sprite = ornamentConfig.midLayerIcon;
                    break;
                case OrnamentLayer.Back:
                    layericon_image.sprite = ornamentConfig.backLayerIcon;
                    break;
            }

            ornamentimage_image.sprite = ornament.ornamentCatalogBigSprite;
            // The description text uses the ID right after the name ID.
            _currentOrnamentDescriptionID = ornament.objectNameID + 1;
            ornamentdescription_textmeshprougui.text = GameManager.Instance.localizationMgr
                .GetLocalization(_currentOrnamentDescriptionID).Replace("\"", "");

            _currentOrnamentID.Clear();
            _currentOrnamentID.Append(ornament.objectID);
            // An ornament never seen before gets a library entry marked not bought. Every later
            // branch and BuyBoughtOrnament can then look it up by objectID.
            if (!SaveManager.Instance.gameData.OrnamentDatasInLibrary.ContainsKey(ornament.objectID))
            {
                SaveManager.Instance.gameData.OrnamentDatasInLibrary.Add(ornament.objectID,
                    new OrnamentDataInLibrary(false));
            }

            var ornamentdatainlibrary = SaveManager.Instance.gameData.OrnamentDatasInLibrary[ornament.objectID];
            // Three button modes: with storage, the button is a place button, long press is
            // disabled, and a click spawns the ornament. If never bought, it is a purchase at
            // double price. If bought but not stored, it is a repurchase at the base price. For
            // example, objectPrice 30 shows 60 first and 30 for a repurchase.
            if (ornamentdatainlibrary.hasStorage)
            {
                ornamentprice_textmeshprougui.gameObject.SetActive(false);
                ornamentbutton_image.sprite = ornamentConfig.placeButton;
                SpriteState ornamentbutton_image_spritestate = ornamentbutton_button.spriteState;
                ornamentbutton_image_spritestate.pressedSprite = ornamentConfig.placeButtonPressDown;
                ornamentbutton_button.spriteState = ornamentbutton_image_spritestate;
                ornamentbutton_longpressbutton.interactable = false;

                ornamentbutton_button.onClick.RemoveAllListeners();
                ornamentbutton_button.onClick.AddListener(GenerateOrnament);
            }
            else if (!ornamentdatainlibrary.isBought)
            {
                ornamentprice_textmeshprougui.gameObject.SetActive(true);
                ornamentprice_textmeshprougui.text = (_currentPrice * 2).ToString();
                ornamentbutton_image.sprite = ornamentConfig.purchaseButton;
                SpriteState ornamentbutton_image_spritestate = ornamentbutton_button.spriteState;
                ornamentbutton_image_spritestate.pressedSprite = ornamentConfig.purchaseButtonPressDown;
                ornamentbutton_button.spriteState = ornamentbutton_image_spritestate;
                ornamentbutton_longpressbutton.interactable = true;

                ornamentbutton_button.onClick.RemoveAllListeners();
                ornamentbutton_longpressbutton.onLongPressFinished.RemoveAllListeners();
                ornamentbutton_longpressbutton.onLongPressFinished.AddListener(BuyOrnament);
            }
            else if (ornamentdatainlibrary.isBought && !ornamentdatainlibrary.hasStorage)
            {
                ornamentprice_textmeshprougui.gameObject.SetActive(true);
                ornamentprice_textmeshprougui.text = _currentPrice.ToString();
                ornamentbutton_image.sprite = ornamentConfig.purchaseButton;
                SpriteState ornamentbutton_image_spritestate = ornamentbutton_button.spriteState;
                ornamentbutton_image_spritestate.pressedSprite = ornamentConfig.purchaseButtonPressDown;
                ornamentbutton_button.spriteState = ornamentbutton_image_spritestate;
                ornamentbutton_longpressbutton.interactable = true;

                ornamentbutton_button.onClick.RemoveAllListeners();
                ornamentbutton_longpressbutton.onLongPressFinished.RemoveAllListeners();
                ornamentbutton_longpressbutton.onLongPressFinished.AddListener(BuyBoughtOrnament);
            }

            // cantBuy hides the button after the mode is set, so the panel still shows the
            // ornament's name, image and description.
            if (ornament.cantBuy == true)
            {
                ornamentbutton_button.gameObject.SetActive(false);
            }
        });
    }

    /// <summary>
    /// Replaces every runtime click listener with GenerateOrnament. BuyOrnamentButtonUp binds this
    /// method as the click handler after a purchase.
    /// </summary>
    private void AddGenerateOrnamentEvent()
    {
        ornamentbutton_button.onClick.RemoveAllListeners();
        ornamentbutton_button.onClick.AddListener(GenerateOrnament);
    }

    /// <summary>
    /// Closes the box UI and requests the selected ornament's asset by ID. PlaceOrnamentCallback
    /// then creates it in the garden.
    /// </summary>
    private void GenerateOrnament()
    {
        WoodBox.Instance.CloseBox();
        MonoSingleton<AudioManager>.Instance.PlaySFX("SelectOrnament");
        MonoSingleton<DataEventChannel>.Instance.OnIDEventRaised(_currentOrnamentID.ToString(), PlaceOrnamentCallback);
    }

    /// <summary>
    /// The fill is shifted by 0.2, so the bar starts a fifth full. Image.fillAmount clamps to 0
    /// through 1, so from progress 0.8 onward the bar is full.
    /// </summary>
    private void BuyOrnamentProgress(float progress)
    {
        progress_image.fillAmount = progress + 0.2f;
    }

    /// <summary>
    /// Always clears the bar and moves the price label back. Switching the button to place mode
    /// happens only when _isBought was set by BuyOrnament or BuyBoughtOrnament. The flag is cleared
    /// afterward so a later release does not switch again.
    /// </summary>
    private void BuyOrnamentButtonUp()
    {
        progress_image.fillAmount = 0;
        ornamentprice_textmeshprougui.rectTransform.anchoredPosition = defaultPricePos;
        if (_isBought == true)
        {
            SpriteState ornamentbutton_image_spritestate = ornamentbutton_button.spriteState;
            ornamentbutton_image_spritestate.pressedSprite = ornamentConfig.placeButtonPressDown;
            ornamentbutton_button.spriteState = ornamentbutton_image_spritestate;
            ornamentprice_textmeshprougui.gameObject.SetActive(false);
            ornamentbutton_longpressbutton.interactable = false;

            ornamentbutton_button.onClick.RemoveAllListeners();
            ornamentbutton_button.onClick.AddListener(AddGenerateOrnamentEvent);
            _isBought = false;
        }
    }

    /// <summary>
    /// First purchase, charging twice _currentPrice. On success the entry is marked bought and
    /// stored, the button sprite becomes the place sprite, and the save is written. On failure, an
    /// entry marked not bought is added only if none existed, so the library always ends up with
    /// this ID.
    /// </summary>
    private void BuyOrnament()
    {
        progress_image.fillAmount = 0;
        string id = _currentOrnamentID.ToString();
        var isSuccess = GameManager.Instance.BuyItem(_currentPrice * 2);
        var hasLibraryEntry =
            SaveManager.Instance.gameData.OrnamentDatasInLibrary.TryGetValue(id,
                out OrnamentDataInLibrary ornamentdatainlibrary);
        if (isSuccess)
        {
            if (hasLibraryEntry)
            {
                ornamentdatainlibrary.isBought = true;
                ornamentdatainlibrary.hasStorage = true;
            }
            else
            {
                SaveManager.Instance.gameData.OrnamentDatasInLibrary.Add(id, new OrnamentDataInLibrary(true));
                // The new entry is looked up again by key to set hasStorage, since the constructor
                // here takes only the bought flag.
                SaveManager.Instance.gameData.OrnamentDatasInLibrary[id].hasStorage = true;
            }

            ornamentbutton_image.sprite = ornamentConfig.placeButton;
            _isBought = true;
            MonoSingleton<AudioManager>.Instance.PlaySFX("UIPurchase");
            SaveManager.Instance.SaveData();
        }
        else
        {
            if (!hasLibraryEntry)
            {
                SaveManager.Instance.gameData.OrnamentDatasInLibrary.Add(id, new OrnamentDataInLibrary(false));
            }
        }
    }

    /// <summary>
    /// Repurchase at the base price, bound only when the ornament is already bought. The selection
    /// handler guarantees the library entry exists before binding this. Only hasStorage changes,
    /// and nothing is written to the library or save when payment fails.
    /// </summary>
    private void BuyBoughtOrnament()
    {
        progress_image.fillAmount = 0;
        string id = _currentOrnamentID.ToString();
        var isSuccess = GameManager.Instance.BuyItem(_currentPrice);
        SaveManager.Instance.gameData.OrnamentDatasInLibrary.TryGetValue(id,
            out OrnamentDataInLibrary ornamentdatainlibrary);
        if (isSuccess)
        {
            ornamentdatainlibrary.hasStorage = true;
            ornamentbutton_image.sprite = ornamentConfig.placeButton;

            _isBought = true;
            MonoSingleton<AudioManager>.Instance.PlaySFX("UIPurchase");
            SaveManager.Instance.SaveData();
        }
    }

    /// <summary>
    /// Creates the ornament under the garden's ornament parent and lets it be dragged. It also
    /// hooks placement so the purchase button resets, and registers the ornament with the garden by
    /// its guid.
    /// </summary>
    private void PlaceOrnamentCallback(ScriptableObject so)
    {
        var ornamentso = (so as OrnamentSO);

        if (ornamentso == null)
        {
            return;
        }

        Ornament ornament = Instantiate(ornamentso.prefab, Garden.Instance.ornamentsParent).GetComponent<Ornament>();
        ornament.dragObjectController._canMove = true;

        ornament.dragObjectController.OnPlace += ResetPurchaseButtonWhenOrnamentPlace;

        ornament.InitFromSo(ornamentso);

        // The drag cursor shows the ornament's first base sprite while it is being placed.
        DragInputManager.Instance.targetObjectSpriteRenderer.sprite = ornamentso.objectBaseSprite[0];
        Garden.Instance.AddCurrentOrnament(ornament.guid, ornament);
    }

    /// <summary>
    /// Returns the detail button to the repurchase state at the base price. It uses whatever
    /// ornament is selected when the placement happens, and it changes no library flags.
    /// </summary>
    private void ResetPurchaseButtonWhenOrnamentPlace(GameObject hit)
    {
        ornamentprice_textmeshprougui.gameObject.SetActive(true);
        ornamentprice_textmeshprougui.text = _currentPrice.ToString();
        ornamentbutton_image.sprite = ornamentConfig.purchaseButton;
        SpriteState ornamentbutton_image_spritestate = ornamentbutton_button.spriteState;
        ornamentbutton_image_spritestate.pressedSprite = ornamentConfig.purchaseButtonPressDown;
        ornamentbutton_button.spriteState = ornamentbutton_image_spritestate;
        ornamentbutton_longpressbutton.interactable = true;

        ornamentbutton_button.onClick.RemoveAllListeners();
        ornamentbutton_longpressbutton.onLongPressFinished.RemoveAllListeners();
        ornamentbutton_longpressbutton.onLongPressFinished.AddListener(BuyBoughtOrnament);
    }

    #endregion
}
