/*
 * Shows the player's gardens as a scrolling list, plus an upgrade panel for the garden the player
 * is in. Awake looks up widgets by name, subscribes to save loading and garden recalculation, asks
 * the data channel for every "GARDEN" config and then hides the page. HandleDataCallBack sizes the
 * list. OnItemRender builds each row as either a purchase row or an owned-garden row. Entering a
 * garden or loading a save points currentGardenSo at that garden through SetUpgradeGardenInfo.
 * UpgradeGarden runs when a long press completes and reads currentGardenSo, so the panel must have
 * been set up first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Z.UI;
using Button = UnityEngine.UI.Button;
using Image = UnityEngine.UI.Image;
using TMPro;

public class GardenListPage:MonoBehaviour
{
    [SerializeField] private UIReferenceComponent ui;
    private ListView gardenlist_listview;
    private TextMeshProUGUI currentmaxmushroom_textmeshprougui;
    private TextMeshProUGUI nextmaxmushroom_textmeshprougui;
    private LongPressButton upgradegardenbtn_longpressbutton;
    private TextMeshProUGUI price_textmeshprougui;
    private Image purchasefill_image;
    /// <summary>
    /// Every configured garden as received from the data channel; rows are matched to it by index.
    /// Owned gardens are expected to be its first entries, because an index below the owned count
    /// is looked up by ID without a check.
    /// </summary>
    private List<ScriptableObject> gardenList;
    /// <summary>
    /// Garden shown in the upgrade panel; SetUpgradeGardenInfo sets it and UpgradeGarden reads it.
    /// </summary>
    private GardenSO currentGardenSo;
    /// <summary>
    /// The price label moves to pressedPricePos when a long press starts and back to
    /// defaultPricePos when it ends.
    /// </summary>
    [SerializeField] private Vector2 pressedPricePos;
    [SerializeField] private Vector2 defaultPricePos;
    
    private void Awake()
    {
        gardenlist_listview = ui.GetUI<ListView>("GardenList_ListView");
        currentmaxmushroom_textmeshprougui = ui.GetUI<TextMeshProUGUI>("currentMaxMushroom_TextMeshProUGUI");
        nextmaxmushroom_textmeshprougui = ui.GetUI<TextMeshProUGUI>("nextMaxMushroom_TextMeshProUGUI");
        upgradegardenbtn_longpressbutton = ui.GetUI<LongPressButton>("UpgradeGardenBtn_LongPressButton");
        price_textmeshprougui = ui.GetUI<TextMeshProUGUI>("price_TextMeshProUGUI");
        purchasefill_image = ui.GetUI<Image>("purchaseFill_Image");
        MonoSingleton<SaveManager>.Instance.OnDataLoaded += OnLoaded;
        // RefreshList ignores this event while the page is hidden.
        MonoSingleton<GardenCalculator>.Instance.OnCalculate += RefreshList;
        // Requests the garden configs at startup; HandleDataCallBack stores them and sizes the
        // list, and OnLoaded requests them again after a save loads.
        MonoSingleton<DataEventChannel>.Instance.Raise_All_SO("GARDEN", HandleDataCallBack); 
        upgradegardenbtn_longpressbutton.onLongPressStart.AddListener(PressTextPos);
        upgradegardenbtn_longpressbutton.onLongPress.AddListener(UpgradeGardenProgress);
        upgradegardenbtn_longpressbutton.onLongPressEnd.AddListener(OnUpgradeBtnUp);
        gardenlist_listview.onItemRender.AddListener(OnItemRender);
        upgradegardenbtn_longpressbutton.onLongPressFinished.AddListener(UpgradeGarden);

        // The page starts hidden; the subscriptions above are on singletons and stay in place
        // while it is hidden.
        gameObject.SetActive(false);
    }

    private void PressTextPos()
    {
        price_textmeshprougui.rectTransform.anchoredPosition = pressedPricePos;
    }

    private void UpgradeGardenProgress(float progress)
    {
        // Adds 0.2 so the bar is partly filled as soon as the press registers: progress 0 shows
        // 0.2. Image.fillAmount clamps to 1, so any progress from 0.8 up shows a full bar.
        purchasefill_image.fillAmount = progress+0.2f;
    }

    private void OnUpgradeBtnUp()
    {
        // Releasing the button empties the bar and returns the label, whether or not the upgrade
        // went through.
        purchasefill_image.fillAmount = 0;
        price_textmeshprougui.rectTransform.anchoredPosition = defaultPricePos;
    }

    /// <summary>
    /// 当进行读档的时候刷新数据
    /// </summary>
    /// <param name="data"></param>
    private void OnLoaded(GameData data)
    {
        // Re-requests the configs so that gardenList and the row count match the loaded save
        // before the loop below searches gardenList for the save's current garden.
        MonoSingleton<DataEventChannel>.Instance.Raise_All_SO("GARDEN", HandleDataCallBack);
        foreach (var garden in gardenList)
        {
            var gardenSO = garden as GardenSO;
            // Only the garden the save marks as current feeds the upgrade panel.
            if (gardenSO.gardenID == data.currentGarden)
            {
                SetUpgradeGardenInfo(gardenSO);
            }
        }
    }

    private void HandleDataCallBack(List<ScriptableObject> gardens)
    {
        // Example: 2 gardens owned out of 5 configured gives 3 rows, the last being a purchase row
        // for the next garden. With all 5 owned it stays at 5, so there is no purchase row.
        gardenList = gardens;
        //如果存档里的花园数据比配置表里的要少，只显示存档里的花园数据
        gardenlist_listview.numItems =
            (uint)Mathf.Min(MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic.Count +1, gardens.Count);
    }

    private void OnItemRender(int index, UIReferenceComponent uiComponent)
    {
        // Skips rows beyond the configured gardens and entries that are not GardenSO.
        if ((index + 1) > gardenList.Count) return;
        var gardenSo = gardenList[index] as GardenSO;
        if (gardenSo == null) return;
        var buyGarden_RectTransform = uiComponent.GetUI<RectTransform>("BuyGardenButton_RectTransform");
        var buyGarden_button = uiComponent.GetUI<Button>("BuyGardenButton_Button");
        var price_textmeshprougui = uiComponent.GetUI<TextMeshProUGUI>("Price_TextMeshProUGUI");
        var garden_RectTransform = uiComponent.GetUI<RectTransform>("BoughtGarden_RectTransform");
        var gardenName_tmpInput = uiComponent.GetUI<TMP_InputField>("GardenName_TMP_InputField");
        var currentGardenCoin_button = uiComponent.GetUI<Button>("GardenCoins_Button");
        var currentGardenCoin_textmeshprougui = uiComponent.GetUI<TextMeshProUGUI>("coinsNum_TextMeshProUGUI");
        var enterGarden_button = uiComponent.GetUI<Button>("EnterGarden_Button");
        var otherGarden_RectTransform = uiComponent.GetUI<RectTransform>("OtherGarden_RectTransform");
        var locationGarden_RectTransform = uiComponent.GetUI<RectTransform>("LocationGardenImage_RectTransform");
        var gardenNamePro_TextMeshProUGUI = uiComponent.GetUI<TextMeshProUGUI>("GardenName_Temp_TextMeshProUGUI");
        
        //如果是购买项
        //如果没有拥有该花园数据，则按钮设置为购买按钮
        if ((index + 1) > MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic.Count)
         {
             // Rows at or past the owned count are purchase rows; with 2 gardens owned, index 2
             // (the third row) is the one offered for sale.
             buyGarden_RectTransform.gameObject.SetActive(true);
             garden_RectTransform.gameObject.SetActive(false);
             int price = gardenSo.basePrice;
             price_textmeshprougui.text=price.ToString();
             // The same row can be rendered more than once, so old handlers are cleared first;
             // otherwise one click would run several purchases.
             buyGarden_button.onClick.RemoveAllListeners();
             //设置直接购买花园的逻辑
             buyGarden_button.onClick.AddListener((() =>
             {
                 // BuyItem decides whether the player can pay; nothing changes when it returns
                 // false.
                 if (MonoSingleton<GameManager>.Instance.BuyItem(price))
                 {
                     MonoSingleton<AudioManager>.Instance.PlaySFX("UIPurchase");
                     //向存档数据中添加购买好的花园
                     MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic.Add(gardenSo.gardenID, new GardenData());
                     // Grows the list by one so the following garden becomes the new purchase row:
                     // with 5 configured and 3 now owned, numItems goes from 3 to 4. Once numItems
                     // equals the configured count it is left alone.
                     if (gardenlist_listview.numItems < gardenList.Count)
                     {
                         gardenlist_listview.numItems =(uint)(MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic.Count + 1);
                     }
                     // Redraws the rows so the bought garden turns into an owned row.
                     gardenlist_listview.RefreshList();
                 }
             }));
             return;
         }
        
        //如果拥有该花园数据，则按钮设置为其他按钮
        buyGarden_RectTransform.gameObject.SetActive(false);
        garden_RectTransform.gameObject.SetActive(true);
        // Owned rows read their save entry by the config's ID; the indexer has no fallback, so the
        // garden must be in GardenDataDic.
        var gardenData = MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic[gardenSo.gardenID];
        gardenNamePro_TextMeshProUGUI.text = gardenSo.gardenName_Temp;
        // The name the player typed (empty until renamed: the field then shows the name above).
        gardenName_tmpInput.text = gardenData.gardenName;
        gardenName_tmpInput.onEndEdit.RemoveAllListeners();
        // The typed name is written straight into the save entry when editing ends.
        gardenName_tmpInput.onEndEdit.AddListener(gardenName => gardenData.gardenName = gardenName);
        enterGarden_button.onClick.RemoveAllListeners();
        enterGarden_button.onClick.AddListener((() =>
        {
            //如果已经是当前花园或者正在切换场景则不响应
            if(gardenSo.gardenID==MonoSingleton<SaveManager>.Instance.gameData.currentGarden|| MonoSingleton<Garden>.Instance.isChangingTime) return;
            //点击进入花园的场景切换逻辑
            MonoSingleton<Garden>.Instance.ChangeGarden(gardenSo.gardenID);
            //设置当前花园
            currentGardenSo = gardenSo;
            // Points the upgrade panel at the garden just entered, then redraws so the location
            // marker moves to this row.
            SetUpgradeGardenInfo(currentGardenSo);
            RefreshList();
        }));

        // The current garden shows a location marker instead of a coin count.
        if (gardenSo.gardenID == MonoSingleton<SaveManager>.Instance.gameData.currentGarden)
        {
            locationGarden_RectTransform.gameObject.SetActive(true);
            otherGarden_RectTransform.gameObject.SetActive(false);
        }
        else
        {
            otherGarden_RectTransform.gameObject.SetActive(true);
            locationGarden_RectTransform.gameObject.SetActive(false);
            // The stored coin total is truncated for display; for example, 12.9 shows as 12.
            currentGardenCoin_textmeshprougui.text = ((int)gardenData.coinsSum).ToString();
        }

        currentGardenCoin_button.onClick.RemoveAllListeners();
        //点击拿蘑菇币并设置为0的逻辑，
        currentGardenCoin_button.onClick.AddListener(() =>
        {
            MonoSingleton<AudioManager>.Instance.PlaySFX("GardenGetCoin");
            MonoSingleton<Garden>.Instance.GetAllMushroomCoinsFromGarden(gardenSo.gardenID);
            // Shows 0 right away rather than waiting for a redraw.
            currentGardenCoin_textmeshprougui.text = "0";
        });
        
    }
    /// <summary>
    /// 设置升级花园的数据
    /// </summary>
    /// <param name="gardenSo"></param>
    private void SetUpgradeGardenInfo(GardenSO gardenSo)
    {
        // Stores the garden so that a later UpgradeGarden call upgrades this one.
        currentGardenSo = gardenSo;
        // The saved level indexes sceneMaxMushroomsLevel directly, so it must lie between 0 and
        // Count - 1.
        var curLevel = MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic[gardenSo.gardenID].level;
        currentmaxmushroom_textmeshprougui.text =
            gardenSo.sceneMaxMushroomsLevel[curLevel].maxMushroomNums.ToString();
        // Below the top level the panel shows the next level's capacity and cost. With 3 levels,
        // level 1 shows level 2's values, while level 2 equals Count - 1 and falls to the MAX
        // branch, which repeats the current capacity and disables the button.
        if (curLevel < gardenSo.sceneMaxMushroomsLevel.Count-1)
        {
            nextmaxmushroom_textmeshprougui.text =
                gardenSo.sceneMaxMushroomsLevel[curLevel+1].maxMushroomNums.ToString();
            price_textmeshprougui.text =
                gardenSo.sceneMaxMushroomsLevel[curLevel+1].upgradeLevelPrice.ToString();
            upgradegardenbtn_longpressbutton.interactable = true;
        }
        else
        {
            nextmaxmushroom_textmeshprougui.text =
                gardenSo.sceneMaxMushroomsLevel[curLevel].maxMushroomNums.ToString();
            price_textmeshprougui.text =
                "MAX";
            upgradegardenbtn_longpressbutton.interactable = false;
        }
    }
    /// <summary>
    /// 提升花园容量
    /// </summary>
    private void UpgradeGarden()
    {
        // curLevel + 1 is a valid index only below the top level, which is when
        // SetUpgradeGardenInfo leaves the button interactable.
        var curLevel = MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic[currentGardenSo.gardenID].level;
        if (MonoSingleton<GameManager>.Instance.BuyItem(currentGardenSo.sceneMaxMushroomsLevel[(curLevel+1)].upgradeLevelPrice))
        {
            MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic[currentGardenSo.gardenID].level++;
            // On success, the garden's capacity rises to the new level's value.
            MonoSingleton<Garden>.Instance.maxMushroom = currentGardenSo.sceneMaxMushroomsLevel[curLevel+1].maxMushroomNums;
            // Raises the mushroom-changed event with the current count, so listeners are notified
            // after the maximum has changed.
            MonoSingleton<Garden>.Instance.OnMushroomChanged.Invoke(MonoSingleton<Garden>.Instance.currentMushroom);
            // Refreshes the panel for the following level, or shows MAX.
            SetUpgradeGardenInfo(currentGardenSo);
        }
    }
    
    /// <summary>
    /// 收到消息的时候刷新UI
    /// </summary>
    private void RefreshList()
    {
        // Redraws only while the page is active; while it is hidden the list is left as it is.
        if (!gameObject.activeSelf)
        {
            return;
        }
        gardenlist_listview.RefreshList();
    }

     private void OnDestroy()
     {
     }
}
