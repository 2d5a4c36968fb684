/*
 * Acts as the scene-wide singleton that starts up the game's subsystems, holds the coin balance
 * and window settings, and ties them to the save data. Awake sets up Steam, the cursor, CSV data,
 * localization, DLC checks and every IInitial in initialList, and subscribes OnLoaded to the save
 * manager. OnLoaded either starts a new game or restores language, topmost state and garden, then
 * syncs coins and the notice. AddCoin and BuyItem change the balance, write it into the save data
 * and fire OnCoinChanged with the old and new values. FixedUpdate saves and backs up on timers,
 * while Update drives the cursor, collect mode and debug key combinations.
 */
using System.Collections.Generic;
using Steamworks;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using Z.Data;
using Z.Lib;

public class GameManager : MonoSingleton<GameManager>
{
    /// <summary>
    /// Seconds of fixed-step time between backup copies of the save file, counted in FixedUpdate.
    /// </summary>
    private const float BackupTime = 3600f;


    [Header("自动存档时间")]
    public float saveTime = 600f;

    /// <summary>
    /// Accumulates fixed-step time since the last automatic save; it is reset to 0 rather than
    /// reduced, so any overshoot past saveTime is dropped.
    /// </summary>
    private float _saveTimer = 0;
    private float _backupTimer = 0; // 每3600秒备份一次


    /// <summary>
    /// Reused buffer for the notice text; ShowCurrentAnnouncement clears and refills it on each
    /// call.
    /// </summary>
    public StringBuilder announcementContent = new StringBuilder(256);
    /// <summary>
    /// Set to true by NewGame; ShowCurrentAnnouncement uses it to pick the welcome text over the
    /// update notice.
    /// </summary>
    public bool isNewGame;
    public Announcement gameAnnouncement;
    public RECT currentMonitorInfo;
    public Z.Core.Localization.LocalizationManager localizationMgr;
    public Camera mainCamera;
    public int coins;

    public TranspareWindows transparentWindows;

    /// <summary>
    /// Components whose Initialize runs in Awake, in array order, after the DLC checks.
    /// </summary>
    [SerializeField] private IInitial[] initialList;

    /// <summary>
    /// Invoked with the previous and the new balance; OnLoaded passes the same value twice so
    /// listeners can refresh.
    /// </summary>
    [HideInInspector] public UnityAction<int, int> OnCoinChanged;

    [HideInInspector] public UnityAction<bool> OnTopChanged;

    public CameraController cameraController;
    public GameObjectScaleControl gameSceneScaleControl;
    private CursorLogic gameCursor;
    public ErrorCross errorCross;
    /// <summary>
    /// Placeholder array; Awake replaces it with SortingLayer.layers, which is the order
    /// FindBackSortingLayerID walks.
    /// </summary>
    private SortingLayer[] _sortingLayers = new SortingLayer[10];
    public bool IsDragging;
    public Texture2D NoMoneySprite;
    public Texture2D UIMouseDownSprite;
    public Texture2D UISprite;
    public Texture2D HandSprite;
    public Texture2D DragSprite;
    public List<DlcClass> dlc = new List<DlcClass>();
    /// <summary>
    /// Rarity chosen by the last debug spawn key; HandleMushroomSpawnCallback reads it when the
    /// pool hands back the mushroom.
    /// </summary>
    private MushRoomRarity _currentRarity;
    [HideInInspector] public int currentUnlockedMushroom;
    [HideInInspector] public int mushroomTotalCount;
    [HideInInspector] public int currentLibraryNormalMushroomTotalNums;
    [HideInInspector] public int ornamentTotalCount;


    /// <summary>
    /// While set, a right mouse click in Update clears it and refreshes the cursor.
    /// </summary>
    public bool isInCollectMode;
    public ShovelCursor shovelCursor;

