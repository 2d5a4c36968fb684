/*
 * Runs one pooled garden mushroom from a buried mound through the Seedling, Sapling and Mature
 * stages. It handles water and growth, stores and releases coins, reacts to clicks, hovers and
 * drags, and fades its bloom and light between day and night. Each frame, Update runs growth, coin
 * generation and automatic interaction, and records right-button presses and releases. FixedUpdate
 * then turns a short right-button hold into opening the status bar. Species settings come from
 * mushRoomSO and the current stage's settings from mushroomPerLevel, and most changes are written
 * into the current garden's save entry keyed by guid. Data arrives through RequestMushroomData and
 * HandleResponse, and the pool's OnSpawn and OnRecycle bracket each reuse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class MushRoom : MonoBehaviour, IReusableObject
{
    /// <summary>
    /// Shared by every mushroom. SortMushroom increments it when a drag begins, so the dragged
    /// sprite gets the highest sortingOrder so far. SetDefaultParent and OnRecycle reuse the
    /// current value, and it is also written to the save entry.
    /// </summary>
    public static int topmostSort = 0;

    /// <summary>
    /// Key of this mushroom in the current garden's currentMushrooms. InitMushroomData creates it
    /// with Guid.NewGuid, and OnRecycle clears it. SaveMushroom does nothing while it is null or
    /// empty.
    /// </summary>
    [HideInInspector] public string guid;

    [HideInInspector] public MushRoomSO mushRoomSO;

    /// <summary>
    /// Chooses the branch in HandleResponse. When true, the existing stage is restored through
    /// ChangeLevelByGrowthType. When false, InitMushroomData creates a fresh save entry. OnRecycle
    /// sets it back to false.
    /// </summary>
    [HideInInspector] public bool isLoadedMushroom = false;

    /// <summary>
    /// Current stage. While it is Mound, dragging is off and growth, coins, automatic interaction,
    /// the head icon and right-click handling all return early.
    /// </summary>
    [HideInInspector] public MushroomGrowthType growthType;

    /// <summary>
    /// Invoked at the end of GrowUp with the stage just reached. Its listeners are removed in both
    /// OnRecycle and OnDestroy.
    /// </summary>
    public UnityEvent<MushroomGrowthType> onMushroomGrowUp;

    /// <summary>
    /// Shown once a mound click makes it breakable in ClickMound, and set again by OnRecycle.
    /// </summary>
    public Sprite moundBreakSprite;

    public MushroomEffect mushroomEffect;

    /// <summary>
    /// Used only by Shake through ApplyShakeEffect. Shake always passes progress 0.5, so with the
    /// defaults each axis offset spans roughly ±2.5 units around _originalPosition.
    /// </summary>
    [Header("震动效果")] [SerializeField] private float maxShakeIntensity = 5f;
    [SerializeField] private float shakeFrequency = 35f;
    [SerializeField] private float shakeDuration = 0.5f;

    #region 音效

    /// <summary>
    /// Default click clip for normal-size mushrooms. Big mushrooms use mushroomInteractSound_Big
    /// instead.
    /// </summary>
    [HideInInspector] public String mushroomInteractSound = "MushroomInteractSound";

    #endregion

    #region 动画器哈希

    /// <summary>
    /// The animator parameter hashes are computed once for the class, so the SetBool and SetTrigger
    /// calls below avoid hashing strings on every call.
    /// </summary>
    private static readonly int LackWater = Animator.StringToHash("LackWater");
    private static readonly int IsWild = Animator.StringToHash("isWild");
    private static readonly int WaterTrigger = Animator.StringToHash("Water");
    private static readonly int IsMoundFind = Animator.StringToHash("isMoundFind");
    private static readonly int IsNewForCatalog = Animator.StringToHash("isNewForCatalog");
    private static readonly int IsNewFromEgg = Animator.StringToHash("isNewFromEgg");

    #endregion
    
    #region Mushroom Body

    public SpriteRenderer mushRoomSprite;
    public Animator mushRoomAnimator;

    /// <summary>
    /// Set in ClickMound when a click roll succeeds, or on the fifth click. The next click then
    /// opens the mound.
    /// </summary>
    [SerializeField] private bool _canBreakUp = false;

    /// <summary>
    /// Set after a mound has been opened, so any further ClickMound calls return at once. Both
    /// break flags are cleared by OnRecycle and by ChangeLevelByGrowthType(Mound).
    /// </summary>
    [SerializeField] private bool _isBreakUp = false;

    #endregion


    #region 水分生长属性

    /// <summary>
    /// Accumulates in Growing at growthUpPerSecond, or half that rate when water is at 5 or below.
    /// Reaching the stage's growthToNextLevel triggers GrowUp.
    /// </summary>
    [Header("水分生长属性")] [HideInInspector]
    public float currentGrowth;
    /// <summary>
    /// Kept on a 0 to 100 scale. Growing drains it by waterLoss per second, and GetWater raises it
    /// with a cap at 100. The 5 and 30 thresholds in MushroomIcon and Growing decide warnings and
    /// slow growth. Opening a mound sets it to 60.
    /// </summary>
    [HideInInspector]
    public float currentWater;

    #endregion

    #region 金币属性

    /// <summary>
    /// Coins held on the mushroom, at most maxSaveCoinsAmount. Each stored coin is also added to
    /// the garden's coinsSum, and GenerateCoins spawns them and subtracts them again.
    /// </summary>
    [Header("金币属性")] [HideInInspector]
    public int _currentCoin;

    /// <summary>
    /// Time since the last stored coin, or since the last dropped coin once storage is full. It is
    /// reset only when one of those thresholds is hit.
    /// </summary>
    private float _coinTimer;


    #endregion

    #region 互动属性

    /// <summary>
    /// 原始位置
    /// </summary>
    private Vector3 _originalPosition;

    /// <summary>
    /// Sibling component that owns the bloom, mud, press shader, shake strength and the interaction
    /// cooldown (CanInteract and _lastInteractTime).
    /// </summary>
    [HideInInspector] public MushroomInteract _mushroomInteract;
    /// <summary>
    /// False while the mushroom is a mound or freshly recycled. It becomes true when a mound grows
    /// up, or when a loaded non-mound arrives in HandleResponse. It gates interaction effects and
    /// every hover reaction beyond clearing badges.
    /// </summary>
    private bool _canInteract;


    /// <summary>
    /// Set once LoadInteracts has attached the current stage's effects. InteractAction and
    /// ReleaseInteracts do nothing until then, and OnRecycle clears it after releasing.
    /// </summary>
    private bool _isLoadedInteracts = false;
    /// <summary>
    /// Counts up in AutoInteract and is zeroed at the start of every MushroomInteract, so a manual
    /// click also postpones the next automatic one.
    /// </summary>
    private float _autoInteractTimer;
    /// <summary>
    /// Next automatic-interaction threshold in seconds. It is drawn from the species' min/max
    /// interval in HandleResponse and again after each automatic trigger.
    /// </summary>
    private float _autoInteractTime;


    #endregion

    #region 拖拽属性

    /// <summary>
    /// Drag component whose begin, place and cancel events are wired in Awake. Its enabled flag is
    /// switched off for mounds and back on after growth or load.
    /// </summary>
    [HideInInspector] public DragObjectController dragObjectController;
    /// <summary>
    /// Reshapes the polygon collider to the current sprite. GetHighestYLocal on it gives
    /// _currentHeight after every stage change.
    /// </summary>
    private AutoUpdatePolygonCollider _autoUpdatePolygonCollider;
    /// <summary>
    /// Cached waits for MoundTip: the hint is on for 2 seconds, then off for the 30-second wait
    /// declared below, so a hint repeats about every 32 seconds.
    /// </summary>
    private WaitForSeconds moundTipWaitForSecondsHide = new WaitForSeconds(2f);

    #endregion


    #region 关于配置表

    /// <summary>
    /// Index into the stage's sprite list. InitMushroomData sets it to 0, and it is redrawn at
    /// random when Sapling becomes Mature. The same index is used for the Seedling and Sapling
    /// lists, so those lists need at least that many entries.
    /// </summary>
    [HideInInspector] public int colorIndex = 0;
    /// <summary>
    /// Current stage's settings: thresholds, coins, light, collider width, coin position and
    /// interact effects. GrowUp and ChangeLevelByGrowthType replace it, and SaveMushroom stops
    /// before the stage-derived fields while it is null.
    /// </summary>
    [HideInInspector] public MushroomPerLevel mushroomPerLevel;
    /// <summary>
    /// Passed to StatusBar.ShowOnMushroom when a short right-click opens the status bar.
    /// </summary>
    [HideInInspector] public bool isStatusShow = false;
    private WaitForSeconds moundTipWaitForSecondsShow = new WaitForSeconds(30f);

    #endregion

    #region 关于蘑菇与装饰物和地面交互逻辑

    /// <summary>
    /// Top of the collider in local space. Multiplied by GameObjectScaleControl.CurrentScale, it
    /// places the status bar and head icon just above the sprite.
    /// </summary>
    private float _currentHeight;
    /// <summary>
    /// Seconds the right button has been held over this mushroom, counted in fixed steps. It is
    /// compared with the drag controller's rightMouseHoldTimeDuration.
    /// </summary>
    private float _holdRightButtonTimer = 0f;

    /// <summary>
    /// Input down/up events are true for one rendered frame only, while FixedUpdate may run zero or
    /// several times per frame. Update therefore latches them into these flags, and FixedUpdate
    /// consumes them.
    /// </summary>
    private bool _isPushRightButton = false;
    private bool _mouseButtonDownThisFrame = false;
    private bool _mouseButtonUpThisFrame = false;

    [HideInInspector] public bool isGenerating = false;

    /// <summary>
    /// While true, parentOrnamentID is a key into Garden.currentOrnaments, and that ornament's
    /// mushRoomsOnOrnament list holds this mushroom.
    /// </summary>
    [HideInInspector] public bool isOnOrnamentBefore = false;
    [HideInInspector] public string parentOrnamentID;

    /// <summary>
    /// Sorting layer ID of "Default", restored when the mushroom leaves an ornament.
    /// </summary>
    private int _originalSpriteSortingLayer = 0;

    #endregion

    #region 关于蘑菇头顶上标志

    /// <summary>
    /// Repositioned after every stage change to sit half the icon's height above the top of the
    /// sprite.
    /// </summary>
    [SerializeField] private Transform mushroomIconTransform;
    [SerializeField] private SpriteRenderer mushroomIcon;
    /// <summary>
    /// Frame time since the last repeated lack-of-water reminder while water is below 5. WaterIcon
    /// resets it.
    /// </summary>
    private float _showIconTimer = 0f;

    [SerializeField] private MushroomShining mushroomShing;

    /// <summary>
    /// Each flag mirrors an animator bool badge. The first mouse hover in OnMouseEnter clears both.
    /// </summary>
    public bool isNewFromEgg = false;
    public bool isNewForCatalog = false;

    #endregion

    /// <summary>
    /// Mound clicks counted without a successful break roll. The fifth click forces the mound to
    /// become breakable, and OnRecycle clears the count.
    /// </summary>
    private int _clickedTime = 0;
    public Animator mushroomIconAnimator;
    /// <summary>
    /// Makes the 5 to 30 water warning fire once. It is saved so a reload does not repeat it, and
    /// GetWater clears it so the warning can fire again after the next drying.
    /// </summary>
    [HideInInspector] public bool isShowLackOfWater = false;


    #region 生命周期函数

    /// <summary>
    /// Caches sibling components and subscribes the drag handlers. Multicast delegates run in
    /// subscription order, so on place OnPlaceOrnamentGround sets the ornament parent and z before
    /// SaveMushroom records the position. Cancel runs the same handlers but does not save.
    /// </summary>
    private void Awake()
    {
        _originalSpriteSortingLayer = SortingLayer.NameToID("Default");

        _autoUpdatePolygonCollider = GetComponent<AutoUpdatePolygonCollider>();
        _mushroomInteract = GetComponent<MushroomInteract>();

        dragObjectController = GetComponent<DragObjectController>();
        dragObjectController.OnBeginDrag += SortMushroom;
        dragObjectController.OnBeginDrag += ChangeSpriteOnGrab;
        dragObjectController.OnBeginDrag += MushroomGrabAudio;
        dragObjectController.OnPlace += OnPlaceOrnamentGround;
        dragObjectController.OnPlace += ChangeSpriteOnPlace;
        dragObjectController.OnPlace += MushroomPlaceAudio;
        dragObjectController.OnPlace += SaveMushroom;
        dragObjectController.OnCancel += OnPlaceOrnamentGround;
        dragObjectController.OnCancel += ChangeSpriteOnPlace;
        dragObjectController.OnCancel += MushroomPlaceAudio;
    }

    /// <summary>
    /// Called by the pool when it hands this mushroom out. A mound cannot be dragged until GrowUp
    /// enables the controller again.
    /// </summary>
    public void OnSpawn()
    {
        //如果是蘑菇土堆，不可以拖拽
        if (growthType == MushroomGrowthType.Mound)
        {
            dragObjectController.enabled = false;
        }

        // Rest position of the sprite, captured before any Shake runs. Shake and ApplyShakeEffect
        // offset from it and snap back to it.
        _originalPosition = mushRoomSprite.transform.localPosition;
        mushroomEffect.StartUnboxEffect();
        SetMaskColor(MonoSingleton<Garden>.Instance.gardenMaskColor);
    }

    private void Update()
    {
        // While a mushroom just placed through MushroomsPage.HandleMushroomSpawnCallback is held, a
        // right-click returns it to the library count and releases it. Any left-click, or a save,
        // ends this state.
        if (isGenerating)
        {
            if (Input.GetMouseButtonDown(1))
            {
                MonoSingleton<SaveManager>.Instance.gameData
                    .GardenDataDic[MonoSingleton<SaveManager>.Instance.gameData.currentGarden]
                    .currentMushrooms.Remove(guid);
                MonoSingleton<SaveManager>.Instance.gameData.LibraryMushroomDataDic[mushRoomSO.objectID].nums++;
                MonoSingleton<MushRoomPool>.Instance.ReleaseMushroom(this);
                MonoSingleton<StatusBar>.Instance.OnCollect.Invoke(mushRoomSO.objectID);

                MonoSingleton<DragInputManager>.Instance.targetObjectSpriteRenderer.sprite = null;

                _mushroomInteract.ShowMud();

                isGenerating = false;
            }

            if (Input.GetMouseButtonDown(0))
            {
                isGenerating = false;
            }
        }

        // These three run even for mounds because each returns early on Mound itself. Only the
        // head icon and right-click tracking are skipped below.
        Growing();
        GeneratingCoin();
        AutoInteract();

        //如果为土堆，不可以互动
        if (growthType == MushroomGrowthType.Mound) return;
        MushroomIcon();

        // A hold starts only when the press lands on this mushroom while it is not being moved. A
        // release anywhere ends the hold, so moving the cursor off the mushroom still closes it.
        if (Input.GetMouseButtonDown(1) && MonoSingleton<DragInputManager>.Instance.IsMouseOverThisObject(gameObject) &&
            !dragObjectController._canMove)
        {
            _mouseButtonDownThisFrame = true;
        }

        if (Input.GetMouseButtonUp(1))
        {
            _mouseButtonUpThisFrame = true;
        }
    }

    /// <summary>
    /// Example: with a hold duration of 0.3 and a fixed step of 0.02, releasing after 10 steps (0.2
    /// s) opens the status bar. Releasing after 20 steps only resets the timer and flags here.
    /// </summary>
    private void FixedUpdate()
    {
        if (_mouseButtonDownThisFrame)
        {
            _isPushRightButton = true;
            _mouseButtonDownThisFrame = false;
        }
        
        if (_isPushRightButton)
        {
            _holdRightButtonTimer += Time.fixedDeltaTime;
            if (_mouseButtonUpThisFrame)
            {
                // The status bar is reset to this mushroom, then shown at world y = mushroom y +
                // _currentHeight × scale.
                if (_holdRightButtonTimer < dragObjectController.rightMouseHoldTimeDuration)
                {
                    MonoSingleton<StatusBar>.Instance.ResetMushroom(this);
                    MonoSingleton<StatusBar>.Instance.ShowOnMushroom(
                        transform.position.y + _currentHeight * GameObjectScaleControl.CurrentScale, transform,
                        isStatusShow);
                }

                _holdRightButtonTimer = 0f;

                _isPushRightButton = false;
                _mouseButtonUpThisFrame = false;
            }
        }
        else if (_mouseButtonUpThisFrame)
        {
            _mouseButtonUpThisFrame = false;
        }
    }

    /// <summary>
    /// 蘑菇头顶状态图标
    /// </summary>
    private void MushroomIcon()
    {
        //显示LackOfWater
        if (currentWater < 5)
        {
            // Below 5 water the icon object is switched on, and it stays on after watering.
            if (!mushroomIcon.gameObject.activeSelf && growthType != MushroomGrowthType.Mound)
            {
                mushroomIcon.gameObject.SetActive(true);
            }

            // While water stays below 5, the lack-of-water trigger and sound repeat every 600
            // seconds of frame time. The sound call is also throttled to once per 3 seconds.
            _showIconTimer += Time.deltaTime;
            if (_showIconTimer >= 600f)
            {
                mushroomIconAnimator.SetTrigger(LackWater);
                MonoSingleton<AudioManager>.Instance.PlaySFXWithColdDown("LackWater", 3f);
                _showIconTimer = 0f;
            }
        }
        else if (currentWater >= 5 && currentWater < 30)
        {
            // From 5 up to 30 water the warning fires once, and the flag is saved at once so a
            // reload does not replay it. At 30 or above nothing happens.
            if (isShowLackOfWater == false)
            {
                mushroomIconAnimator.SetTrigger(LackWater);
                MonoSingleton<AudioManager>.Instance.PlaySFXWithColdDown("LackWater", 3f);
                _showIconTimer = 0f;
                isShowLackOfWater = true;
                SaveMushroom();
            }
        }
    }

    #endregion

    #region 统一鼠标交互逻辑

    private void MushroomGrabAudio()
    {
        // The grab clip depends only on the species' big-mushroom flag.
        if (mushRoomSO.isBigMushroom)
        {
            MonoSingleton<AudioManager>.Instance.PlaySFX("GrabMushroom_Big");
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlaySFX("grabMushroomButton");
        }
    }

    /// <summary>
    /// Loops until isTipingMound is cleared. Clearing the flag alone only ends the loop after the
    /// current wait, so ClickMound and OnRecycle also stop moundTipCoroutine on the Garden.
    /// </summary>
    public IEnumerator MoundTip()
    {
        isTipingMound = true;
        while (isTipingMound)
        {
            mushroomIconAnimator.SetBool(IsMoundFind, true);
            yield return moundTipWaitForSecondsHide;
            mushroomIconAnimator.SetBool(IsMoundFind, false);
            yield return moundTipWaitForSecondsShow;
        }
    }

    private bool isTipingMound = false;
    /// <summary>The running MoundTip, started on the Garden, which is where it is stopped.</summary>
    [HideInInspector] public Coroutine moundTipCoroutine;

    /// <summary>
    /// 处理左键单击
    /// </summary>
    private void OnMouseDown()
    {
        //土堆点击逻辑
        ClickMound();


        // ClickMound runs first and returns at once for non-mounds. If it just opened the mound,
        // growthType is already Seedling, so the same click continues into interaction and coin
        // release.
        if (growthType == MushroomGrowthType.Mound) return;
        MushroomInteract();

        // Clicking a mature Legendary mushroom counts toward the legendary-effect achievement.
        if (mushRoomSO.rarity == MushRoomRarity.Legendary && growthType == MushroomGrowthType.Mature)
        {
            SteamSDK.SO.LegendaryMushroomEffectAchievementSO.RecordLegendaryMushroomEffect();
            MonoSingleton<SteamSDK.SteamAchievementManager>.Instance.TriggerAchievementCheck("Achievement_Legendary_Mushroom_Effect_Count");
        }

        // Rapid-click counting runs only until the player ticks the tip's never-show toggle.
        if (!MonoSingleton<SaveManager>.Instance.gameData.neverShowMushroomInteractContinuouslyTip)
        {
            OnMushroomInteract();
        }

        // Every left click releases all stored coins, even when the interaction cooldown blocked
        // the effects.
        GenerateCoins();
        // A stage can mute the default click sound. It returns here, after coins have been
        // released.
        if (mushroomPerLevel.isMuteMushroomDefaultInteractAudio) return;

        if (mushRoomSO.isBigMushroom)
        {
            MonoSingleton<AudioManager>.Instance.PlaySFX(mushroomInteractSound_Big);
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlaySFX(mushroomInteractSound);
        }
    }

    private string mushroomInteractSound_Big = "ClickMushroom_Big";

    /// <summary>
    /// 处理蘑菇按下的所有逻辑
    /// </summary>
    private void MushroomInteract()
    {
        // Zeroing the automatic timer first means every call, including an automatic one, restarts
        // the wait toward the next automatic interaction.
        _autoInteractTimer = 0;
        if (!_mushroomInteract.CanInteract(Time.time)) return;
        // The cooldown time is stamped before the _canInteract check, so a call on a
        // non-interactable mushroom still uses up the cooldown.
        _mushroomInteract._lastInteractTime = Time.time;

        if (!_canInteract) return;

        _mushroomInteract.OnInteract?.Invoke();

        // Runs the current stage's effects on the targets chosen in InteractAction. These do
        // nothing until LoadInteracts has run.
        InteractAction(mushroomPerLevel.mushroomPerInteracts);

        // The press shader effect is triggered only for stages that enable interactShader.
        if (!mushroomPerLevel.interactShader) return;
        _mushroomInteract.TriggerPressEffect();
    }


    /// <summary>
    /// 处理鼠标交互
    /// 处理鼠标进入的Enter
    /// </summary>
    private void OnMouseEnter()
    {
        // The first hover clears both "new" badges, even on mounds and non-interactable mushrooms.
        if (isNewForCatalog)
        {
            isNewForCatalog = false;
            mushroomIconAnimator.SetBool(IsNewForCatalog, false);
        }

        if (isNewFromEgg)
        {
            isNewFromEgg = false;
            mushroomIconAnimator.SetBool(IsNewFromEgg, false);
        }

        if (!_canInteract) return;

        // Dragging across the mushroom with the left button held counts as a click-style
        // interaction. Mounds are excluded here even though _canInteract already stops them.
        if (Input.GetMouseButton(0))
        {
            if (growthType == MushroomGrowthType.Mound) return;
            MushroomInteract();
            if (mushroomPerLevel.isMuteMushroomDefaultInteractAudio) return;

            if (mushRoomSO.isBigMushroom)
            {
                MonoSingleton<AudioManager>.Instance.PlaySFX(mushroomInteractSound_Big);
            }
            else
            {
                MonoSingleton<AudioManager>.Instance.PlaySFX(mushroomInteractSound);
            }
        }
        else
        {
            // A plain hover only adds shake. The touch sound is skipped while the mushroom is
            // being moved or when the stage mutes it.
            _mushroomInteract.AddShakeStrength();
            if (!dragObjectController._canMove && !mushroomPerLevel.isMuteMushroomTouchAudio)
            {
                if (mushRoomSO.isBigMushroom)
                {
                    MonoSingleton<AudioManager>.Instance.PlaySFX("TouchMushroom_Big", 0.8f, 1.2f);
                }
                else
                {
                    MonoSingleton<AudioManager>.Instance.PlaySFX("EnterMushroom", 0.8f, 1.2f);
                }
            }
        }

        // Hovering also releases stored coins. GenerateCoins returns for mounds, so mounds never
        // drop coins this way.
        GenerateCoins();
    }


    /// <summary>
    /// Fades the light out for a species that shines only at night. An always-light species instead
    /// blends from night to day values, unless isForceCloseLight asks for a real fade-out.
    /// </summary>
    public void StartMushroomUnLight(float duration, float unLightDuration, bool isForceCloseLight = false)
    {
        if (growthType == MushroomGrowthType.Mound) return;
        // 如果是始终发光的蘑菇，特殊处理
        if (mushRoomSO.isAlwaysLight && !isForceCloseLight)
        {
            StartCoroutine(MushroomNightToDayLight_AlwaysLight(duration, unLightDuration));
            return;
        }

        StartCoroutine(MushroomUnLightAtNight(duration, unLightDuration));
    }

    /// <summary>
    /// Waits startCloseDuration, then fades night bloom and light toward clear with t = elapsed /
    /// unLightDuration. Example: with a 2 s fade at 0.5 s elapsed, t is 0.25, intensity is 75% of
    /// lightIntensity and radius is 75% of lightRadius. The light closes when the loop ends.
    /// </summary>
    public IEnumerator MushroomUnLightAtNight(float startCloseDuration, float unLightDuration)
    {
        yield return new WaitForSeconds(startCloseDuration);
        float elapsedTime = 0f;
        while (elapsedTime <= unLightDuration)
        {
            elapsedTime += Time.deltaTime;
            _mushroomInteract.SetBloomColor(
                Color.Lerp(mushRoomSO.bloomColor, Color.clear, elapsedTime / unLightDuration));
            _mushroomInteract.SetBloomTextureAlpha(1 - elapsedTime / unLightDuration);
            _mushroomInteract.MushroomBloom();

            mushroomLight.SetLightColor(Color.Lerp(mushRoomSO.lightColor, Color.clear, elapsedTime / unLightDuration));
            mushroomLight.SetLightIntensity(mushroomPerLevel.lightIntensity * (1 - elapsedTime / unLightDuration));
            mushroomLight.SetOuterRadius(mushroomPerLevel.lightRadius * (1 - elapsedTime / unLightDuration));
            yield return null;
        } 

        _mushroomInteract.MushInvisibleShining();
        mushroomLight.CloseLight();
    }

    /// <summary>
    /// Same fade-out as the night version, but starting from the day bloom, light colour, intensity
    /// and radius.
    /// </summary>
    public IEnumerator MushroomUnLightAtDay(float startCloseDuration, float unLightDuration)
    {
        yield return new WaitForSeconds(startCloseDuration);
        float elapsedTime = 0f;
        while (elapsedTime <= unLightDuration)
        {
            elapsedTime += Time.deltaTime;
            _mushroomInteract.SetBloomColor(Color.Lerp(mushRoomSO.dayBloomColor, Color.clear,
                elapsedTime / unLightDuration));
            _mushroomInteract.SetBloomTextureAlpha(1 - elapsedTime / unLightDuration);
            _mushroomInteract.MushroomBloom();

            mushroomLight.SetLightColor(Color.Lerp(mushRoomSO.dayLightColor, Color.clear,
                elapsedTime / unLightDuration));
            mushroomLight.SetLightIntensity(mushroomPerLevel.dayLightIntensity *
                                            (1 - elapsedTime / unLightDuration));
            mushroomLight.SetOuterRadius(mushroomPerLevel.dayLightRadius *
                                         (1 - elapsedTime / unLightDuration));
            yield return null;
        }

        _mushroomInteract.MushInvisibleShining();
        mushroomLight.CloseLight();
    }


    /// <summary>
    /// 蘑菇发光的时候调用这个开启发光
    /// </summary>
    /// <param name="duration"></param>
    /// <param name="lightDuration"></param>
    public void StartMushroomLight(float duration, float lightDuration, bool isForceOpenLight = false)
    {
        // Mounds never light. An always-light species blends from day to night values unless
        // isForceOpenLight asks for a fade-in from dark.
        if (growthType == MushroomGrowthType.Mound) return;
        // 如果是始终发光的蘑菇，特殊处理
        if (mushRoomSO.isAlwaysLight && !isForceOpenLight)
        {
            StartCoroutine(MushroomDayToNightLight_AlwaysLight(duration, lightDuration));
            return;
        }

        StartCoroutine(MushroomLightAtNight(duration, lightDuration));
    }

    //使蘑菇渐变发光 1秒后发光
    public IEnumerator MushroomLightAtNight(float startDuration, float lightDuration)
    {
        // After the delay the fade is abandoned if it is no longer night, so a late coroutine
        // cannot light the mushroom during the day.
        yield return new WaitForSeconds(startDuration);
        if (!MonoSingleton<Garden>.Instance.IsAtNight()) yield break;
        mushroomLight.OpenLight();
        _mushroomInteract.SetBloomTexture(mushRoomSO.lightTexture);

        float elapsedTime = 0f;
        while (elapsedTime <= lightDuration)
        {
            elapsedTime += Time.deltaTime;
            _mushroomInteract.SetBloomColor(Color.Lerp(Color.clear, mushRoomSO.bloomColor,
                elapsedTime / lightDuration));
            _mushroomInteract.SetBloomTextureAlpha(elapsedTime / lightDuration);
            _mushroomInteract.MushroomBloom();

            mushroomLight.SetLightColor(Color.Lerp(Color.clear, mushRoomSO.lightColor, elapsedTime / lightDuration));
            mushroomLight.SetLightIntensity(mushroomPerLevel.lightIntensity *
                                            (elapsedTime / lightDuration));
            mushroomLight.SetOuterRadius(mushroomPerLevel.lightRadius * (elapsedTime / lightDuration));
            yield return null;
        }

        // The exact target values are set after the loop, so the end state does not depend on the
        // fraction reached on the last frame.
        _mushroomInteract.SetBloomColor(mushRoomSO.bloomColor);
        _mushroomInteract.SetBloomTextureAlpha(1);
        _mushroomInteract.MushroomBloom();

        mushroomLight.SetLightColor(mushRoomSO.lightColor);
        mushroomLight.SetLightIntensity(mushroomPerLevel.lightIntensity);
        mushroomLight.SetOuterRadius(mushroomPerLevel.lightRadius);
    }

    public IEnumerator MushroomLightAtDay(float startDuration, float lightDuration)
    {
        yield return new WaitForSeconds(startDuration);
        // The day fade-in is abandoned if night has started during the delay.
        if (MonoSingleton<Garden>.Instance.IsAtNight()) yield break;
        mushroomLight.OpenLight();
        _mushroomInteract.SetBloomTexture(mushRoomSO.lightTexture);

        float elapsedTime = 0f;
        while (elapsedTime <= lightDuration)
        {
            elapsedTime += Time.deltaTime;
            _mushroomInteract.SetBloomColor(Color.Lerp(Color.clear, mushRoomSO.dayBloomColor,
                elapsedTime / lightDuration));
            _mushroomInteract.SetBloomTextureAlpha(elapsedTime / lightDuration);
            _mushroomInteract.MushroomBloom();

            mushroomLight.SetLightColor(
                Color.Lerp(Color.clear, mushRoomSO.dayLightColor, elapsedTime / lightDuration));
            mushroomLight.SetLightIntensity(mushroomPerLevel.dayLightIntensity *
                                            (elapsedTime / lightDuration));
            mushroomLight.SetOuterRadius(mushroomPerLevel.dayLightRadius * (elapsedTime / lightDuration));
            yield return null;
        }

        _mushroomInteract.SetBloomColor(mushRoomSO.dayBloomColor);
        _mushroomInteract.SetBloomTextureAlpha(1);
        _mushroomInteract.MushroomBloom();

        mushroomLight.SetLightColor(mushRoomSO.dayLightColor);
        mushroomLight.SetLightIntensity(mushroomPerLevel.dayLightIntensity);
        mushroomLight.SetOuterRadius(mushroomPerLevel.dayLightRadius);
    }

    public IEnumerator MushroomDayToNightLight_AlwaysLight(float startDuration, float lightDuration)
    {
        yield return new WaitForSeconds(startDuration);
        // Runs only if it is night and the light is already on. It then blends every value from
        // the day set to the night set, leaving texture alpha unchanged because the bloom is
        // already visible.
        if (!MonoSingleton<Garden>.Instance.IsAtNight() || !mushroomLight.isLighting) yield break;
        mushroomLight.OpenLight();
        _mushroomInteract.SetBloomTexture(mushRoomSO.lightTexture);

        float elapsedTime = 0f;
        while (elapsedTime <= lightDuration)
        {
            elapsedTime += Time.deltaTime;
            _mushroomInteract.SetBloomColor(Color.Lerp(mushRoomSO.dayBloomColor, mushRoomSO.bloomColor,
                elapsedTime / lightDuration));
            _mushroomInteract.MushroomBloom();

            mushroomLight.SetLightColor(
                Color.Lerp(mushRoomSO.dayLightColor, mushRoomSO.lightColor, elapsedTime / lightDuration));
            mushroomLight.SetLightIntensity(Mathf.Lerp(mushroomPerLevel.dayLightIntensity,
                mushroomPerLevel.lightIntensity, elapsedTime / lightDuration));
            mushroomLight.SetOuterRadius(Mathf.Lerp(mushroomPerLevel.dayLightRadius, mushroomPerLevel.lightRadius,
                elapsedTime / lightDuration));
            yield return null;
        }

        _mushroomInteract.SetBloomColor(mushRoomSO.bloomColor);
        _mushroomInteract.MushroomBloom();

        mushroomLight.SetLightColor(mushRoomSO.lightColor);
        mushroomLight.SetLightIntensity(mushroomPerLevel.lightIntensity);
        mushroomLight.SetOuterRadius(mushroomPerLevel.lightRadius);
    }

    public IEnumerator MushroomNightToDayLight_AlwaysLight(float startDuration, float lightDuration)
    {
        yield return new WaitForSeconds(startDuration);
        // Mirror of the day-to-night blend. It is abandoned if it is still night or the light is
        // off, then blends from night values to day values.
        if (MonoSingleton<Garden>.Instance.IsAtNight() || !mushroomLight.isLighting) yield break;

        mushroomLight.OpenLight();
        _mushroomInteract.SetBloomTexture(mushRoomSO.lightTexture);

        float elapsedTime = 0f;
        while (elapsedTime <= lightDuration)
        {
            elapsedTime += Time.deltaTime;
            _mushroomInteract.SetBloomColor(Color.Lerp(mushRoomSO.bloomColor, mushRoomSO.dayBloomColor,
                elapsedTime / lightDuration));
            _mushroomInteract.MushroomBloom();

            mushroomLight.SetLightColor(Color.Lerp(mushRoomSO.lightColor, mushRoomSO.dayLightColor,
                elapsedTime / lightDuration));
            mushroomLight.SetLightIntensity(Mathf.Lerp(mushroomPerLevel.lightIntensity,
                mushroomPerLevel.dayLightIntensity, elapsedTime / lightDuration));
            mushroomLight.SetOuterRadius(Mathf.Lerp(mushroomPerLevel.lightRadius, mushroomPerLevel.dayLightRadius,
                elapsedTime / lightDuration));
            yield return null;
        }

        _mushroomInteract.SetBloomColor(mushRoomSO.dayBloomColor);
        _mushroomInteract.MushroomBloom();

        mushroomLight.SetLightColor(mushRoomSO.dayLightColor);
        mushroomLight.SetLightIntensity(mushroomPerLevel.dayLightIntensity);
        mushroomLight.SetOuterRadius(mushroomPerLevel.dayLightRadius);
        yield return null;
    }

    /// <summary>
    /// Lets other code shake the mushroom the same way a plain hover does.
    /// </summary>
    public void MushroomShake()
    {
        _mushroomInteract.AddShakeStrength();
    }

    #endregion

    #region 相关逻辑函数

    /// <summary>
    /// Example: with intervals of 10 to 20 s, a draw of 14 means that after 14 s a new threshold is
    /// drawn and MushroomInteract fires, which zeroes the timer. Species flagged isStopAutoInteract
    /// never auto-interact.
    /// </summary>
    private void AutoInteract()
    {
        if (growthType == MushroomGrowthType.Mound) return;
        if (mushRoomSO.isStopAutoInteract) return;
        _autoInteractTimer += Time.deltaTime;
        if (_autoInteractTimer >= _autoInteractTime)
        {
            _autoInteractTime = Random.Range(mushRoomSO.minAutomaticInteractInterval,
                mushRoomSO.maxAutomaticInteractInterval);
            MushroomInteract();
        }
    }

    #region 浇水 accessed in Garden

    /// <summary>
    /// 浇水
    /// </summary>
    public void GetWater()
    {
        if (growthType == MushroomGrowthType.Mound) return;
        // Watering re-arms the 5 to 30 warning even when the tank is already full and nothing else
        // happens.
        isShowLackOfWater = false;
        if (currentWater >= 100) return;
        SteamSDK.SO.WateringCountAchievementSO.RecordWatering();
        // A failing achievement check is only logged, so watering still adds water and saves.
        try
        {
            MonoSingleton<SteamSDK.SteamAchievementManager>.Instance
                .TriggerAchievementCheck("Achievement_Watering_Count");
        }
        catch (Exception ex)
        {
            Debug.LogWarning($"触发成就检查失败: {ex.Message}");
        }

        // The water-icon animation plays after 0.5 s, and only when the tank was below 98 before
        // this watering. Invoke looks the method up by its name string, so renaming WaterIcon
        // silently stops the animation.
        if (currentWater < 98)
            Invoke("WaterIcon", 0.5f);
        // Example: water 80 plus an absorptivity of 30 gives 110, which is capped to 100 before
        // saving.
        currentWater += mushRoomSO.wateringAbsorptivity;
        if (currentWater >= 100) currentWater = 100;
        SaveMushroom();
    }

    /// <summary>
    /// Sets the badge flag at once but waits one frame before setting the animator bool.
    /// </summary>
    public IEnumerator InitFromEgg()
    {
        isNewFromEgg = true;
        yield return null;
        mushroomIconAnimator.SetBool(IsNewFromEgg, true);
    }

    private void WaterIcon()
    {
        // Restarts the 600-second lack-of-water reminder clock.
        _showIconTimer = 0f;
        
        mushroomIconAnimator.SetTrigger(WaterTrigger);
        mushroomIconAnimator.SetBool( IsWild, false);
    }

    #endregion

    #region 硬币相关

    /// <summary>
    /// Example: with an interval of 10 and a maximum of 5, a coin is stored and the garden coinsSum
    /// is raised every 10 s until 5 are held. After that, a normal coin drops every 24 s (10 × 2.4)
    /// and nothing more is stored.
    /// </summary>
    private void GeneratingCoin()
    {
        if (growthType == MushroomGrowthType.Mound) return;
        _coinTimer += Time.deltaTime;
        if (_currentCoin < mushroomPerLevel.maxSaveCoinsAmount)
        {
            if (_coinTimer >= mushroomPerLevel.generateCoinInterval)
            {
                _currentCoin++;
                _coinTimer = 0f;
                MonoSingleton<SaveManager>.Instance.gameData
                    .GardenDataDic[MonoSingleton<SaveManager>.Instance.gameData.currentGarden].coinsSum++;
            }
        }
        else
        {
            if (_coinTimer >= mushroomPerLevel.generateCoinInterval * 2.4f)
            {
                MonoSingleton<CoinPool>.Instance.SpawnCoin(
                    transform.TransformPoint(mushroomPerLevel.coinPosition),
                    (coin) => { coin.InitNormalCoin(); });
                _coinTimer = 0;
            }
        }
    }

    /// <summary>
    /// Spawns a coin object for every stored coin, then subtracts the released count from the
    /// garden's coinsSum. Mounds return before any of this.
    /// </summary>
    public void GenerateCoins(bool isPlayAudio = true)
    {
        if (growthType == MushroomGrowthType.Mound) return;
        int releasedCoins = 0;
        if (_currentCoin >= 1)
        {
            releasedCoins = _currentCoin;
            while (_currentCoin > 0)
            {
                int coinsValue = 1;
                // While 10 or more coins remain, Random.Range(0, 100) yields 0 to 99, and values
                // up to 5 give a 6-in-100 chance of one cold coin worth 10. Example: 23 stored
                // could spawn 10, then 13 singles. The value 10 is taken only when at least 10
                // remain, so the count never goes below zero.
                if (_currentCoin >= 10)
                {
                    if (Random.Range(0, 100) <= 5)
                    {
                        coinsValue = 10;
                    }
                }

                //生成实际硬币
                MonoSingleton<CoinPool>.Instance.SpawnCoin(
                    transform.TransformPoint(mushroomPerLevel.coinPosition),
                    (coin) =>
                    {
                        // coinsValue is declared inside the loop, so each callback captures its
                        // own value even if the pool runs the callback later.
                        if (coinsValue == 1)
                        {
                            coin.InitNormalCoin();
                        }
                        else
                        {
                            coin.InitColdCoin();
                        }
                    });
                _currentCoin -= coinsValue;
            }


            // Animal-triggered releases pass false to stay silent, but they still save and reduce
            // coinsSum.
            if (isPlayAudio)
            {
                MonoSingleton<AudioManager>.Instance.PlaySFX("GenerateCoins");
            }

            SaveMushroom();
        }


        // The garden total is reduced by the number of stored coins released here. When nothing
        // was stored, releasedCoins stays 0 and the total does not change.
        MonoSingleton<SaveManager>.Instance.gameData
            .GardenDataDic[MonoSingleton<SaveManager>.Instance.gameData.currentGarden].coinsSum -= releasedCoins;
    }

    #endregion

    #endregion

    #region 蘑菇逻辑

    private void Growing()
    {
        if (growthType == MushroomGrowthType.Mound) return;

        // Water drains at every stage past Mound, including Mature. The check is made before
        // subtracting, so the value can end one step slightly below zero and then stays there.
        if (currentWater >= 0)
        {
            currentWater -= mushRoomSO.waterLoss * Time.deltaTime;
        }

        // Mature mushrooms keep losing water but no longer grow.
        if (growthType == MushroomGrowthType.Mature) return;

        // At 5 water or less growth runs at half speed. Example: 2 per second becomes 1 per
        // second.
        if (currentWater <= 5)
        {
            currentGrowth += mushroomPerLevel.growthUpPerSecond / 2 * Time.deltaTime;
        }
        else
        {
            currentGrowth += mushroomPerLevel.growthUpPerSecond * Time.deltaTime;
        }

        if (currentGrowth >= mushroomPerLevel.growthToNextLevel)
        {
            // GrowUp replaces mushroomPerLevel, so the effect position and the growthToNextLevel
            // subtracted on the following lines come from the new stage.
            GrowUp();
            mushroomEffect.StartGrowUpEffect(mushroomPerLevel.coinPosition);
            currentGrowth -= mushroomPerLevel.growthToNextLevel;
            MonoSingleton<AudioManager>.Instance.PlaySFXWithColdDown("MushroomGrowUp", 0.1f);
        }
    }

    /// <summary>
    /// Advances one stage. It releases the old stage's interact effects, switches sprite, settings,
    /// collider width and save entry, then refreshes collider, icon, shine, light position and mud,
    /// and loads the new stage's effects. Mature only reloads its effects.
    /// </summary>
    public void GrowUp()
    {
        switch (growthType)
        {
            case MushroomGrowthType.Mound:
                // The mound animator is switched off so it no longer overrides the seedling sprite
                // set next.
                if (mushRoomAnimator.enabled)
                {
                    mushRoomAnimator.enabled = false;
                }

                dragObjectController.enabled = true;
                _canInteract = true;
                growthType = MushroomGrowthType.Seedling;
                mushRoomSprite.sprite = mushRoomSO.mushroomPerLevels[0].sprites[colorIndex];
                dragObjectController.targetSprite = mushRoomSO.mushroomPerLevels[0].sprites[colorIndex];
                MonoSingleton<SaveManager>.Instance.gameData
                    .GardenDataDic[MonoSingleton<SaveManager>.Instance.gameData.currentGarden].currentMushrooms[guid]
                    .growthType = MushroomGrowthType.Seedling;

                mushroomPerLevel = mushRoomSO.mushroomPerLevels[0];
                // placeCollider.size is a copied struct, so only the width is changed on the copy
                // before it is assigned back.
                var seedlingColliderSize = dragObjectController.placeCollider.size;
                seedlingColliderSize.x = mushroomPerLevel.mushroomColliderWidth;
                dragObjectController.placeCollider.size = seedlingColliderSize;
                _mushroomInteract.interactInterval = mushRoomSO.mushroomPerLevels[0].intervalInteractTime;
                LightMushroom();

                // A species not yet unlocked in the library shows the "new for catalog" badge on
                // its first seedling.
                if (!MonoSingleton<SaveManager>.Instance.gameData.LibraryMushroomDataDic[mushRoomSO.objectID]
                        .isUnLocked)
                {
                    mushroomIconAnimator.SetBool(IsNewForCatalog, true);
                    isNewForCatalog = true;
                }

                // A freshly opened mound starts with 60 water.
                currentWater = 60;
                break;
            case MushroomGrowthType.Seedling:
                // The old stage's effects are released while mushroomPerLevel still refers to that
                // stage, before it is replaced below.
                ReleaseInteracts(mushroomPerLevel.mushroomPerInteracts);
                growthType = MushroomGrowthType.Sapling;

                mushRoomSprite.sprite = mushRoomSO.mushroomPerLevels[1].sprites[colorIndex];
                dragObjectController.targetSprite = mushRoomSO.mushroomPerLevels[1].sprites[colorIndex];
                MonoSingleton<SaveManager>.Instance.gameData
                    .GardenDataDic[MonoSingleton<SaveManager>.Instance.gameData.currentGarden].currentMushrooms[guid]
                    .growthType = MushroomGrowthType.Sapling;

                mushroomPerLevel = mushRoomSO.mushroomPerLevels[1];
                _mushroomInteract.interactInterval = mushRoomSO.mushroomPerLevels[1].intervalInteractTime;
                var saplingColliderSize = dragObjectController.placeCollider.size;
                saplingColliderSize.x = mushroomPerLevel.mushroomColliderWidth;
                dragObjectController.placeCollider.size = saplingColliderSize;

                break;
            case MushroomGrowthType.Sapling:
                ReleaseInteracts(mushroomPerLevel.mushroomPerInteracts);
                growthType = MushroomGrowthType.Mature;
                // Random.Range with int bounds excludes the maximum, so the mature colour index is
                // 0 to Count − 1. The index is kept and saved.
                colorIndex = Random.Range(0, mushRoomSO.mushroomPerLevels[2].sprites.Count);
                mushRoomSprite.sprite = mushRoomSO.mushroomPerLevels[2].sprites[colorIndex];
                dragObjectController.targetSprite = mushRoomSO.mushroomPerLevels[2].sprites[colorIndex];
                MonoSingleton<SaveManager>.Instance.gameData
                    .GardenDataDic[MonoSingleton<SaveManager>.Instance.gameData.currentGarden].currentMushrooms[guid]
                    .growthType = MushroomGrowthType.Mature;

                mushroomPerLevel = mushRoomSO.mushroomPerLevels[2];
                _mushroomInteract.interactInterval = mushRoomSO.mushroomPerLevels[2].intervalInteractTime;
                var matureColliderSize = dragObjectController.placeCollider.size;
                matureColliderSize.x = mushroomPerLevel.mushroomColliderWidth;
                dragObjectController.placeCollider.size = matureColliderSize;

                // Reaching maturity notifies the status bar's collect listeners with this species
                // ID.
                MonoSingleton<StatusBar>.Instance.OnCollect?.Invoke(mushRoomSO.objectID);

                break;
            case MushroomGrowthType.Mature:
                ReleaseInteracts(mushroomPerLevel.mushroomPerInteracts);
                break;
        }

        SaveMushroom();

        _autoUpdatePolygonCollider.UpdateColliderToMatchSprite();
        _currentHeight = _autoUpdatePolygonCollider.GetHighestYLocal();
        // Icon world y = half the icon sprite's height + mushroom y + top of collider × scale,
        // with z set to 0.
        mushroomIconTransform.position = new Vector3(mushroomIconTransform.position.x,
            mushroomIcon.sprite.bounds.size.y / 2f + transform.position.y + _currentHeight *
            GameObjectScaleControl.CurrentScale, 0);
        mushroomShing.transform.localPosition = mushroomPerLevel.coinPosition;
        mushroomLight.SetLightLocalPos(mushroomPerLevel.coinPosition);
        onMushroomGrowUp?.Invoke(growthType);
        _mushroomInteract.ShowMud();
        _mushroomInteract.SetMudTexture(mushroomPerLevel.perMudTexture);

        // Loading the new stage's effects also sets _isLoadedInteracts, which later releases and
        // interactions need.
        LoadInteracts(mushroomPerLevel.mushroomPerInteracts);
    }

    /// <summary>
    /// Applies a stage's sprite, settings, collider width and mud without advancing it.
    /// HandleResponse uses it to restore saved mushrooms. The parameter shadows the field of the
    /// same name, and Mound only clears the break flags.
    /// </summary>
    public void ChangeLevelByGrowthType(MushroomGrowthType growthType)
    {
        switch (growthType)
        {
            case MushroomGrowthType.Mound:
                _isBreakUp = false;
                _canBreakUp = false;
              
                break;
            case MushroomGrowthType.Seedling:
                mushRoomSprite.sprite = mushRoomSO.mushroomPerLevels[0].sprites[colorIndex];
                dragObjectController.targetSprite = mushRoomSO.mushroomPerLevels[0].sprites[colorIndex];
                mushroomPerLevel = mushRoomSO.mushroomPerLevels[0];
                var seedlingColliderSize = dragObjectController.placeCollider.size;
                seedlingColliderSize.x = mushroomPerLevel.mushroomColliderWidth;
                dragObjectController.placeCollider.size = seedlingColliderSize;
                _mushroomInteract.interactInterval = mushRoomSO.mushroomPerLevels[0].intervalInteractTime;
                _mushroomInteract.ShowMud();
                break;
            case MushroomGrowthType.Sapling:
                mushRoomSprite.sprite = mushRoomSO.mushroomPerLevels[1].sprites[colorIndex];
                dragObjectController.targetSprite = mushRoomSO.mushroomPerLevels[1].sprites[colorIndex];
                mushroomPerLevel = mushRoomSO.mushroomPerLevels[1];
                var saplingColliderSize = dragObjectController.placeCollider.size;
                saplingColliderSize.x = mushroomPerLevel.mushroomColliderWidth;
                dragObjectController.placeCollider.size = saplingColliderSize;

                _mushroomInteract.interactInterval = mushRoomSO.mushroomPerLevels[1].intervalInteractTime;
                _mushroomInteract.ShowMud();

                break;
            case MushroomGrowthType.Mature:
                mushRoomSprite.sprite = mushRoomSO.mushroomPerLevels[2].sprites[colorIndex];
                dragObjectController.targetSprite = mushRoomSO.mushroomPerLevels[2].sprites[colorIndex];
                mushroomPerLevel = mushRoomSO.mushroomPerLevels[2];
                var matureColliderSize = dragObjectController.placeCollider.size;
                matureColliderSize.x = mushroomPerLevel.mushroomColliderWidth;
                dragObjectController.placeCollider.size = matureColliderSize;

                _mushroomInteract.interactInterval = mushRoomSO.mushroomPerLevels[2].intervalInteractTime;
                _mushroomInteract.ShowMud();

                break;
        }

        SaveMushroom();

        _autoUpdatePolygonCollider.UpdateColliderToMatchSprite();
        _currentHeight = _autoUpdatePolygonCollider.GetHighestYLocal();
        mushroomIconTransform.position =
            new Vector3(mushroomIconTransform.position.x,
                mushroomIcon.sprite.bounds.size.y / 2f + transform.position.y + _currentHeight *
                GameObjectScaleControl.CurrentScale, 0);
        mushroomShing.transform.localPosition = mushroomPerLevel.coinPosition;
        mushroomLight.SetLightLocalPos(mushroomPerLevel.coinPosition);
        _mushroomInteract.SetMudTexture(mushroomPerLevel.perMudTexture);
    }

    /// <summary>
    /// An animal touch shakes the mushroom and releases coins without the coin sound.
    /// </summary>
    public void OnAnimalTriggerClickMushroom()
    {
        _mushroomInteract.AddShakeStrength();
        GenerateCoins(false);
    }

    public void OnAnimalTriggerClickMound()
    {
        ClickMound();
    }

    private void ClickMound()
    {
        // Only an unopened mound reacts to a click, and anything else returns at once.
        if (growthType != MushroomGrowthType.Mound || _isBreakUp) return;
        // The first click stops the repeating mound hint on the Garden, where it runs.
        if (isTipingMound)
        {
            isTipingMound = false;
            MonoSingleton<Garden>.Instance.StopCoroutine(moundTipCoroutine);
            mushroomIconAnimator.SetBool(IsMoundFind, false);
        }

        // Second phase: a mound already marked breakable opens on this click.
        if (_canBreakUp)
        {
            SteamSDK.SO.OpenMoundCountAchievementSO.RecordOpenMound();
            try
            {
                MonoSingleton<SteamSDK.SteamAchievementManager>.Instance
                    .TriggerAchievementCheck("Achievement_Open_Mound_Count");
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"触发成就检查失败: {ex.Message}");
            }

            // Resets z to 0, which undoes the −1 shift that HandleResponse gives a loaded mound.
            transform.position = new Vector3(transform.position.x, transform.position.y, 0);
            // GrowUp runs before _isBreakUp is set, turning the mound into a seedling, and the
            // effects then use the seedling's coin position.
            GrowUp();
            _isBreakUp = true;
            mushroomEffect.StartMoundUpEffect(mushRoomSO.mushroomPerLevels[0].coinPosition, mushRoomSO.rarity);
            mushroomShing.MoundUpStars();
            mushroomShing.transform.localPosition = mushroomPerLevel.coinPosition;
            // Each rarity has its own opening sound, and Dlc shares the Legendary one.
            switch (mushRoomSO.rarity)
            {
                case MushRoomRarity.Normal:
                    MonoSingleton<AudioManager>.Instance.PlaySFX("1LevelMoundUp");
                    break;
                case MushRoomRarity.Rarity:
                    MonoSingleton<AudioManager>.Instance.PlaySFX("2LevelMoundUp");
                    break;
                case MushRoomRarity.Epic:
                    MonoSingleton<AudioManager>.Instance.PlaySFX("3LevelMoundUp");
                    break;
                case MushRoomRarity.Legendary:
                    MonoSingleton<AudioManager>.Instance.PlaySFX("4LevelMoundUp");
                    break;
                case MushRoomRarity.Dlc:
                    MonoSingleton<AudioManager>.Instance.PlaySFX("4LevelMoundUp");
                    break;
            }

            // Returning here skips the unbox effect and shake used for ordinary mound clicks.
            return;
        }
        else
        {
            // Each click has a 30% chance to make the mound breakable, and the fifth click always
            // does. Example: four failed rolls, then click five forces the break sprite and light
            // beam.
            _clickedTime++;
            float randomValue = Random.Range(0f, 1f); // 生成0-1的随机数
            // 可以拆开
            if (((randomValue <= 0.3f && !_canBreakUp) || (_clickedTime >= 5 && !_canBreakUp)))
            {
                if (mushRoomAnimator.enabled)
                {
                    mushRoomAnimator.enabled = false;
                }

                _canBreakUp = true;
                mushRoomSprite.sprite = moundBreakSprite;
                mushroomShing.MoundLightBeam(mushRoomSO.rarity);
                MonoSingleton<AudioManager>.Instance.PlaySFX("BreakMound");
            }
            else if (randomValue > 0.3f && !_canBreakUp)
            {
                MonoSingleton<AudioManager>.Instance.PlaySFXWithColdDown("ClickMound", 0.1f, 0.9f, 1.2f);
            }
        }

        // Every non-opening mound click plays the unbox effect and shakes the sprite for
        // shakeDuration.
        mushroomEffect.StartUnboxEffect();
        StartCoroutine(Shake(shakeDuration));
    }

    /// <summary>
    /// Shakes at a fixed half intensity each frame, then snaps the sprite back to
    /// _originalPosition.
    /// </summary>
    private IEnumerator Shake(float duration)
    {
        float t = 0f;
        while (t <= duration)
        {
            ApplyShakeEffect(.5f, mushRoomSprite.transform);
            t += Time.deltaTime;
            yield return null;
        }

        mushRoomSprite.transform.localPosition = _originalPosition;
    }

    #endregion

    #region 蘑菇放置后的处理

    /// <summary>
    /// Handles both place and cancel. A null hit counts as ground. Otherwise the ornament comes
    /// from the hit object's parent and the ground settings from the hit object itself.
    /// </summary>
    public void OnPlaceOrnamentGround(GameObject hitObject)
    {
        //如果命中的不是地面
        Ornament ornament = null;
        OrnamentGround ornamentGround = null;
        if (hitObject != null)
        {
            ornament = hitObject.transform.parent.GetComponent<Ornament>();
            ornamentGround = hitObject.transform.GetComponent<OrnamentGround>();
        }


        //曾经在装饰物上后，命中的不是装饰物，则重设父级
        if (isOnOrnamentBefore && ornament == null)
        {
            MonoSingleton<Garden>.Instance.currentOrnaments[parentOrnamentID].mushRoomsOnOrnament.Remove(this);

            isOnOrnamentBefore = false;
            parentOrnamentID = null;
            SetDefaultParent();
        }
        // 如果之前在某个装饰物上，并且当前装饰物与之前的不同，则从之前的装饰物移除
        else if (isOnOrnamentBefore && ornament != MonoSingleton<Garden>.Instance.currentOrnaments[parentOrnamentID])
        {
            MonoSingleton<Garden>.Instance.currentOrnaments[parentOrnamentID].mushRoomsOnOrnament.Remove(this);
        }


        if (ornament)
        {
            // GameManager picks the sprite's sorting layer from the ornament's layer and the
            // ground's mushroomLayerIndex, and the index is saved for reload.
            int targetLayerID = MonoSingleton<GameManager>.Instance.FindBackSortingLayerID(
                ornament.ornamentSpriteRenderer.sortingLayerID, ornamentGround.mushroomLayerIndex);

            // z = ornament placement index + (layer index − 1) × 0.1 − 0.5. Example: index 3 with
            // layer index 2 gives 2.6.
            transform.position = new Vector3(transform.position.x, transform.position.y,
                ornament._placeIndexFromLayer + (ornamentGround.mushroomLayerIndex - 1) * 0.1f - 0.5f);

            mushRoomSprite.sortingLayerID = targetLayerID;
            MonoSingleton<SaveManager>.Instance.gameData
                .GardenDataDic[MonoSingleton<SaveManager>.Instance.gameData.currentGarden]
                .currentMushrooms[guid]
                .ornemntSortingLayerIndex = ornamentGround.mushroomLayerIndex;


            transform.SetParent(ornament.mushroomParent);

            // The list check keeps a re-placement on the same ornament from adding a duplicate.
            if (!ornament.mushRoomsOnOrnament.Contains(this))
            {
                ornament.mushRoomsOnOrnament.Add(this);
            }


            parentOrnamentID = ornament.guid;

            MonoSingleton<SaveManager>.Instance.gameData
                .GardenDataDic[MonoSingleton<SaveManager>.Instance.gameData.currentGarden].currentMushrooms[guid]
                .parentOrnamentID = ornament.guid;
            isOnOrnamentBefore = true;
        }

        // The ornament-mushroom achievement is checked after every place or cancel, with failures
        // only logged.
        try
        {
            MonoSingleton<SteamSDK.SteamAchievementManager>.Instance
                .TriggerAchievementCheck("Achievement_Ornament_Mushroom_Count");
        }
        catch (Exception ex)
        {
            Debug.LogWarning($"触发成就检查失败: {ex.Message}");
        }
    }

    #endregion

    #region 拖拽逻辑

    /// <summary>
    /// 置顶
    /// </summary>
    private void SortMushroom()
    {
        // Raises the shared counter so the grabbed mushroom draws above all others, and saves that
        // order.
        topmostSort++;
        mushRoomSprite.sortingOrder = topmostSort;
        // 更新存档
        MonoSingleton<SaveManager>.Instance.gameData
            .GardenDataDic[MonoSingleton<SaveManager>.Instance.gameData.currentGarden].currentMushrooms[guid]
            .sortingOrder = topmostSort;
    }

    private void ChangeSpriteOnGrab()
    {
        // The mud under the mushroom is hidden while it is carried.
        _mushroomInteract.HideMud();
    }

    private void ChangeSpriteOnPlace(GameObject hitObject = null)
    {
        // Placing or cancelling shows the mud again and plays the unbox effect.
        _mushroomInteract.ShowMud();
        mushroomEffect.StartUnboxEffect();
    }

    private void MushroomPlaceAudio(GameObject hitObject)
    {
        // The placement clip depends only on the big-mushroom flag.
        if (mushRoomSO.isBigMushroom)
        {
            MonoSingleton<AudioManager>.Instance.PlaySFX("PlaceMushroom_Big");
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlaySFX("PlaceMushroom");
        }
    }

    /// <summary>
    /// 保存到存档系统
    /// </summary>
    public void SaveMushroom(GameObject hitObject = null)
    {
        // Every save also ends the isGenerating right-click window.
        isGenerating = false;
        if (string.IsNullOrEmpty(guid)) return;
        MushRoomData data =
            MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic[
                MonoSingleton<SaveManager>.Instance.gameData.currentGarden].currentMushrooms[guid];
        // The position is stored relative to the Garden transform, not in world space.
        Vector3 localPosition = MonoSingleton<Garden>.Instance.transform.InverseTransformPoint(transform.position);
        data.colorIndex = colorIndex;
        data.positionX = localPosition.x;
        data.positionY = localPosition.y;
        data.positionZ = localPosition.z;
        data.growthType = growthType;
        data.currentCoins = _currentCoin;
        data.currentGrowth = currentGrowth;
        data.currentWater = currentWater;
        // The save time is stored as UTC ticks next to the per-second rates below.
        data.lastCheckTime = DateTime.UtcNow.Ticks;
        data.isFlip = dragObjectController.IsFlipped();
        data.isShowLackOfWater = isShowLackOfWater;
        // Stage-derived rates are written only once a stage is known.
        if (mushroomPerLevel is null) return;
        data.maxGrowth = mushroomPerLevel.growthToNextLevel;
        data.maxCoinNum = mushroomPerLevel.maxSaveCoinsAmount;
        // Saved as a rate: an interval of 10 s is stored as 0.1 coins per second.
        data.generateCoinPersecond = 1f / mushroomPerLevel.generateCoinInterval;
        data.growthPerSecond = mushroomPerLevel.growthUpPerSecond;
        data.lossWaterPerSecend = mushRoomSO.waterLoss;
    }

    public MushroomLight mushroomLight;

    #endregion

    #region 震动效果

    /// <summary>
    /// Samples Perlin noise along separate axes for x and y. (n − 0.5) × 2 maps roughly 0..1 to
    /// −1..1, which is then scaled by maxShakeIntensity × progress.
    /// </summary>
    private void ApplyShakeEffect(float progress, Transform shakeObject)
    {
        // 震动强度随蓄力进度增大
        float currentShakeIntensity = maxShakeIntensity * progress;

        // 基于柏林噪声的震动偏移
        float offsetX = (Mathf.PerlinNoise(Time.time * shakeFrequency, 0) - 0.5f) * 2f * currentShakeIntensity;
        float offsetY = (Mathf.PerlinNoise(0, Time.time * shakeFrequency) - 0.5f) * 2f * currentShakeIntensity;

        // 应用震动效果
        shakeObject.localPosition = _originalPosition + new Vector3(offsetX, offsetY, 0);
    }

    #endregion

    #region 矫正数据

    /// <summary>
    /// Asks the data channel for a species by ID, and the answer comes back through HandleResponse.
    /// </summary>
    public void RequestMushroomData(string mushroomID)
    {
        MonoSingleton<DataEventChannel>.Instance.Raise_ID(mushroomID, HandleResponse);
    }

    /// <summary>
    /// Asks the data channel for a species by rarity, and the answer comes back through
    /// HandleResponse as well.
    /// </summary>
    public void RequestMushroomData(MushRoomRarity mushRoomRarity)
    {
        MonoSingleton<DataEventChannel>.Instance.Raise_Rarity(mushRoomRarity, HandleResponse);
    }


    /// <summary>
    /// With a species object, a loaded mushroom is restored through ChangeLevelByGrowthType, while
    /// a new one gets a save entry. A null answer removes the mushroom from the Garden and returns
    /// it to the pool.
    /// </summary>
    private void HandleResponse(ScriptableObject requestedSO)
    {
        if (requestedSO is MushRoomSO)
        {
            mushRoomSO = (MushRoomSO)requestedSO;
            _mushroomInteract.HideMud();
            if (isLoadedMushroom)
            {
                //一切照常
                ChangeLevelByGrowthType(growthType);
                // A restored non-mound is made draggable and interactive, lit for the current time
                // of day, and has its stage effects loaded.
                if (growthType != MushroomGrowthType.Mound)
                {
                    dragObjectController.enabled = true;
                    _canInteract = true;
                    LightMushroom();

                    LoadInteracts(mushroomPerLevel.mushroomPerInteracts);
                }
                else
                {
                    // A restored mound moves one unit toward the camera in z and stays unlit, and
                    // ClickMound resets z when it opens.
                    transform.position = new Vector3(transform.position.x, transform.position.y,
                        transform.position.z - 1);
                    _mushroomInteract.MushInvisibleShining();
                }
            }
            else
            {
                //初始化处理
                InitMushroomData(mushRoomSO);
            }
        }
        else if (!requestedSO)
        {
            Debug.LogWarning("Requested Mushroom Data is null");
            MonoSingleton<Garden>.Instance.RemoveCurrentMushroom(this);
            MonoSingleton<MushRoomPool>.Instance.ReleaseMushroom(this);
            return;
        }

        // The collider is refit one frame later, after the sprite changes above have taken effect.
        StartCoroutine(UpdateColliderWhenInit());
        dragObjectController.UpdateRange();
        // Draws the first automatic-interaction threshold. Until then the threshold is 0.
        _autoInteractTime = Random.Range(mushRoomSO.minAutomaticInteractInterval,
            mushRoomSO.maxAutomaticInteractInterval);
    }

    private IEnumerator UpdateColliderWhenInit()
    {
        yield return null;
        _autoUpdatePolygonCollider.UpdateColliderToMatchSprite();
    }

    #endregion

    #region 关于光

    /// <summary>
    /// Sets the light for the current time of day. Species with interactLight are skipped entirely.
    /// At night, light-attribute non-mounds use the night values, and by day only always-light
    /// species shine. Everything else is turned off.
    /// </summary>
    public void LightMushroom()
    {
        //改这个变量是为了让非夜间可以发光的正常发光，夜间可以发光的特殊处理
        if (mushRoomSO.interactLight)
        {
            return;
        }

        if (MonoSingleton<Garden>.Instance.IsAtNight() && HasLight() && growthType != MushroomGrowthType.Mound)
        {
            // 显示光效
            _mushroomInteract.SetBloomColor(mushRoomSO.bloomColor);
            _mushroomInteract.SetBloomTexture(mushRoomSO.lightTexture);
            _mushroomInteract.SetBloomTextureAlpha(1);
            _mushroomInteract.MushroomBloom();
            mushroomLight.SetLightColor(mushRoomSO.lightColor);
            mushroomLight.SetLightIntensity(mushroomPerLevel.lightIntensity);
            mushroomLight.SetOuterRadius(mushroomPerLevel.lightRadius);
            mushroomLight.OpenLight();
        }
        else if (!MonoSingleton<Garden>.Instance.IsAtNight() && mushRoomSO.isAlwaysLight)
        {
            _mushroomInteract.SetBloomColor(mushRoomSO.dayBloomColor);
            _mushroomInteract.SetBloomTexture(mushRoomSO.lightTexture);
            _mushroomInteract.SetBloomTextureAlpha(1);
            _mushroomInteract.MushroomBloom();
            mushroomLight.SetLightColor(mushRoomSO.dayLightColor);
            mushroomLight.SetLightIntensity(mushroomPerLevel.dayLightIntensity);
            mushroomLight.SetOuterRadius(mushroomPerLevel.dayLightRadius);
            mushroomLight.OpenLight();
        }
        else
        {
            _mushroomInteract.SetBloomTextureAlpha(0);
            mushroomLight.CloseLight();
            _mushroomInteract.MushInvisibleShining();
        }
    }


    /// <summary>
    /// 初始化蘑菇数据
    /// </summary>
    public void InitMushroomData(MushRoomSO mushRoomSO)
    {
        this.mushRoomSO = mushRoomSO;
        // A new guid is made on every call, and the save entry stores the current growth, water,
        // coins and stage (Mound after recycle).
        guid = Guid.NewGuid().ToString();
        colorIndex = 0;
        // The drag preview sprite and collider width are taken from the seedling stage, even while
        // the mushroom is still a mound.
        dragObjectController.targetSprite = mushRoomSO.mushroomPerLevels[0].sprites[colorIndex];
        var colliderSize = dragObjectController.placeCollider.size;
        colliderSize.x = mushRoomSO.mushroomPerLevels[0].mushroomColliderWidth;
        dragObjectController.placeCollider.size = colliderSize;
        Vector3 localPosition =
            MonoSingleton<Garden>.Instance.transform.InverseTransformPoint(transform.position);
        MushRoomData data = new MushRoomData(mushRoomSO.objectID, colorIndex, localPosition.x,
            localPosition.y, localPosition.z, currentGrowth, currentWater, _currentCoin, growthType);
        MonoSingleton<SaveManager>.Instance.gameData
            .GardenDataDic[MonoSingleton<SaveManager>.Instance.gameData.currentGarden].currentMushrooms[guid] =
            data;
        _mushroomInteract.MushInvisibleShining();
    }

    /// <summary>
    /// Counters for OnMushroomInteract's rapid-click detection.
    /// </summary>
    private int interactMushroomCount = 0;
    private float firstinteractTime = 0f;


    /// <summary>
    /// Base effects attach to the sprite object, while Light and Particle effects attach to the
    /// root. Other effect types are ignored. InteractAction and ReleaseInteracts use the same
    /// mapping.
    /// </summary>
    private void LoadInteracts(List<IMushroomInteract> interacts)
    {
        foreach (var interact in interacts)
        {
            if (interact.interactEnum == InteractEnum.Base)
            {
                interact.OnLoadInteract(mushRoomSprite.gameObject);
            }
            else if (interact.interactEnum == InteractEnum.Light)
            {
                interact.OnLoadInteract(gameObject);
            }
            else if (interact.interactEnum == InteractEnum.Particle)
            {
                interact.OnLoadInteract(gameObject);
            }
        }

        _isLoadedInteracts = true;
    }

    private void InteractAction(List<IMushroomInteract> interacts)
    {
        if (!_isLoadedInteracts) return;
        foreach (var interact in interacts)
        {
            if (interact.interactEnum == InteractEnum.Base)
            {
                interact.ExecuteEffect(mushRoomSprite.gameObject);
            }
            else if (interact.interactEnum == InteractEnum.Light)
            {
                interact.ExecuteEffect(gameObject);
            }
            else if (interact.interactEnum == InteractEnum.Particle)
            {
                interact.ExecuteEffect(gameObject);
            }
        }
    }

    private void ReleaseInteracts(List<IMushroomInteract> interacts)
    {
        if (!_isLoadedInteracts) return;
        foreach (var interact in interacts)
        {
            if (interact.interactEnum == InteractEnum.Base)
            {
                interact.OnMushroomRelease(mushRoomSprite.gameObject);
            }
            else if (interact.interactEnum == InteractEnum.Light)
            {
                interact.OnMushroomRelease(gameObject);
            }
            else if (interact.interactEnum == InteractEnum.Particle)
            {
                interact.OnMushroomRelease(gameObject);
            }
        }
    }

    #endregion


    /// <summary>
    /// Moves the mushroom off any ornament: Default sorting layer, current top order, z 0, pool
    /// parent, and the saved parent ID cleared.
    /// </summary>
    public void SetDefaultParent()
    {
        mushRoomSprite.sortingLayerID = _originalSpriteSortingLayer;
        mushRoomSprite.sortingOrder = topmostSort;
        transform.position = new Vector3(transform.position.x, transform.position.y, 0);
        transform.SetParent(MonoSingleton<MushRoomPool>.Instance.mushroomParent);
        MonoSingleton<SaveManager>.Instance.gameData
            .GardenDataDic[MonoSingleton<SaveManager>.Instance.gameData.currentGarden].currentMushrooms[guid]
            .parentOrnamentID = null;
    }

    #region 蘑菇池回收

    /// <summary>
    /// 当被池子回收时回调的函数
    /// </summary>
    public void OnRecycle()
    {
        // Resets the mushroom for reuse. The stage effects are released while mushroomPerLevel
        // still refers to the last stage, and the Garden's mushroom count drops by one and is
        // announced.
        _clickedTime = 0;
        _canInteract = false;
        guid = "";
        isLoadedMushroom = false;
        growthType = MushroomGrowthType.Mound;

        ReleaseInteracts(mushroomPerLevel.mushroomPerInteracts);

        mushRoomAnimator.enabled = true;
        mushRoomSprite.sprite = moundBreakSprite;
        currentGrowth = 0;
        _currentCoin = 0;
        _coinTimer = 0f;
        _isLoadedInteracts = false;
        transform.rotation = Quaternion.identity;
        MonoSingleton<Garden>.Instance.currentMushroom--;
        MonoSingleton<Garden>.Instance.OnMushroomChanged.Invoke(MonoSingleton<Garden>.Instance.currentMushroom);
        _isBreakUp = false;
        _canBreakUp = false;

        onMushroomGrowUp.RemoveAllListeners();

        mushroomLight.CloseLight();

        // The drag target is pointed back at the garden ground trigger.
        dragObjectController.hitObject = MonoSingleton<Garden>.Instance.groundTrigger.gameObject;
        transform.localScale = Vector3.one;
        // A mound hint still running on the Garden is stopped.
        if (isTipingMound)
        {
            MonoSingleton<Garden>.Instance.StopCoroutine(moundTipCoroutine);
            isTipingMound = false;
        }


        _mushroomInteract.OnRecycle();
        // Ornament cleanup and the sorting reset below run only for a mushroom still on an
        // ornament.
        if (string.IsNullOrEmpty(parentOrnamentID) || !isOnOrnamentBefore) return;

        MonoSingleton<Garden>.Instance.currentOrnaments[parentOrnamentID].mushRoomsOnOrnament.Remove(this);

        parentOrnamentID = null;

        isOnOrnamentBefore = false;

        mushRoomSprite.sortingLayerID = _originalSpriteSortingLayer;
        mushRoomSprite.sortingOrder = topmostSort;
    }

    /// <summary>
    /// True when the species' attribute flags include Light.
    /// </summary>
    public bool HasLight()
    {
        return ((mushRoomSO.mushroomAttributeTypes) & MushroomAttributeTypes.Light) != 0;
    }

    #endregion

    /// <summary>
    /// Example: clicks at 0, 2 and 4 s reach three within 5 s, which shows the tip and resets the
    /// counter. Clicks at 0 and 6 s restart the count at 1 from 6.
    /// </summary>
    public void OnMushroomInteract()
    {
        var currentTime = Time.time;
        if (interactMushroomCount == 0)
        {
            firstinteractTime = currentTime;
            interactMushroomCount = 1;
        }
        else
        {
            // 检查是否已经有记录点击时间
            if (currentTime - firstinteractTime <= 5.0f) // 要求5秒内完成
            {
                interactMushroomCount += 1;

                // 连续触发检测
                if (interactMushroomCount >= 3)
                {
                    MonoSingleton<Tips>.Instance.ShowTip(
                        MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization(79),
                        MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization((uint)TipUI.Common),
                        1, 1,
                        (isOn) =>
                        {
                            // The tip's toggle value is stored as the never-show flag, which
                            // OnMouseDown checks before counting.
                            MonoSingleton<SaveManager>.Instance.gameData.neverShowMushroomInteractContinuouslyTip =
                                isOn;
                        });
                    // 重置状态为下次需要
                    interactMushroomCount = 0;
                    firstinteractTime = 0f;
                }
            }
            else
            {
                // 超时后重置计数
                interactMushroomCount = 1;
                firstinteractTime = currentTime;
            }
        }
    }

    public void SetMaskColor(Color color)
    {
        _mushroomInteract.SetMaskColor(color);
    }

    public void CollectMatureMushroom()
    {
        // Only mature mushrooms can be collected, and other calls do nothing.
        if (growthType != MushroomGrowthType.Mature)
        {
            return;
        }

        // Collecting adds one to the species' library count, removes the save entry, returns the
        // mushroom to the pool and the Garden, and refreshes library totals.
        MonoSingleton<SaveManager>.Instance.gameData.LibraryMushroomDataDic[mushRoomSO.objectID].nums++;
        MonoSingleton<SaveManager>.Instance.gameData
            .GardenDataDic[MonoSingleton<SaveManager>.Instance.gameData.currentGarden].currentMushrooms.Remove(guid);

        MonoSingleton<MushRoomPool>.Instance.ReleaseMushroom(this);
        MonoSingleton<Garden>.Instance.RemoveCurrentMushroom(this);

        MonoSingleton<StatusBar>.Instance.OnCollect?.Invoke(mushRoomSO.objectID);
        MonoSingleton<AudioManager>.Instance.PlaySFXWithColdDown("grabMushroomButton", 0.1f, 0.8f, 1.2f);

        //获取蘑菇数量
        MonoSingleton<GameManager>.Instance.GetCurrentLibraryMushroomNums();
        try
        {
            MonoSingleton<SteamSDK.SteamAchievementManager>.Instance
                .TriggerAchievementCheck("Achievement_Library_Mushroom_Count");
        }
        catch (Exception ex)
        {
            Debug.LogWarning($"触发成就检查失败: {ex.Message}");
        }

        // The collect tip appears until its never-show toggle is set.
        if (!MonoSingleton<SaveManager>.Instance.gameData.neverShowMushroomCollectTip)
        {
            MonoSingleton<Tips>.Instance.ShowTip(MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization(52),
                MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization((uint)TipUI.Common), 1,
                (isOn) => { MonoSingleton<SaveManager>.Instance.gameData.neverShowMushroomCollectTip = isOn; });
        }
    }

    /// <summary>
    /// Unsubscribes the drag handlers added in Awake and clears the grow-up listeners.
    /// </summary>
    private void OnDestroy()
    {
        dragObjectController.OnBeginDrag -= SortMushroom;
        dragObjectController.OnBeginDrag -= ChangeSpriteOnGrab;
        dragObjectController.OnPlace -= ChangeSpriteOnPlace;
        dragObjectController.OnPlace -= SaveMushroom;
        dragObjectController.OnPlace -= OnPlaceOrnamentGround;
        dragObjectController.OnPlace -= MushroomPlaceAudio;
        dragObjectController.OnCancel -= OnPlaceOrnamentGround;
        dragObjectController.OnCancel -= ChangeSpriteOnPlace;
        dragObjectController.OnCancel -= MushroomPlaceAudio;
        onMushroomGrowUp.RemoveAllListeners();
    }
}
