/*
 * Builds the mushroom catalog page. Once save data loads, it requests every "MUSHROOM" scriptable
 * object, sizes two list views from them, and makes sure each non-empty entry has a library record
 * in the save data. Every card render rewires that card's buttons with closures over its entry's
 * record: placing a mushroom through the place tool, opening the info page, toggling a sell lock,
 * and selling one for coins. Collecting a mushroom marks its record unlocked and new and refreshes
 * the list; a language change also refreshes it. Initialize must run before save data loads,
 * because it resolves the list views and subscribes to the load event.
 */
using System.Collections;
using System.Collections.Generic;
using Z.Core.Localization;

using Z.UI;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class MushroomsPage : IInitial
{
    public UIReferenceComponent ui;

    [Header("蘑菇卡片背景")]
    [SerializeField] private Sprite normalCardBackground;
    [SerializeField] private Sprite rarityCardBackground;
    [SerializeField] private Sprite epicCardBackground;
    [SerializeField] private Sprite legendaryCardBackground;
    [SerializeField] private Sprite dlcCardBackground;

    [Header("Demo卡片背景")]
    [SerializeField] private Sprite normalCardBackground_Demo;
    [SerializeField] private Sprite rarityCardBackground_Demo;
    [SerializeField] private Sprite epicCardBackground_Demo;
    [SerializeField] private Sprite legendaryCardBackground_Demo;

    [Header("蘑菇卡片数字背景")]
    [SerializeField] private Sprite normalCardNumImage;
    [SerializeField] private Sprite rarityCardNumImage;
    [SerializeField] private Sprite epicCardNumImage;
    [SerializeField] private Sprite legendaryCardNumImage;
    [SerializeField] private Sprite dlcCardNumImage;

    [Header("大蘑菇卡片背景")]
    [SerializeField] private Sprite bigNormalCardNumImage;
    [SerializeField] private Sprite bigRarityCardNumImage;
    [SerializeField] private Sprite bigEpicCardNumImage;
    [SerializeField] private Sprite bigLegendaryCardNumImage;
    [SerializeField] private Sprite dlcCardBigBackground;
    [SerializeField] private MushroomInfoPage mushroomInfoPage;
    [SerializeField] private Sprite sellLockSprite;
    [SerializeField] private Sprite sellUnLockSprite;
    [Header("锁的位置")]
    [SerializeField] private Vector2 normalLockPos;
    [SerializeField] private Vector2 bigLockPos;



    /// <summary>
    /// Empty entries are kept here too, so a list index equals a card index and the listIndex
    /// stored in save records. Empty entries render as hidden cards.
    /// </summary>
    private List<MushRoomSO> mushroomList = new List<MushRoomSO>();
    private ListView mushroomlist_listview;
    private ListView barlist_listview;
    /// <summary>
    /// Only non-empty entries are stored, keyed by objectID. Dictionary.Add throws if two non-empty
    /// entries share an ID.
    /// </summary>
    private Dictionary<string, MushRoomSO> mushroomDic = new Dictionary<string, MushRoomSO>();

    /// <summary>
    /// The place handler sets this once its checks pass, and HandleMushroomSpawnCallback reads its
    /// objectID to look up the entry to spawn.
    /// </summary>
    private MushRoomSO _generateMushroomSO;
    private Button lockwhenplacebutton_button;
    private ToggleButtonImage lockwhenplacebutton_togglebuttonimage;
    /// <summary>
    /// One WaitForSeconds instance is reused by every NumsRedFlicker run, so no new one is made on
    /// each failed click.
    /// </summary>
    private readonly WaitForSeconds _waitForSeconds = new WaitForSeconds(2f);
    /// <summary>
    /// This flag lets only one flicker coroutine run at a time. OnDisable clears it because a
    /// coroutine stopped by deactivation never reaches the line that resets it.
    /// </summary>
    private bool _isPlayingNumRedFlicker;

    public override void Initialize()
    {
        mushroomlist_listview = ui.GetUI<ListView>("mushroomList_ListView");
        barlist_listview = ui.GetUI<ListView>("BarList_ListView");

        // OnLoaded uses the list views resolved above, so they must be fetched before this
        // subscription can fire.
        MonoSingleton<SaveManager>.Instance.OnDataLoaded += OnLoaded;
        StatusBar.Instance.OnCollect += NewMushroomCollect;
        
        lockwhenplacebutton_button =
            ui.GetUI<Button>("LockWhenPlaceButton_Button");
        lockwhenplacebutton_togglebuttonimage =
            ui.GetUI<ToggleButtonImage>("LockWhenPlaceButton_ToggleButtonImage");
        // Both listeners run on one click, in order: the first flips the save flag and the second
        // swaps the toggle image.
        lockwhenplacebutton_button.onClick
            .AddListener(OnLockWhenPlaceButtonClick);
        lockwhenplacebutton_button.onClick
            .AddListener(lockwhenplacebutton_togglebuttonimage.OnButtonClicked);
        // The page starts hidden; the event subscriptions made above stay in place while it is
        // inactive.
        gameObject.SetActive(false);
    }



    private void OnLoaded(GameData data)
    {
        // The list itself is built in HandleMushroomList when this request answers with the
        // objects.
        MonoSingleton<DataEventChannel>.Instance.Raise_All_SO("MUSHROOM",
            HandleMushroomList);
        // Sprite index 1 means placing keeps the UI open and 0 means it closes. This matches the
        // flag flipped by OnLockWhenPlaceButtonClick.
        lockwhenplacebutton_togglebuttonimage.SetSpriteByIndex(data
            .isKeepOpenUIWhenPlaceMushroom
            ? 1
            : 0);
    }

    private void Start()
    {
        MonoSingleton<GameManager>.Instance.localizationMgr
            .OnLanguageChangeCallback += OnChangeLanguage;
    }

    /// <summary>
    /// RefreshList re-renders the cards, so OnItemRender fetches each name again in the new
    /// language.
    /// </summary>
    private void OnChangeLanguage(
        LocalizationManager.ELanguageType languageType) =>
        mushroomlist_listview.RefreshList();


    private void HandleMushroomList(List<ScriptableObject> mushrooms)
    {
        // The as cast turns anything that is not a MushRoomSO into null; OnItemRender returns at
        // once for a null entry.
        mushroomList = mushrooms.ConvertAll(
            (ScriptableObject so) => so as MushRoomSO);
        mushroomlist_listview.numItems = (uint)mushroomList.Count;
        mushroomlist_listview.onItemRender.AddListener(OnItemRender);
        // There is one bar per five entries, rounded up. For example, 23 entries give 23 / 5f =
        // 4.6, so 5 bars.
        barlist_listview.numItems =
            (uint)Mathf.CeilToInt(mushroomList.Count / 5f);
        // The total is reset before counting, so a second load does not add onto the previous
        // total.
        MonoSingleton<GameManager>.Instance.mushroomTotalCount = 0;
        SaveManager saveManager = MonoSingleton<SaveManager>.Instance;
        for (int i = 0; i < mushroomList.Count; i++)
        {
            // Empty entries are not counted and get no save record; OnItemRender hides them before
            // it would look a record up.
            if (!mushroomList[i].isEmpty)
            {
                MonoSingleton<GameManager>.Instance.mushroomTotalCount++;
                mushroomDic.Add(mushroomList[i].objectID, mushroomList[i]);
                // An entry with no record gets a new one with a count of 0 and its index. Only the
                // two listed IDs pass true as the second argument; every other ID passes false. An
                // entry that already has a record only has its listIndex updated to its current
                // position in mushroomList.
                if (!saveManager.gameData.LibraryMushroomDataDic.TryGetValue(
                        mushroomList[i].objectID, out var data))
                {
                    //添加蘑菇图鉴数据
                    if (mushroomList[i].objectID == "MUSHROOM_Level2_40" ||
                        mushroomList[i].objectID == "MUSHROOM_Level3_30")
                        saveManager.gameData.LibraryMushroomDataDic.Add(
                            mushroomList[i].objectID,
                            new LibraryMushroomData(0, true, i,
                                mushroomList[i].dlcGroup));
                    else
                        saveManager.gameData.LibraryMushroomDataDic.Add(
                            mushroomList[i].objectID,
                            new LibraryMushroomData(0, false, i,
                                mushroomList[i].dlcGroup));
                }
                else
                    data.listIndex = i;
            }
        }
    }

    /// <summary>
    /// The list view reuses card components, so every listener, sprite, text and visibility flag is
    /// set again here for this index.
    /// </summary>
    private void OnItemRender(int index, UIReferenceComponent uiComponent)
    {
        MushRoomSO mushroomSO = mushroomList[index];
        if (mushroomSO == null) return;
        MushroomCard mushroomcard_mushroomcard =
            uiComponent.GetUI<MushroomCard>("MushRoomCard_MushroomCard");
        mushroomcard_mushroomcard.listIndex = index;
        mushroomcard_mushroomcard.mushroomID = mushroomSO.objectID;
        mushroomcard_mushroomcard.mushRoomSo = mushroomSO;
        // The new marker is hidden first and shown again further down only when the record is new.
        mushroomcard_mushroomcard.new_uinew.InvisibleNew();
        mushroomcard_mushroomcard.sellButtonAnimator.runtimeAnimatorController = mushroomSO.isBigMushroom
            ? mushroomcard_mushroomcard.bigMushroomButtonAnimator
            : mushroomcard_mushroomcard.normalMushroomButtonAnimator;

        // Empty entries hide the card, the tip and both buttons, then return before the record
        // lookup, since they have no record.
        if (mushroomSO.isEmpty)
        {
            mushroomcard_mushroomcard.mushroomTip.gameObject.SetActive(false);
            mushroomcard_mushroomcard.gameObject.SetActive(false);
            mushroomcard_mushroomcard.informationButton.gameObject.SetActive(
                false);
            mushroomcard_mushroomcard.sellButton.gameObject.SetActive(false);
            return;
        }

        mushroomcard_mushroomcard.mushroomTip.gameObject.SetActive(true);
        mushroomcard_mushroomcard.gameObject.SetActive(true);
        mushroomcard_mushroomcard.informationButton.gameObject
            .SetActive(true);
        mushroomcard_mushroomcard.sellButton.gameObject.SetActive(true);
        // The indexer throws if the record is missing; HandleMushroomList creates one for every
        // non-empty entry. The closures below read and write this record.
        LibraryMushroomData mushroomData = MonoSingleton<SaveManager>.Instance
            .gameData.LibraryMushroomDataDic[mushroomSO.objectID];
        // Listeners are cleared before adding, so a reused card does not keep the handler of the
        // entry it showed before; otherwise one click would act on several entries.
        mushroomcard_mushroomcard.informationButton.onClick
            .RemoveAllListeners();
        mushroomcard_mushroomcard.informationButton.onClick.AddListener(
            () =>
            {
                // With a count of 0 or less, nothing is placed. The tip appears unless the player
                // has turned it off, the error cross shows, and the count flickers.
                if (mushroomData.nums <= 0)
                {
                    if (
                        !MonoSingleton<SaveManager>.Instance.gameData
                            .neverShowMushroomLibraryTip)
                        MonoSingleton<Tips>.Instance.ShowTip(
                            MonoSingleton<GameManager>.Instance
                                .localizationMgr
                                .GetLocalization(53), MonoSingleton<
                                    GameManager>.Instance.localizationMgr
                                .GetLocalization((uint)TipUI.Common), 1f, (isOn) =>
                            {
                                // The tip's toggle state is stored as the never-show flag, so
                                // checking it stops this tip from showing again.
                                MonoSingleton<SaveManager>.Instance.gameData
                                    .neverShowMushroomLibraryTip =
                                    isOn;
                            });

                    // The error cross shows even when the tip is suppressed.
                    MonoSingleton<GameManager>.Instance.errorCross.Show();
                    //闪烁
                    if (!_isPlayingNumRedFlicker)
                        StartCoroutine(
                            NumsRedFlicker(mushroomcard_mushroomcard
                                .numsAnimator));
                    return;
                }

                // A full garden blocks placing. For example, 10 of 10 mushrooms stops here; 9 of
                // 10 goes on.
                if (MonoSingleton<Garden>.Instance.currentMushroom >=
                    MonoSingleton<Garden>.Instance.maxMushroom)
                {
                    MonoSingleton<Tips>.Instance.ArrowMushroom();
                    if (
                        !MonoSingleton<SaveManager>.Instance.gameData
                            .neverShowMaxMushroomTip)
                        MonoSingleton<Tips>.Instance.ShowTip(
                            MonoSingleton<GameManager>.Instance
                                .localizationMgr
                                .GetLocalization(51), MonoSingleton<
                                    GameManager>.Instance.localizationMgr
                                .GetLocalization((uint)TipUI.Common), 1f, 1f,
                            (isOn) =>
                            {
                                MonoSingleton<SaveManager>.Instance.gameData
                                    .neverShowMaxMushroomTip = isOn;
                            });
                    return;
                }


                // This entry is kept so HandleMushroomSpawnCallback can fetch it by ID.
                _generateMushroomSO = mushroomSO;
                MushroomPlaceTool mushroomPlaceTool =
                    MonoSingleton<MushroomPlaceTool>.Instance;
                mushroomPlaceTool.mushroomSO = _generateMushroomSO;
                // Index 2 of mushroomPerLevels supplies the drag sprite and the collider width
                // here, and the coin price in the sell handler.
                mushroomPlaceTool.spriteRenderer.sprite =
                    mushroomSO.mushroomPerLevels[2].sprites[0];
                mushroomPlaceTool.targetSprite =
                    mushroomSO.mushroomPerLevels[2].sprites[0];
                mushroomPlaceTool.DragItem();
                // The place tool shows the remaining count of this mushroom.
                mushroomPlaceTool.textMeshPro.text =
                    mushroomData.nums.ToString();
                mushroomPlaceTool.UpdateRange(
                    mushroomSO.mushroomPerLevels[2].mushroomColliderWidth);
                // The wood box closes unless the keep-open toggle is on.
                if (!MonoSingleton<SaveManager>.Instance.gameData
                        .isKeepOpenUIWhenPlaceMushroom)
                    MonoSingleton<WoodBox>.Instance.CloseBox();
                MonoSingleton<AudioManager>.Instance.PlaySFX(
                    "grabMushroomButton");
            });
        mushroomcard_mushroomcard.mushroomcard_button.onClick
            .RemoveAllListeners();
        mushroomcard_mushroomcard.mushroomcard_button.onClick.AddListener(
            () =>
            {
                // Clicks on a locked card do nothing, so the info page only opens for unlocked
                // mushrooms.
                if (!mushroomData.isUnLocked) return;

                // ClickNew runs only while the record is new; UINew ignores any later calls once
                // clicked.
                if (mushroomData.isNew)
                    mushroomcard_mushroomcard.new_uinew.ClickNew();
                mushroomInfoPage.ShowMushroomInfoPage(mushroomSO);
            });

        //锁
        mushroomcard_mushroomcard.lockButtonImage.sprite = mushroomData
            .sellLock
            ? sellLockSprite
            : sellUnLockSprite;
        // Each click flips sellLock and swaps the sprite together, so the image always matches the
        // record.
        mushroomcard_mushroomcard.lockButton.onClick.RemoveAllListeners();
        mushroomcard_mushroomcard.lockButton.onClick.AddListener(() =>
        {
            if (!mushroomData.sellLock)
            {
                mushroomData.sellLock = true;
                mushroomcard_mushroomcard.lockButtonImage.sprite =
                    sellLockSprite;
            }
            else
            {
                mushroomData.sellLock = false;
                mushroomcard_mushroomcard.lockButtonImage.sprite =
                    sellUnLockSprite;
            }
        });

        //卖出
        mushroomcard_mushroomcard.sellButton.onClick.RemoveAllListeners();
        mushroomcard_mushroomcard.sellButton.onClick.AddListener(() =>
        {
            // A locked entry cannot be sold. Otherwise each click sells one while the count is
            // above 0, adding the price from level index 2. For example, a count of 3 becomes 2
            // and the label updates at once.
            if (mushroomData.sellLock) return;
            if (mushroomData.nums > 0)
            {
                mushroomData.nums--;
                MonoSingleton<GameManager>.Instance.AddCoin(
                    mushroomSO.mushroomPerLevels[2]
                        .mushroomPrice);
                mushroomcard_mushroomcard.nums_textmeshprougui.text =
                    mushroomData.nums.ToString();
                MonoSingleton<AudioManager>.Instance.PlaySFXWithColdDown(
                    "GardenGetCoin", 0.1f);
            }
        });


        // The lock button moves to a different anchored position for big and normal cards.
        mushroomcard_mushroomcard.lockButton.transform
            .GetComponent<RectTransform>().anchoredPosition = mushroomSO
            .isBigMushroom
            ? bigLockPos
            : normalLockPos;

        mushroomcard_mushroomcard.informationButtonAnimator
            .runtimeAnimatorController = mushroomSO.isBigMushroom
            ? mushroomcard_mushroomcard.bigMushroomButtonAnimator
            : mushroomcard_mushroomcard.normalMushroomButtonAnimator;
        // These resets undo any state left from the entry this card last showed.
        mushroomcard_mushroomcard.mushroomCardButtonAnimator.Play("Normal");
        mushroomcard_mushroomcard.mushroomTip.ResetMushroomTips();
        mushroomcard_mushroomcard.nums_image.gameObject.SetActive(true);
        mushroomcard_mushroomcard.mushroomimage_image.enabled = true;
        mushroomcard_mushroomcard.mushroomcard_button.interactable = true;
        // Each rarity picks the big card background when isBigMushroom is set and the normal one
        // otherwise; the count background is the same for both sizes.
        switch (mushroomSO.rarity)
        {
            case MushRoomRarity.Normal:
                mushroomcard_mushroomcard.mushroomcard_image.sprite =
                    mushroomSO.isBigMushroom
                        ? bigNormalCardNumImage
                        : normalCardBackground;
                mushroomcard_mushroomcard.nums_image.sprite =
                    normalCardNumImage;
                break;
            case MushRoomRarity.Rarity:

                mushroomcard_mushroomcard.mushroomcard_image.sprite =
                    mushroomSO.isBigMushroom
                        ? bigRarityCardNumImage
                        : rarityCardBackground;
                mushroomcard_mushroomcard.nums_image.sprite =
                    rarityCardNumImage;
                break;
            case MushRoomRarity.Epic:
                mushroomcard_mushroomcard.mushroomcard_image.sprite =
                    mushroomSO.isBigMushroom
                        ? bigEpicCardNumImage
                        : epicCardBackground;
                mushroomcard_mushroomcard.nums_image.sprite =
                    epicCardNumImage;
                break;
            case MushRoomRarity.Legendary:
                mushroomcard_mushroomcard.mushroomcard_image.sprite =
                    mushroomSO.isBigMushroom
                        ? bigLegendaryCardNumImage
                        : legendaryCardBackground;
                mushroomcard_mushroomcard.nums_image.sprite =
                    legendaryCardNumImage;
                break;
            case MushRoomRarity.Dlc:
                mushroomcard_mushroomcard.mushroomcard_image.sprite =
                    mushroomSO.isBigMushroom
                        ? dlcCardBigBackground
                        : dlcCardBackground;
                mushroomcard_mushroomcard.nums_image.sprite =
                    dlcCardNumImage;
                break;
        }


        // SetNativeSize sizes the image to the chosen sprite, so switching between big and normal
        // backgrounds also resizes the card.
        mushroomcard_mushroomcard.mushroomcard_image.SetNativeSize();

        // Locked entries show "???". ShowMushroomTip later sizes the tip background from whichever
        // text ends up here.
        mushroomcard_mushroomcard.mushroomTip
                .mushroomname_textmeshprougui.text =
            MonoSingleton<SaveManager>.Instance.gameData
                .LibraryMushroomDataDic[
                    mushroomSO.objectID]
                .isUnLocked
                ? MonoSingleton<GameManager>.Instance.localizationMgr
                    .GetLocalization(mushroomSO.objectNameID)
                : "???";
        mushroomcard_mushroomcard.nums_textmeshprougui.text =
            mushroomData.nums.ToString();

        if (mushroomData.isNew) mushroomcard_mushroomcard.new_uinew.ShowNew();

        // The light icon shows only when the Light flag is set in the attribute bitmask.
        mushroomcard_mushroomcard.haslighticon_image.gameObject.SetActive(
            (mushroomSO.mushroomAttributeTypes &
             MushroomAttributeTypes.Light) !=
            0);

        mushroomcard_mushroomcard.mushroomimage_image.sprite =
            mushroomSO.spriteInLibrary;

        // The image is sized to the library sprite's rect, so each mushroom shows at its sprite's
        // pixel size.
        mushroomcard_mushroomcard.mushroomimage_image.rectTransform
            .sizeDelta = new Vector2(
            mushroomSO.spriteInLibrary.rect.width,
            mushroomSO.spriteInLibrary.rect.height);

        // A locked entry's card is hidden in the catalog and its place button cannot be pressed.
        if (!mushroomData.isUnLocked)
        {
            mushroomcard_mushroomcard.HideInCatalog();
            mushroomcard_mushroomcard.informationButton.interactable = false;
        }
        else
        {
            mushroomcard_mushroomcard.ShowInCatalog();
            // An unlocked new entry shows its marker and hides the count background.
            if (mushroomData.isNew)
            {
                mushroomcard_mushroomcard.new_uinew.ShowNew();
                mushroomcard_mushroomcard.nums_image.gameObject.SetActive(
                    false);
            }

            mushroomcard_mushroomcard.informationButton.interactable = true;
        }
    }

    /// <summary>
    /// Enables the count animator for two seconds and then disables it, with the flag held for that
    /// time to block a second run.
    /// </summary>
    IEnumerator NumsRedFlicker(Animator animator)
    {
        animator.enabled = true;
        _isPlayingNumRedFlicker = true;
        yield return _waitForSeconds;
        animator.enabled = false;
        _isPlayingNumRedFlicker = false;
    }

    private void HandleMushroomSpawnCallback(MushRoom mushroom)
    {
        // Looks the entry up again by the ID kept in _generateMushroomSO, then initializes the
        // spawned mushroom, grows it and starts dragging it.
        MonoSingleton<DataEventChannel>.Instance.Raise_ID(
            _generateMushroomSO.objectID,
            (so) =>
            {
                var mushroomSo = so as MushRoomSO;
                // Unity objects convert to false when null, so a result that is not a MushRoomSO
                // is ignored.
                if (!mushroomSo) return;
                mushroom.InitMushroomData(mushroomSo);
                mushroom.GrowUp();
                mushroom.dragObjectController.DragItem();
                mushroom.isGenerating = true;
            });

        // The mushroom is added to the garden's count outside the lookup callback.
        MonoSingleton<Garden>.Instance.AddCurrentMushroom(mushroom);
    }

    public void ScrollTo(int index)
    {
        // Passes the index straight through to the catalog list view.
        mushroomlist_listview.ScrollTo(index, 0.1f, -10);
    }

    /// <summary>
    /// The list is refreshed after the unlock state changes, so the first collect of a kind
    /// renders as unlocked at once.
    /// </summary>
    private void NewMushroomCollect(string mushroomID)
    {
        // The indexer throws if the ID has no library record.
        LibraryMushroomData data =
            MonoSingleton<SaveManager>.Instance.gameData
                .LibraryMushroomDataDic[mushroomID];
        // Only the first collect of a kind unlocks it, marks it new, records its list index as the
        // most recent one and shows the box's new marker. Later collects only refresh the list.
        if (!data.isUnLocked)
        {
            data.isUnLocked = true;
            data.isNew = true;
            MonoSingleton<SaveManager>.Instance.gameData
                    .recentNewMushroomIndex =
                data.listIndex;
            MonoSingleton<WoodBox>.Instance.boxNew.ShowNew();
            MonoSingleton<GameManager>.Instance.GetCurrentUnLockedMushroom();
        }
        mushroomlist_listview.RefreshList();
    }

    private void OnDisable()
    {
        // Deactivation stops the flicker coroutine before it clears the flag, so the flag is
        // cleared here; otherwise flickers would stay blocked.
        _isPlayingNumRedFlicker = false;
    }

    private void OnLockWhenPlaceButtonClick()
    {
        // Flips the keep-open flag in save data; the button's second listener updates the toggle
        // image.
        GameData data = MonoSingleton<SaveManager>.Instance.gameData;
        if (data.isKeepOpenUIWhenPlaceMushroom)
            data.isKeepOpenUIWhenPlaceMushroom = false;
        else
            data.isKeepOpenUIWhenPlaceMushroom = true;
    }
}