    protected override void Awake()
    {
        // 初始化steam管理器;
        SingleInstanceManager.Init();

        // 初始化
        base.Awake();
        // 初始化光标(别动!)
        gameCursor = new CursorLogic();
        // The cursor helper is created with new, so Unity does not call its Awake or Update; this
        // class forwards both by hand.
        gameCursor.Awake(Instance);
        // OnLoaded uses localizationMgr, which is only created further down in this method, so the
        // event must not fire before Awake finishes.
        MonoSingleton<SaveManager>.Instance.OnDataLoaded += OnLoaded;
        //获取一些物体和组件
        mainCamera = Camera.main;
        currentMonitorInfo = SetWindowWallPaper.GetCurrentScreenInfo();
        //初始化csv文件模板
        DataManager.Instance.Init("text/CsvConfig");
        //初始化语言
        localizationMgr = new Z.Core.Localization.LocalizationManager();
        // Created with new like the cursor helper, so its Awake is called by hand here.
        localizationMgr.Awake();
        // Every language change is copied into the save's settings through SaveLanguage.
        localizationMgr.OnLanguageChangeCallback += SaveLanguage;


        // 检查DLC
        foreach (var dlcClass in dlc)
        {
            // Each DLC entry refreshes its bought state here, before CheckIsBoughtDLC or the
            // initializers below rely on it.
            dlcClass.CheckDlcBought();
        }

        foreach (var initial in initialList)
        {
            initial.Initialize();
        }

        _sortingLayers = SortingLayer.layers;

        // Each finished tutorial step is written into the save data so it is stored with the rest
        // of the save.
        MonoSingleton<TutorialManager>.Instance.onPerTutorialFinished += (currentTutorialStep) =>
        {
            MonoSingleton<SaveManager>.Instance.gameData.currentTutorialStep = currentTutorialStep;
        };

        // 初始化盆里所有物体数量
        MonoSingleton<DataEventChannel>.Instance.Raise_All_SO("ORNAMENT", HandleOrnamentTotalNumsCallback);
    }

    #region Unity回调(OnApplicationQuit用于清理资源)

    /// <summary>
    /// Returns the bought state of the first dlc entry whose group matches; false when no entry has
    /// that group.
    /// </summary>
    public bool CheckIsBoughtDLC(DLCGroup dlcGroup)
    {
        foreach (var dlcClassification in dlc)
        {
            if (dlcClassification.dlcGroup != dlcGroup) continue;

            return dlcClassification.IsBought;
        }

        return false;
    }

    /// <summary>
    /// Runs once save data is available. A null or empty currentGarden marks a fresh save and goes
    /// to NewGame; otherwise the saved language, topmost flag and garden are restored.
    /// </summary>
    private void OnLoaded(GameData data)
    {
        var currentGarden = data.currentGarden;
        if (currentGarden is null or "")
        {
            NewGame();
        }
        else
        {
            localizationMgr.SetCurrentLanguage(data.settingData.language);
            Top(data.settingData.isTop);
            MonoSingleton<Garden>.Instance.LoadGarden(data.currentGarden);
            // One new entry is enough to light the wood box's new marker, so the loop stops at the
            // first.
            foreach (var item in data.LibraryMushroomDataDic)
            {
                if (!item.Value.isNew) continue;
                MonoSingleton<WoodBox>.Instance.boxNew.ShowNew();
                break;
            }
        }


        // The balance is taken from the loaded data in both branches, then the unlocked count and
        // the notice are refreshed.
        coins = data.currentCoins;
        OnCoinChanged?.Invoke(coins, coins);

        GetCurrentUnLockedMushroom();
        ShowCurrentAnnouncement();
    }

    /// <summary>
    /// Resets settings to a scale of 1, zeroes totalCoinsCollectedNew and grants 200 starting coins
    /// through AddCoin, which leaves that total at 200, then applies the default language.
    /// </summary>
    private void NewGame()
    {
        isNewGame = true;
        MonoSingleton<SaveManager>.Instance.gameData.settingData = new SettingData
        {
            scaleSize = 1
        };
        MonoSingleton<SaveManager>.Instance.gameData.totalCoinsCollectedNew = 0;
        AddCoin(200);
        localizationMgr.OnSetDefultLanguage();
    }

    private void SaveLanguage(Z.Core.Localization.LocalizationManager.ELanguageType language)
    {
        MonoSingleton<SaveManager>.Instance.gameData.settingData.language = language;
    }

    private void Update()
    {
        if (isInCollectMode && Input.GetMouseButtonDown(1))
        {
            isInCollectMode = false;
            gameCursor.UpdateCursor();
        }

        gameCursor.Update(); //鼠标光标
        // Holding left Alt, left Ctrl, left Shift, M and Caps Lock adds 300 coins on every frame
        // the keys stay down.
        if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift) &&
            Input.GetKey(KeyCode.M) && Input.GetKey(KeyCode.CapsLock))
        {
            AddCoin(300);
        }

        // 调试刷蘑菇的功能，按住 左Ctrl + CapsLock + 左Shift + 左Alt，1 ~ 5 (普通 稀有 史诗 传说 DLC) 生成蘑菇， n键改变时间
        if (Input.GetKey(KeyCode.LeftControl))
        {
            // Each missing modifier returns from Update early, which skips nothing else because
            // the cursor update already ran above.
            if (!Input.GetKey(KeyCode.CapsLock))
            {
                return;
            }

            if (!Input.GetKey(KeyCode.LeftShift))
            {
                return;
            }

            if (Input.GetKey(KeyCode.LeftAlt))
            {
                if (Input.GetKeyDown(KeyCode.N))
                {
                    MonoSingleton<Garden>.Instance.ChangeTime();
                }

                // No debug spawn happens while the garden is at its mushroom cap.
                if (MonoSingleton<Garden>.Instance.currentMushroom >= MonoSingleton<Garden>.Instance.maxMushroom) return;
                if (Input.GetKeyDown(KeyCode.Alpha1))
                {
                    Vector2 position = Vector2.zero;
                    // If no free position is found, Update returns before setting the rarity or
                    // asking the pool.
                    if (!MonoSingleton<Garden>.Instance.GetRandomEnoughPosition(ref position)) return;
                    _currentRarity = MushRoomRarity.Normal;
                    MonoSingleton<MushRoomPool>.Instance.SpawnMushroom(position, HandleMushroomSpawnCallback);
                }

                if (Input.GetKeyDown(KeyCode.Alpha2))
                {
                    Vector2 position = Vector2.zero;
                    if (!MonoSingleton<Garden>.Instance.GetRandomEnoughPosition(ref position)) return;
                    _currentRarity = MushRoomRarity.Rarity;
                    MonoSingleton<MushRoomPool>.Instance.SpawnMushroom(position, HandleMushroomSpawnCallback);
                }

                if (Input.GetKeyDown(KeyCode.Alpha3))
                {
                    Vector2 position = Vector2.zero;
                    if (!MonoSingleton<Garden>.Instance.GetRandomEnoughPosition(ref position)) return;
                    _currentRarity = MushRoomRarity.Epic;
                    MonoSingleton<MushRoomPool>.Instance.SpawnMushroom(position, HandleMushroomSpawnCallback);
                }

                if (Input.GetKeyDown(KeyCode.Alpha4))
                {
                    Vector2 position = Vector2.zero;
                    if (!MonoSingleton<Garden>.Instance.GetRandomEnoughPosition(ref position)) return;
                    _currentRarity = MushRoomRarity.Legendary;
                    MonoSingleton<MushRoomPool>.Instance.SpawnMushroom(position, HandleMushroomSpawnCallback);
                }

                if (Input.GetKeyDown(KeyCode.Alpha5))
                {
                    Vector2 position = Vector2.zero;
                    if (!MonoSingleton<Garden>.Instance.GetRandomEnoughPosition(ref position)) return;
                    _currentRarity = MushRoomRarity.Dlc;
                    MonoSingleton<MushRoomPool>.Instance.SpawnMushroom(position, HandleMushroomSpawnCallback);
                }
            }
        }
    }

    /// <summary>
    /// Fills a pooled mushroom spawned by a debug key with random data of _currentRarity, then
    /// registers it with the garden and fires OnMushroomChanged with the new count.
    /// </summary>
    private void HandleMushroomSpawnCallback(MushRoom mushroom)
    {
        var hasData = true;
        MonoSingleton<DataEventChannel>.Instance.Raise_Rarity_RandomAll(_currentRarity, so =>
        {
            if (so is not MushRoomSO data)
            {
                // No data of that rarity came back, so the spawned object is removed and not
                // registered with the garden below.
                Destroy(mushroom.gameObject);
                hasData = false;
                return;
            }

            mushroom.InitMushroomData(data);
            // GrowUp is called three times in a row before InitFromEgg runs as a coroutine on this
            // component.
            mushroom.GrowUp();
            mushroom.GrowUp();
            mushroom.GrowUp();
            StartCoroutine(mushroom.InitFromEgg());
        });

        if (!hasData) return;
        MonoSingleton<Garden>.Instance.AddCurrentMushroom(mushroom);
        MonoSingleton<Garden>.Instance.currentMushroom++;

        MonoSingleton<Garden>.Instance.OnMushroomChanged?.Invoke(MonoSingleton<Garden>.Instance.currentMushroom);
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // Losing focus hides the status bar and puts back the default cursor.
        if (!hasFocus)
        {
            MonoSingleton<StatusBar>.Instance.HideObject();
            gameCursor.ResetDefaultCursor();
        }
    }

    private void OnApplicationQuit()
    {
        // Releases what SingleInstanceManager.Init took at the start of Awake.
        SingleInstanceManager.Release();
    }

    private void FixedUpdate()
    {
        _saveTimer += Time.fixedDeltaTime;
        if (_saveTimer >= saveTime)
        {
            MonoSingleton<SaveManager>.Instance.SaveData();
            _saveTimer = 0;
        }

        _backupTimer += Time.fixedDeltaTime;
        // Example: after 3600 seconds of fixed steps the save file is backed up and this timer
        // restarts from 0, independent of the save timer.
        if (!(_backupTimer >= BackupTime)) return;
        SaveManager.BackupFile();
        _backupTimer = 0;
    }

    #endregion

    #region 委托功能(时间地点加成等)

    /// <summary>
    /// Adds nums to the balance and to totalCoinsCollectedNew, stores the balance in the save data
    /// and notifies listeners; for example, 50 coins plus 200 fires OnCoinChanged(50, 250).
    /// </summary>
    public void AddCoin(int nums)
    {
        var saveManager = MonoSingleton<SaveManager>.Instance;
        int previousCoins = coins;
        coins += nums;
        saveManager.gameData.currentCoins = coins;
        saveManager.gameData.totalCoinsCollectedNew += nums;
        OnCoinChanged?.Invoke(previousCoins, coins);

        if (saveManager.gameData.neverShowReviewTip)
        {
            return;
        }

        // tipCoinNumTemp only grows while the review tip may still be shown.
        saveManager.gameData.tipCoinNumTemp += nums;
    }

    /// <summary>
    /// Spends price only if the balance covers it; an exact match succeeds and leaves 0, for
    /// example 100 coins and a price of 100. On failure Tips.ArrowCoin runs and nothing changes.
    /// </summary>
    public bool BuyItem(int price)
    {
        if (coins < price)
        {
            MonoSingleton<Tips>.Instance.ArrowCoin();
            return false;
        }

        int previousCoins = coins;
        coins -= price;
        MonoSingleton<SaveManager>.Instance.gameData.currentCoins = coins;
        OnCoinChanged?.Invoke(previousCoins, coins);
        return true;
    }

    /// <summary>
    /// Copies the balance into the save data without notifying anyone.
    /// </summary>
    public void SaveCoins()
    {
        MonoSingleton<SaveManager>.Instance.gameData.currentCoins = coins;
    }

    /// <summary>
    /// Applies the topmost window state, records it in settings and notifies OnTopChanged
    /// listeners.
    /// </summary>
    public void Top(bool isTop)
    {
        transparentWindows.SetWindowTop(isTop);
        MonoSingleton<SaveManager>.Instance.gameData.settingData.isTop = isTop;
        OnTopChanged?.Invoke(isTop);
    }

    #endregion

    /// <summary>
    /// Calls, in this order, the garden's mushroom save, SaveData, a backup copy and
    /// Application.Quit.
    /// </summary>
    public void QuitGame()
    {
        MonoSingleton<Garden>.Instance.SaveCurrentMushroomsAll();
        MonoSingleton<SaveManager>.Instance.SaveData();
        SaveManager.BackupFile();
        Application.Quit();
    }

    /// <summary>
    /// 指定"基"图层，获得之后一层的图层
    /// </summary>
    /// <param name="sortingLayerID">基指定的图层ID</param>
    /// <param name="offset">"基"图层后面几层</param>
    public int FindBackSortingLayerID(int sortingLayerID, int offset)
    {
        // Walks the layers in SortingLayer.layers order and returns the id offset positions before
        // the match; for example, layers A, B, C with C's id and offset 1 gives B's id. An id not
        // in the list gives 0.
        for (int i = 0; i < _sortingLayers.Length; i++)
        {
            if (_sortingLayers[i].id == sortingLayerID)
            {
                return _sortingLayers[i - offset].id;
            }
        }

        return 0;
    }


    public void ForceBack()
    {
        transparentWindows.MakeFocusBackUnityWindow();
    }

    #region dlc相关

    /// <summary>
    /// Counts library entries that are unlocked and belong to DLC0 or DLC1 into
    /// currentUnlockedMushroom, starting from 0 on each call.
    /// </summary>
    public void GetCurrentUnLockedMushroom()
    {
        int unlockedNums = 0;
        foreach (var item in MonoSingleton<SaveManager>.Instance.gameData.LibraryMushroomDataDic)
        {
            if (!item.Value.isUnLocked) continue;
            DLCGroup dlcGroup = item.Value.dlcGroup;
            if (dlcGroup is DLCGroup.DLC0 or DLCGroup.DLC1)
            {
                unlockedNums++;
            }
        }

        currentUnlockedMushroom = unlockedNums;
    }

    public void GetCurrentLibraryMushroomNums()
    {
        int normalMushroomNums = 0;
        foreach (var item in MonoSingleton<SaveManager>.Instance.gameData.LibraryMushroomDataDic)
        {
            // Adds up the held counts of the normal mushrooms (no add-on group, or DLC0).
            if (item.Value.dlcGroup is DLCGroup.None or DLCGroup.DLC0)
            {
                normalMushroomNums += item.Value.nums;
            }
        }

        // The sum restarts from 0 on each call, so the field always holds a fresh total.
        currentLibraryNormalMushroomTotalNums = normalMushroomNums;
    }

    #endregion

    #region 游戏内容更新

    /// <summary>
    /// Rebuilds the notice from five localized texts, four of them led by a colored asterisk tag,
    /// and shows it through gameAnnouncement.
    /// </summary>
    public void ShowCurrentAnnouncement(bool always = false)
    {
        announcementContent.Clear();
        announcementContent.Append("<#E45A3F>* </color>");
        announcementContent.Append(localizationMgr.GetLocalization(56));
        announcementContent.Append("\\n\\n<#E45A3F>* </color>");
        announcementContent.Append(localizationMgr.GetLocalization(57));
        announcementContent.Append("\\n\\n<#E45A3F>* </color>");
        announcementContent.Append(localizationMgr.GetLocalization(514));
        announcementContent.Append("\\n\\n<#E45A3F>* </color>");
        announcementContent.Append(localizationMgr.GetLocalization(58));
        announcementContent.Append("\\n");
        announcementContent.Append(localizationMgr.GetLocalization(59));
        // A new game stamps the current version and shows the welcome text. Otherwise the notice
        // appears once per version change, or whenever asked for (the wood box's button).
        if (isNewGame)
        {
            MonoSingleton<SaveManager>.Instance.gameData.gameVersion = Application.version;
            gameAnnouncement.ShowAnnouncement(localizationMgr.GetLocalization(60), localizationMgr.GetLocalization(61),
                localizationMgr.GetLocalization(55), announcementContent.ToString());
        }
        else
        {
            // A matching stored version means this version's notice was already shown; always
            // overrides that.
            if (!always && Application.version == MonoSingleton<SaveManager>.Instance.gameData.gameVersion)
            {
                return;
            }

            MonoSingleton<SaveManager>.Instance.gameData.gameVersion = Application.version;
            gameAnnouncement.ShowAnnouncement(localizationMgr.GetLocalization(62), localizationMgr.GetLocalization(63),
                localizationMgr.GetLocalization(55), announcementContent.ToString());
        }
    }

    /// <summary>
    /// Opens the Steam overlay on this app's store page; does nothing when Steam is not
    /// initialized.
    /// </summary>
    public void OnOpenStorePageClicked()
    {
        if (!SteamManager.Initialized) return;
        SteamFriends.ActivateGameOverlayToStore(SteamUtils.GetAppID(), EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
    }

    #endregion

    /// <summary>
    /// Shows the shovel and closes the wood box.
    /// </summary>
    public void CollectMode()
    {
        shovelCursor.ShowShovel();
        MonoSingleton<WoodBox>.Instance.CloseBox();
    }

    /// <summary>
    /// Collects each mature mushroom in the current garden: its library count rises by 1, it is
    /// removed from the saved garden by guid, returned to the pool, reported to the status bar and
    /// taken off the live list.
    /// </summary>
    public void CollectAllMushroom()
    {
        // Walks backwards so RemoveAt(i) does not shift entries still to be visited.
        for (int i = MonoSingleton<Garden>.Instance.currentMushrooms.Count - 1; i >= 0; i--)
        {
            var mushroom = MonoSingleton<Garden>.Instance.currentMushrooms[i];
            if (mushroom.growthType != MushroomGrowthType.Mature) continue;
            // 归还蘑菇
            MonoSingleton<SaveManager>.Instance.gameData.LibraryMushroomDataDic[mushroom.mushRoomSO.objectID].nums++;
            MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic[MonoSingleton<SaveManager>.Instance.gameData
                .currentGarden].currentMushrooms.Remove(mushroom.guid);
            MonoSingleton<MushRoomPool>.Instance.ReleaseMushroom(mushroom);
            MonoSingleton<StatusBar>.Instance.OnCollect?.Invoke(mushroom.mushRoomSO.objectID);
            // 收取吸收
            MonoSingleton<Garden>.Instance.currentMushrooms.RemoveAt(i);
        }

        // The sound and tip play even when no mushroom was mature.
        MonoSingleton<AudioManager>.Instance.PlaySFX("GardenGetCoin");
        MonoSingleton<Tips>.Instance.ShowTip(localizationMgr.GetLocalization(75));
    }

    /// <summary>
    /// Stores how many ornament objects the data channel returned.
    /// </summary>
    private void HandleOrnamentTotalNumsCallback(List<ScriptableObject> data)
    {
        ornamentTotalCount = data.Count;
    }
}
