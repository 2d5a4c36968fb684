/*
 * Runs the active garden scene. It builds a starter garden on a new game and loads a saved
 * garden's ornaments and mushrooms into the world. It spawns new mushrooms or coins on a timer,
 * and it cycles scenes and times of day with color, wallpaper and post-processing transitions.
 * Save data arrives through SaveManager.OnDataLoaded into OnLoaded, which calls LoadGarden; the
 * GardenSO comes back through DataEventChannel into HandleResponse, which sets _gardenSO_Data,
 * maxMushroom and the scene and time indices that the generation, scene, time and effect methods
 * read. Scene and time changes set three mask colors and push them through ApplyColor, and
 * isChangingTime blocks further scene or time changes while a blend coroutine runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.U2D;
using Random = UnityEngine.Random;

/// <summary>
/// 游戏内Garden相关的管理器
/// </summary>
public class Garden : MonoSingleton<Garden>
{
    /// <summary>
    /// Pool of front-grass sprite objects. ChangeScene grows or shrinks it to match the scene's
    /// frontGrass count, and each object it creates gets its list index as its sortingOrder.
    /// </summary>
    private List<GroundSprite> _groundFrontGrass = new List<GroundSprite>(10);
    /// <summary>
    /// Back-grass counterpart of the front pool, resized and filled the same way on the BackGrass
    /// layer.
    /// </summary>
    private List<GroundSprite> _groundBackGrass = new List<GroundSprite>(10);
    [NonSerialized] public EdgeCollider2D groundTrigger;
    /// <summary>
    /// Extra scene renderers that ApplyColor tints with gardenMaskColor; null entries are skipped.
    /// </summary>
    public List<SpriteRenderer> otherSpriteRenderersInScene = new List<SpriteRenderer>();
    /// <summary>
    /// Extra particle systems whose start color ApplyColor sets to gardenMaskColor.
    /// </summary>
    public List<ParticleSystem> otherParticleSystemsInScene = new List<ParticleSystem>();

    /// <summary>
    /// Effect whose volume settings are currently applied. PlayEffectByEnumSmooth sets it after its
    /// volume blend, the close coroutines reset it to None, and ChangeSceneTimeSmooth re-blends the
    /// volume for it on each time change.
    /// </summary>
    [NonSerialized] public EffectEnum currentSceneEffectEnum = EffectEnum.None;
    /// <summary>
    /// Count of mushrooms in the garden, compared with maxMushroom to stop generation.
    /// GenerateMushroom raises it before the pooled mushroom is spawned, the load paths raise it
    /// inside each spawn callback, and ChangeGarden stores it in the outgoing garden's data and
    /// then resets it to 0.
    /// </summary>
    [NonSerialized] public int currentMushroom;
    /// <summary>
    /// Cap taken from sceneMaxMushroomsLevel at the garden's saved level in HandleResponse; regular
    /// generation pauses once currentMushroom reaches it.
    /// </summary>
    [NonSerialized] public int maxMushroom;
    /// <summary>
    /// Live mushrooms of the current garden; AddCurrentMushroom and RemoveCurrentMushroom keep
    /// DragInputManager.placeObjectsList in step with it.
    /// </summary>
    public List<MushRoom> currentMushrooms = new List<MushRoom>();
    public List<Coin> currentCoins = new List<Coin>();
    /// <summary>
    /// Live ornaments keyed by their save key, the same key a loaded mushroom's parentOrnamentID is
    /// looked up by.
    /// </summary>
    public Dictionary<string, Ornament> currentOrnaments = new Dictionary<string, Ornament>();
    /// <summary>
    /// Global volume wrapper whose Contrast and PostExposure the effect coroutines lerp; it is not
    /// serialized, so it has to be assigned before any of those coroutines start.
    /// </summary>
    [NonSerialized] public GlobalVolumController gvController;
    /// <summary>
    /// Receives SetSecondTexture, SetBlend and SetMainTexture during a time blend, and
    /// ChangeWallpaper for instant changes.
    /// </summary>
    [SerializeField] public WallpaperContainer wallpaperContainer;

    [SerializeField] private SceneEffectController sceneEffectController;

    public SceneEffectController SceneEffectController
    {
        get => sceneEffectController;
        set => sceneEffectController = value;
    }

    /// <summary>
    /// Parent transforms under which the front and back grass sprites are instantiated.
    /// </summary>
    [SerializeField] private Transform groundFrontSprites;
    [SerializeField] private Transform groundBackSprites;

    /// <summary>
    /// Not serialized, and ApplyColor writes its color directly, so it has to be assigned before
    /// the first scene or time change.
    /// </summary>
    [NonSerialized] public SpriteRenderer bottleSpriteRenderer;

    /// <summary>
    /// Instantiated into the grass pools; ChangeScene reads a GroundSprite component from each
    /// instance.
    /// </summary>
    [SerializeField] private GameObject groundSpritePrefab;
    /// <summary>
    /// Index into _gardenSO_Data.scenesList, copied from the save in HandleResponse and advanced by
    /// ChangeSceneInGarden.
    /// </summary>
    private int _currentSceneIndex;
    /// <summary>
    /// Index into the current scene's dayTimeData. ChangeScene and the volume coroutines read it,
    /// so it must be valid for whichever scene is active.
    /// </summary>
    private int _currentTimeIndex;
    private bool _isNight;
    /// <summary>
    /// Its EdgeCollider2D becomes groundTrigger, and it is the default drag hit object for loaded
    /// mushrooms.
    /// </summary>
    [SerializeField] private Ground ground;
    /// <summary>
    /// Its local position is restored from the saved wood box coordinates on every load.
    /// </summary>
    [SerializeField] private GameObject woodBox;
    /// <summary>
    /// Instance of the active scene's plant prefab; ChangeScene destroys it and instantiates the
    /// next scene's prefab in its place.
    /// </summary>
    [SerializeField] private GameObject _currentScenePlantsGameObject;

    /// <summary>
    /// 当前场景的植物
    /// </summary>
    private ScenePlant _currentScenePlant;

    /// <summary>
    /// 记录当前Garden的数据（场景List、配置、移动范围等
    /// </summary>
    private GardenSO _gardenSO_Data;

    //检测Garden上蘑菇生长的数据和逻辑
    private float _generateMushroomTimer;
    /// <summary>
    /// Edge collider whose first two points bound the strip where GenerateCoin and
    /// GetRandomEnoughPosition place things. It is fetched in Start, which Unity runs before the
    /// first Update that could use it.
    /// </summary>
    private EdgeCollider2D _mainGroundCollider;


    //Garden植物的parent
    [NonSerialized] public Transform ornamentsParent;
    /// <summary>
    /// Raised with currentMushroom after each generated mushroom and at the end of each load.
    /// </summary>
    public UnityAction<int> OnMushroomChanged;

    private Color _whiteMaskColor = new Color(1f, 1f, 1f, 1f);
    public UnityAction OnGardenChanged;
    public Action OnSceneChange;
    /// <summary>
    /// Tint that ApplyColor gives to mushrooms, ornaments, coins, the wood box, the bottle, scene
    /// plants, extra renderers and particles; grassMaskColor tints only the grass pools and
    /// sceneEffectColor only the scene effects.
    /// </summary>
    [NonSerialized] public Color gardenMaskColor;
    [NonSerialized] public Color grassMaskColor;
    [NonSerialized] public Color sceneEffectColor;

    [NonSerialized] public NewGameGenerate newGameGenerate;
    /// <summary>
    /// Copied from settings in OnLoaded; when true, the regular generation tick spawns a coin
    /// instead of a mushroom.
    /// </summary>
    [NonSerialized] public bool stopGenerateMud;

    /// <summary>
    /// When on, Update counts _autoTimeChangeTimer up and calls ChangeTime each time it passes
    /// autoTimeChangeTime.
    /// </summary>
    public bool isAutoTimeOpen = false;
    /// <summary>
    /// Length in seconds of the color and wallpaper blend in ChangeSceneTimeSmooth; at 0 or below
    /// the blend loop is skipped and the target colors apply at once.
    /// </summary>
    public float changeTimeDuration = 2f;
    public float autoTimeChangeTime; //自动换时间的间隔
    public float _autoTimeChangeTimer; //自动换时间的计时器

    /// <summary>
    /// When on, Update cycles to the next scene every autoSceneChangeTime seconds through
    /// ChangeSceneInGarden.
    /// </summary>
    public bool isAutoSceneOpen = false;
    public float autoSceneChangeTime; //自动换Scene的间隔
    public float _autoSceneChangeTimer; //自动换Scene的计时器

    private bool _isFinishedNewGameGenerate;
    /// <summary>
    /// Set once the fifth scripted step runs; until then a new game uses NewGameGenerate instead of
    /// the regular timer.
    /// </summary>
    private bool isNewGameGenerateFinished;

    /// <summary>
    /// One flag per scripted new-game step, each set after that step's spawn attempt, so a failed
    /// rate roll or lack of space still uses up the step.
    /// </summary>
    private bool fristMound = false;
    private bool secondMound = false;
    private bool thirdMound = false;
    private bool fourthMound = false;
    private bool fifthMound = false;

    /// <summary>
    /// Subscribes OnLoaded to the save manager's load event; the matching unsubscribe is in
    /// OnDestroy.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // Loaded ornaments are instantiated under this transform.
        ornamentsParent = transform;
        // Taken in Awake, since the save may load (and scene effects read it) before Start.
        groundTrigger = ground.GetComponent<EdgeCollider2D>();

        MonoSingleton<SaveManager>.Instance.OnDataLoaded += OnLoaded;
    }

    private void Start()
    {
        _mainGroundCollider = ground.GetGroundEdgeCollider();
    }

    /// <summary>
    /// Handles a finished save load. On a new game it writes a starter garden into the save and
    /// loads it, then it copies the mud setting and, while the tutorial is unfinished, hands the
    /// first mushroom and a random ornament to newGameGenerate.
    /// </summary>
    void OnLoaded(GameData data)
    {
        if (MonoSingleton<GameManager>.Instance.isNewGame)
        {
            // Starter garden: one fence ornament and three mushrooms, the last two parented to the
            // fence through its key, so the load attaches them to the fence if the fence is in
            // currentOrnaments by the time their spawn callbacks run.
            GardenData newGardenData = new GardenData();
            //一个木棍和三个蘑菇
            OrnamentData newOrnament =
                new OrnamentData("ORNAMENT_Fence", 0, 4.751096f, 0.34f);
            // This fixed key must match the parentOrnamentID set on the mushrooms below.
            newGardenData.currentOraments.Add("58d7d358-b12f-45d0-9af3-9aad997d6eca", newOrnament);
            // Dictionary.Add throws if the library already holds this ornament ID.
            data.OrnamentDatasInLibrary.Add("ORNAMENT_Fence",
                new OrnamentDataInLibrary(true));


            MushRoomData mushRoomData =
                new MushRoomData("MUSHROOM_Level4_7", 0, -1.5f, 0.34f, 0, 50f, 0, 0,
                    MushroomGrowthType.Mound);
            // ornemntSortingLayerIndex is passed to FindBackSortingLayerID when a mushroom is
            // loaded onto an ornament.
            mushRoomData.ornemntSortingLayerIndex = 1;

            MushRoomData mushRoomData2 =
                new MushRoomData("MUSHROOM_Level3_30", 0, 5.4f, 1.52f, 4.5f, 50f, 0, 0,
                    MushroomGrowthType.Mature);
            mushRoomData2.ornemntSortingLayerIndex = 1;
            mushRoomData2.parentOrnamentID = "58d7d358-b12f-45d0-9af3-9aad997d6eca";

            MushRoomData mushRoomData3 =
                new MushRoomData("MUSHROOM_Level2_40", 0, 4.8f, 1.52f, 4.5f, 50f, 0, 0,
                    MushroomGrowthType.Seedling);
            mushRoomData3.parentOrnamentID = "58d7d358-b12f-45d0-9af3-9aad997d6eca";
            mushRoomData3.ornemntSortingLayerIndex = 1;

            newGardenData.currentMushrooms.Add("10c4d7c3-f59a-4ae8-ba9e-5768c84f6304", mushRoomData);
            newGardenData.currentMushrooms.Add("955d9e2b-2aca-4f39-a1c2-3425ad9b43b2", mushRoomData2);
            newGardenData.currentMushrooms.Add("30bbda8a-dda3-41f8-9f83-34fcc911f69f", mushRoomData3);


            // Add throws if GARDEN_1 already exists, so this path relies on a fresh GameData.
            data.GardenDataDic.Add("GARDEN_1", newGardenData);
            // ChangeScene below reads _gardenSO_Data, so it relies on HandleResponse having run
            // during this LoadGarden call.
            LoadGarden("GARDEN_1");
            OnMushroomChanged?.Invoke(currentMushroom);

            // Forces scene 0 with the load flag, so no effect-closing coroutine is started.
            ChangeScene(_gardenSO_Data.scenesList[0], true);
            MonoSingleton<WoodBox>.Instance.LandWoodToGround();
        }

        // Read on every load, new game or not.
        stopGenerateMud = data.settingData.stopGenerateMud;

        //新手引导部分，初始化自动生成的数据
        if (!data.isFinishedTutorial)
        {
            // A garden above level 2 counts as past the tutorial: the flag is set and the rest of
            // the setup is skipped.
            foreach (var gardenData in data.GardenDataDic)
            {
                if (gardenData.Value.level > 2)
                {
                    data.isFinishedTutorial = true;
                    return;
                }
            }

            // Both early returns leave the tutorial unstarted when the garden has no mushroom or
            // no ornament.
            if (currentMushrooms.Count <= 0) return;
            newGameGenerate.step1mushroom = currentMushrooms[0];

            if (currentOrnaments.Count <= 0) return;
            // ElementAt walks the dictionary's enumeration order, so Random.Range(0, Count) picks
            // one ornament; Count 3 gives index 0, 1 or 2.
            newGameGenerate.woodOrnament = currentOrnaments.ElementAt(Random.Range(0, currentOrnaments.Count)).Value;
            newGameGenerate.Tutorial();
        }
    }

    /// <summary>
    /// Runs the two auto-cycling checks before mushroom generation each frame.
    /// </summary>
    void Update()
    {
        AutoTimeChange();
        AutoSceneChange();
        GardenGenerateMushroom();
    }

    #region 自动换时间和场景改变

    private void AutoTimeChange()
    {
        if (!isAutoTimeOpen)
        {
            return;
        }

        // ChangeTime resets this timer only when it actually starts a transition. While
        // isChangingTime is true it returns early, so the timer stays past the threshold and
        // ChangeTime is retried each frame until the blend ends.
        _autoTimeChangeTimer += Time.deltaTime;

        if (_autoTimeChangeTimer >= autoTimeChangeTime)
        {
            ChangeTime();
        }
    }

    private void AutoSceneChange()
    {
        if (!isAutoSceneOpen)
        {
            return;
        }

        // Same retry rule as the time timer: ChangeSceneInGarden returns without resetting it
        // during a time blend.
        _autoSceneChangeTimer += Time.deltaTime;

        if (_autoSceneChangeTimer >= autoSceneChangeTime)
        {
            ChangeSceneInGarden();
        }
    }

    #endregion


    #region 更改场景和属性相关的方法

    /// <summary>
    /// 新游戏开局的前五个蘑菇
    /// </summary>
    void NewGameGenerate()
    {
        // Scripted spawns at 10, 20, 40, 70 and 120 seconds of accumulated time. The timer is
        // never reset here and the else-if chain allows one spawn per frame, so if a long frame
        // pushes the timer from 9 to 45 seconds, step one fires that frame, step two the next
        // frame and step three the frame after.
        _generateMushroomTimer += Time.deltaTime;

        // First mushroom
        if (!fristMound && _generateMushroomTimer >= 10f)
        {
            GenerateMushroom();
            fristMound = true;
        }
        // Second mushroom
        else if (!secondMound && _generateMushroomTimer >= 20f)
        {
            GenerateMushroom();
            secondMound = true;
        }
        // Third, fourth, fifth mound
        else if (!thirdMound && _generateMushroomTimer >= 40f)
        {
            GenerateMushroom();
            thirdMound = true;
        }
        else if (!fourthMound && _generateMushroomTimer >= 70f)
        {
            GenerateMushroom();
            fourthMound = true;
        }
        else if (!fifthMound && _generateMushroomTimer >= 120f)
        {
            GenerateMushroom();
            fifthMound = true;
            // The regular path then takes over with the timer still near 120 seconds, so if
            // generateMushroomTime is shorter its first check fires at once and resets the timer
            // to 0.
            isNewGameGenerateFinished = true;
        }
    }

    public bool IsCurrentGardenLevelMax()
    {
        // The indexer throws KeyNotFoundException if the current garden has no saved entry;
        // HandleResponse adds one when it loads the GardenSO.
        var gardenDic = MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic;

        // Max level is the last entry of sceneMaxMushroomsLevel. With 5 entries, level 4 is max.
        return gardenDic[_gardenSO_Data.gardenID].level >= _gardenSO_Data.sceneMaxMushroomsLevel.Count - 1;
    }

    /// <summary>
    /// 根据idle基地默认参数生成蘑菇
    /// </summary>
    private void GardenGenerateMushroom()
    {
        // A new game follows the scripted schedule, ignoring maxMushroom, until the fifth step has
        // run.
        if (MonoSingleton<GameManager>.Instance.isNewGame && !isNewGameGenerateFinished)
        {
            NewGameGenerate();
            return;
        }

        // At the cap the timer freezes rather than resetting, so when the count drops below
        // maxMushroom again, counting resumes from where it stopped.
        if (currentMushroom >= maxMushroom) return;
        _generateMushroomTimer += Time.deltaTime;
        if (_generateMushroomTimer >= _gardenSO_Data.generateMushroomTime)
        {
            _generateMushroomTimer = 0f;
            // Each tick makes one attempt: a coin when mud generation is stopped, otherwise a
            // mushroom, which can still fail its rate roll or space check.
            if (stopGenerateMud)
                GenerateCoin();
            else
                GenerateMushroom();
        }
    }

    private void GenerateCoin()
    {
        // Picks a uniform point between the ground collider's first two local points and converts
        // it with this object's transform before spawning a pooled coin. With points (-10, 0) and
        // (10, 0) and a draw of 0.25, the point is (-5, 0).
        var targetPos = Vector2.zero;
        var randomLength = UnityEngine.Random.Range(0f, 1f);

        targetPos = Vector2.Lerp(_mainGroundCollider.points[0], _mainGroundCollider.points[1],
            randomLength);

        MonoSingleton<CoinPool>.Instance.SpawnCoin(transform.TransformPoint(targetPos),
            coin => { coin.InitNormalCoin(); });
    }

    private void GenerateMushroom()
    {
        // Random.Range(0f, 0.1f) draws from [0, 0.1], so generateMushroomRate acts as a chance
        // scaled to 0.1: a rate of 0.05 passes about half the time, and any rate above 0.1 always
        // passes.
        if (UnityEngine.Random.Range(0f, 0.1f) < _gardenSO_Data.generateMushroomRate)
        {
            var targetPos = Vector2.zero;
            if (GetRandomEnoughPosition(ref targetPos))
            {
                // The counter rises and OnMushroomChanged fires right after the spawn request, and
                // SaveData runs on every successful attempt.
                currentMushroom++;
                MonoSingleton<MushRoomPool>.Instance.SpawnMushroom(targetPos, MushRoomSpawnCallback);
                OnMushroomChanged?.Invoke(currentMushroom);
                MonoSingleton<SaveManager>.Instance.SaveData();
            }
        }
    }

    /// <summary>
    /// Registers a freshly generated mushroom in placeObjectsList and currentMushrooms, as
    /// AddCurrentMushroom does. It then rolls its rarity, gives it 60 water and starts its mound
    /// tip coroutine.
    /// </summary>
    void MushRoomSpawnCallback(MushRoom mushroom)
    {
        MonoSingleton<DragInputManager>.Instance.placeObjectsList.Add(mushroom.dragObjectController);
        currentMushrooms.Add(mushroom);
        // Shifts the mushroom one unit toward negative z from its spawn position.
        mushroom.transform.position = new Vector3(mushroom.transform.position.x, mushroom.transform.position.y,
            mushroom.transform.position.z - 1);

        // Random.Range(0, 100) returns 0 to 99, giving Normal 68%, Rarity 22% (68–89), Epic 6%
        // (90–95), Legendary 2% (96–97) and Dlc 2% (98–99).
        int randomInt = Random.Range(0, 100);
        if (randomInt < 68)
        {
            mushroom.RequestMushroomData(MushRoomRarity.Normal);
        }
        else if (randomInt >= 68 && randomInt < 90)
        {
            mushroom.RequestMushroomData(MushRoomRarity.Rarity);
        }
        else if (randomInt >= 90 && randomInt < 96)
        {
            mushroom.RequestMushroomData(MushRoomRarity.Epic);
        }
        else if (randomInt >= 96 && randomInt < 98)
        {
            mushroom.RequestMushroomData(MushRoomRarity.Legendary);
        }
        else
        {
            mushroom.RequestMushroomData(MushRoomRarity.Dlc);
        }


        mushroom.currentWater = 60;
        // Started on Garden rather than on the mushroom, so the coroutine's lifetime follows this
        // object; the handle is kept in moundTipCoroutine.
        mushroom.moundTipCoroutine = StartCoroutine(mushroom.MoundTip());
    }

    #region 根据ID找到并返回对应物件的数据

    /// <summary>
    /// Resolves an ID to its ScriptableObject through DataEventChannel and hands the result to
    /// callback; callers cast it and skip results of the wrong type.
    /// </summary>
    public void GetOrnamentSO(string ornamentID, Action<ScriptableObject> callback)
    {
        ////这里在Ornaments里找传入的ID对应的ornament数据
        MonoSingleton<DataEventChannel>.Instance.OnIDEventRaised.Invoke(ornamentID
            , callback);
    }

    #endregion

    /// <summary>
    /// Writes every live mushroom's state through SaveMushroom(null) without calling SaveData.
    /// </summary>
    public void SaveCurrentMushroomsAll()
    {
        foreach (var mushroom in currentMushrooms)
        {
            mushroom.SaveMushroom(null);
        }
    }

    /// <summary>
    /// Tears down the current garden and loads gardenID, in a set order. The mushroom count is
    /// stored while currentGarden still names the outgoing garden, because HandleResponse switches
    /// it during the load. Mushrooms are saved before they go back to the pool, and SaveData runs
    /// before the lists are cleared.
    /// </summary>
    public void ChangeGarden(string gardenID)
    {
        MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic[
                MonoSingleton<SaveManager>.Instance.gameData.currentGarden]
            .currentMushroomNums = currentMushroom;

        foreach (var mushroom in currentMushrooms)
        {
            mushroom.SaveMushroom(null);
            MonoSingleton<MushRoomPool>.Instance.ReleaseMushroom(mushroom);
        }

        MonoSingleton<SaveManager>.Instance.SaveData();

        currentMushrooms.Clear();
        currentMushroom = 0;

        // Ornaments are destroyed, not pooled, and their saved entries are not written here.
        foreach (var ornament in currentOrnaments)
        {
            Destroy(ornament.Value.gameObject);
        }

        currentOrnaments.Clear();

        // Reset so the new garden's generation starts a full interval from now.
        _generateMushroomTimer = 0;

        // Cleared completely; the load re-adds the wood box controller and each loaded ornament
        // and mushroom.
        MonoSingleton<DragInputManager>.Instance.placeObjectsList.Clear();

        LoadGardenWhenChangeGarden(gardenID);

        OnGardenChanged?.Invoke();
    }

    /// <summary>
    /// Same loading steps as LoadGarden, with a CloseEffectALlSmooth start first. StartCoroutine
    /// runs that coroutine up to its first yield immediately, so its None-entry lookup uses the
    /// outgoing garden's _gardenSO_Data and indices, before HandleResponse replaces them.
    /// </summary>
    void LoadGardenWhenChangeGarden(string gardenID)
    {
        //如果有结束的蘑菇就传送过去
        StartCoroutine(CloseEffectALlSmooth(1f));
        MonoSingleton<GardenCalculator>.Instance.CalculateGardenFromLastTime();

        //Lod新的数据出来
        MonoSingleton<DataEventChannel>.Instance.OnIDEventRaised.Invoke(gardenID, HandleResponse);
        // Indexed by gardenID after HandleResponse, which adds an entry under the SO's gardenID
        // when the save lacks one.
        GardenData savedGardenData =
            MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic[gardenID];

        // The wood box is re-registered because ChangeGarden cleared placeObjectsList.
        MonoSingleton<DragInputManager>.Instance.placeObjectsList.Add(MonoSingleton<WoodBox>.Instance
            ._dragObjectController);

        //加载托管物件
        foreach (var ornament in savedGardenData.currentOraments.ToList())
        {
            // Saved ornament positions are local to this transform and become world points here,
            // with z forced to 0.
            Vector2 targetPoint =
                transform.TransformPoint(new Vector3(ornament.Value.positionX, ornament.Value.positionY, 0f));

            GetOrnamentSO(ornament.Value.ornamentID, so =>
            {
                OrnamentSO loadedOrnamentSO = so as OrnamentSO;

                // Unity's bool check is false for a null, which the cast also yields for a
                // non-OrnamentSO result, so unknown IDs create nothing.
                if (!loadedOrnamentSO)
                {
                    return;
                }

                var ornamentPrefab = Instantiate(loadedOrnamentSO.prefab, targetPoint,
                    Quaternion.identity,
                    ornamentsParent);
                // A negative x scale mirrors flipped ornaments.
                ornamentPrefab.transform.localScale =
                    new Vector3(ornament.Value.isFlip ? -1 : 1, 1, 1);
                var loadedOrnament =
                    ornamentPrefab.GetComponent<Ornament>();

                // Registered under its save key, which loaded mushrooms look up through
                // parentOrnamentID.
                AddCurrentOrnament(ornament.Key, loadedOrnament);

                loadedOrnament._colorIndex = ornament.Value.colorIndex;
                loadedOrnament.guid = ornament.Key;
                // guid, color index and isLoading are set before InitFromSo runs.
                loadedOrnament.isLoading = true;
                loadedOrnament.InitFromSo(loadedOrnamentSO);
            });
        }

        //加载蘑菇
        foreach (var mushroom in savedGardenData.currentMushrooms.ToList())
        {
            // Mounds are always placed at z 0.5, and the value is written back into the saved data
            // itself.
            if (mushroom.Value.growthType == MushroomGrowthType.Mound)
            {
                mushroom.Value.positionZ = 0.5f;
            }

            Vector3 targetPoint = transform.TransformPoint(new Vector3(mushroom.Value.positionX,
                mushroom.Value.positionY,
                mushroom.Value.positionZ));

            // Each saved mushroom comes from the pool and is configured in this callback, with the
            // saved key becoming its guid.
            MonoSingleton<MushRoomPool>.Instance.SpawnMushroom(targetPoint,
                loadingMushroom =>
                {
                    loadingMushroom.colorIndex = mushroom.Value.colorIndex;

                    // Only Mound mushrooms keep their animator enabled.
                    if (mushroom.Value.growthType != MushroomGrowthType.Mound)
                    {
                        loadingMushroom.mushRoomAnimator.enabled = false;
                    }

                    loadingMushroom.growthType = mushroom.Value.growthType;
                    // The cast truncates saved coins, e.g. 12.9 becomes 12.
                    loadingMushroom._currentCoin = (int)mushroom.Value.currentCoins;
                    loadingMushroom.currentGrowth = mushroom.Value.currentGrowth;
                    loadingMushroom.currentWater = mushroom.Value.currentWater;
                    loadingMushroom.guid = mushroom.Key;
                    loadingMushroom.isLoadedMushroom = true;
                    loadingMushroom.isShowLackOfWater = mushroom.Value.isShowLackOfWater;

                    // Ground is the default drag target; it is replaced by the ornament's
                    // OrnamentGround child when a parent ornament is found.
                    loadingMushroom.dragObjectController.hitObject = ground.gameObject;

                    loadingMushroom.mushRoomSprite.sortingOrder = mushroom.Value.sortingOrder;

                    if (mushroom.Value.isFlip)
                    {
                        loadingMushroom.transform.localScale = new Vector3(-1, 1, 1);
                    }

                    if (!string.IsNullOrEmpty(mushroom.Value.parentOrnamentID))
                    {
                        // When the parent ornament is not in currentOrnaments at this point, the
                        // mushroom stays unparented with the ground as its hit object.
                        if (currentOrnaments.TryGetValue(mushroom.Value.parentOrnamentID, out var ornament))
                        {
                            loadingMushroom.dragObjectController.hitObject =
                                ornament.GetComponentInChildren<OrnamentGround>().gameObject;

                            loadingMushroom.transform.SetParent(ornament.mushroomParent);
                            loadingMushroom.isOnOrnamentBefore = true;
                            loadingMushroom.parentOrnamentID = ornament.guid;

                            // The layer is derived from the ornament's sorting layer and the saved
                            // ornemntSortingLayerIndex, so the mushroom draws relative to its
                            // ornament.
                            loadingMushroom.mushRoomSprite.sortingLayerID =
                                MonoSingleton<GameManager>.Instance.FindBackSortingLayerID(
                                    ornament.ornamentSpriteRenderer.sortingLayerID,
                                    mushroom.Value.ornemntSortingLayerIndex);

                            ornament.mushRoomsOnOrnament.Add(loadingMushroom);
                        }
                    }

                    // AddCurrentMushroom puts it into both currentMushrooms and placeObjectsList;
                    // the count rises here, inside the callback, not before the spawn as in
                    // GenerateMushroom.
                    AddCurrentMushroom(loadingMushroom);

                    currentMushroom++;
                    loadingMushroom.RequestMushroomData(mushroom.Value.mushroomID);
                });
        }


        // A saved wood box x outside ±19.2 resets both coordinates to 0 in the save data; x 25
        // becomes (0, 0).
        if (savedGardenData.woodBoxPosX > 19.2f || savedGardenData.woodBoxPosX < -19.2)
        {
            savedGardenData.woodBoxPosX = 0;
            savedGardenData.woodBoxPosY = 0;
        }


        //重新排序所有mushroom
        ReSetAllMushroomSortingOrder();
        // Wood box coordinates are stored in world space, unlike ornament and mushroom positions,
        // so they go through InverseTransformPoint to become a local position at z 0.5.
        woodBox.transform.localPosition =
            transform.InverseTransformPoint(new Vector3(savedGardenData.woodBoxPosX, savedGardenData.woodBoxPosY,
                0.5f));
        // Announces the count built up by the spawn callbacks that have run so far.
        OnMushroomChanged?.Invoke(currentMushroom);
        MonoSingleton<WoodBox>.Instance.LandWoodToGround();
    }

    /// <summary>
    /// Loads a saved garden: resolves the GardenSO, instantiates saved ornaments and pooled
    /// mushrooms, compacts mushroom sorting and places the wood box. It does not clear existing
    /// objects, and AddCurrentOrnament uses Dictionary.Add, so loading the same garden again
    /// without clearing currentOrnaments throws on the first repeated key.
    /// </summary>
    public void LoadGarden(string gardenID)
    {
        //如果有结束的蘑菇就传送过去
        MonoSingleton<GardenCalculator>.Instance.CalculateGardenFromLastTime();

        //Lod新的数据出来
        MonoSingleton<DataEventChannel>.Instance.OnIDEventRaised.Invoke(gardenID, HandleResponse);
        GardenData savedGardenData =
            MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic[gardenID];

        // Unlike the garden-change path, nothing here clears placeObjectsList first, so this adds
        // to whatever it already holds.
        MonoSingleton<DragInputManager>.Instance.placeObjectsList.Add(MonoSingleton<WoodBox>.Instance
            ._dragObjectController);

        //加载托管物件
        foreach (var ornament in savedGardenData.currentOraments.ToList())
        {
            Vector2 targetPoint =
                transform.TransformPoint(new Vector3(ornament.Value.positionX, ornament.Value.positionY, 0f));

            GetOrnamentSO(ornament.Value.ornamentID, so =>
            {
                OrnamentSO loadedOrnamentSO = so as OrnamentSO;

                if (!loadedOrnamentSO)
                {
                    return;
                }

                var ornamentPrefab = Instantiate(loadedOrnamentSO.prefab, targetPoint,
                    Quaternion.identity,
                    ornamentsParent);
                ornamentPrefab.transform.localScale =
                    new Vector3(ornament.Value.isFlip ? -1 : 1, 1, 1);
                var loadedOrnament =
                    ornamentPrefab.GetComponent<Ornament>();

                AddCurrentOrnament(ornament.Key, loadedOrnament);

                loadedOrnament._colorIndex = ornament.Value.colorIndex;
                loadedOrnament.guid = ornament.Key;
                loadedOrnament.isLoading = true;
                loadedOrnament.InitFromSo(loadedOrnamentSO);
            });
        }

        //加载蘑菇
        foreach (var mushroom in savedGardenData.currentMushrooms.ToList())
        {
            if (mushroom.Value.growthType == MushroomGrowthType.Mound)
            {
                mushroom.Value.positionZ = 0.5f;
            }

            Vector3 targetPoint = transform.TransformPoint(new Vector3(mushroom.Value.positionX,
                mushroom.Value.positionY,
                mushroom.Value.positionZ));

            MonoSingleton<MushRoomPool>.Instance.SpawnMushroom(targetPoint,
                loadingMushroom =>
                {
                    loadingMushroom.colorIndex = mushroom.Value.colorIndex;

                    if (mushroom.Value.growthType != MushroomGrowthType.Mound)
                    {
                        loadingMushroom.mushRoomAnimator.enabled = false;
                    }

                    loadingMushroom.growthType = mushroom.Value.growthType;
                    loadingMushroom._currentCoin = (int)mushroom.Value.currentCoins;
                    loadingMushroom.currentGrowth = mushroom.Value.currentGrowth;
                    loadingMushroom.currentWater = mushroom.Value.currentWater;
                    loadingMushroom.guid = mushroom.Key;
                    loadingMushroom.isLoadedMushroom = true;
                    loadingMushroom.isShowLackOfWater = mushroom.Value.isShowLackOfWater;

                    loadingMushroom.dragObjectController.hitObject = ground.gameObject;

                    loadingMushroom.mushRoomSprite.sortingOrder = mushroom.Value.sortingOrder;

                    if (mushroom.Value.isFlip)
                    {
                        loadingMushroom.transform.localScale = new Vector3(-1, 1, 1);
                    }

                    if (!string.IsNullOrEmpty(mushroom.Value.parentOrnamentID))
                    {
                        if (currentOrnaments.TryGetValue(mushroom.Value.parentOrnamentID, out var ornament))
                        {
                            loadingMushroom.dragObjectController.hitObject =
                                ornament.GetComponentInChildren<OrnamentGround>().gameObject;

                            loadingMushroom.transform.SetParent(ornament.mushroomParent);
                            loadingMushroom.isOnOrnamentBefore = true;
                            loadingMushroom.parentOrnamentID = ornament.guid;

                            loadingMushroom.mushRoomSprite.sortingLayerID =
                                MonoSingleton<GameManager>.Instance.FindBackSortingLayerID(
                                    ornament.ornamentSpriteRenderer.sortingLayerID,
                                    mushroom.Value.ornemntSortingLayerIndex);

                            ornament.mushRoomsOnOrnament.Add(loadingMushroom);
                        }
                    }

                    AddCurrentMushroom(loadingMushroom);

                    currentMushroom++;
                    // RequestMushroomData runs last, after growth, water, coins, flip and
                    // parenting are set from the save.
                    loadingMushroom.RequestMushroomData(mushroom.Value.mushroomID);
                });
        }


        if (savedGardenData.woodBoxPosX > 19.2f || savedGardenData.woodBoxPosX < -19.2)
        {
            savedGardenData.woodBoxPosX = 0;
            savedGardenData.woodBoxPosY = 0;
        }

        //重新排序所有mushroom
        ReSetAllMushroomSortingOrder();
        woodBox.transform.localPosition =
            transform.InverseTransformPoint(new Vector3(savedGardenData.woodBoxPosX, savedGardenData.woodBoxPosY,
                0.5f));
        OnMushroomChanged?.Invoke(currentMushroom);
        // Called after the wood box's local position has been set from the save.
        MonoSingleton<WoodBox>.Instance.LandWoodToGround();
    }

    /// <summary>
    /// Compacts the sorting orders of the live mushrooms to 0..n-1, keeping their relative order,
    /// then sets topmostSort to n. Orders 5, 12 and 3 become 1, 2 and 0, and topmostSort becomes 3.
    /// List.Sort is not stable, so two mushrooms with equal orders can come out either way, and
    /// mushrooms whose spawn callback has not yet run are not included.
    /// </summary>
    private void ReSetAllMushroomSortingOrder()
    {
        List<MushRoom> shroomRooms = currentMushrooms.ToList();

        // Sort this list based on the current sorting order
        shroomRooms.Sort((mushroom1, mushroom2) =>
            mushroom1.mushRoomSprite.sortingOrder.CompareTo(mushroom2.mushRoomSprite.sortingOrder));

        for (int i = 0; i < shroomRooms.Count; i++)
        {
            shroomRooms[i].mushRoomSprite.sortingOrder = i;
        }

        MushRoom.topmostSort = shroomRooms.Count;
    }

    /// <summary>
    /// Looks for a mushroom spot with up to 101 random x positions (checkTimes 0 to 100). Each x
    /// lies between the ground collider's first two points, scaled by
    /// GameObjectScaleControl.CurrentScale and offset by this transform's x.
    /// </summary>
    public bool GetRandomEnoughPosition(ref Vector2 targetPos)
    {
        var checkTimes = 0;

        var randomLength = UnityEngine.Random.Range(0f, 1f);

        targetPos = Vector2.Lerp(
            new Vector2(_mainGroundCollider.points[0].x * GameObjectScaleControl.CurrentScale,
                _mainGroundCollider.points[0].y),
            new Vector2(_mainGroundCollider.points[1].x * GameObjectScaleControl.CurrentScale,
                _mainGroundCollider.points[1].y),
            randomLength);
        // y comes from this lerp once and is kept for every try; only x is redrawn in the loop.
        targetPos = _mainGroundCollider.transform.TransformPoint(targetPos);

        for (; checkTimes <= 100; checkTimes++)
        {
            targetPos.x = transform.position.x + UnityEngine.Random.Range(
                _mainGroundCollider.points[0].x * GameObjectScaleControl.CurrentScale,
                _mainGroundCollider.points[1].x * GameObjectScaleControl.CurrentScale);

            // CheckIsEnoughWidth receives targetPos by ref, together with 0.2 and a mask of the
            // MushRoomCollider layer, so the accepted position is whatever value it leaves there.
            if (MonoSingleton<DragInputManager>.Instance.CheckIsEnoughWidth(ref targetPos, 0.2f,
                    LayerMask.GetMask("MushRoomCollider")))
            {
                break;
            }
        }

        // Not enough space
        if (checkTimes > 100)
        {
            // When every try fails, checkTimes ends at 101. The tip appears unless the player has
            // ticked its opt-out, whose state the tip callback stores in the save.
            if (!MonoSingleton<SaveManager>.Instance.gameData.neverShowNotEnoughSpaceToPlantMushroomTip)
            {
                MonoSingleton<Tips>.Instance.ShowTip(
                    MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization(78),
                    MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization((uint)TipUI.Common), 0.5f,
                    isOn =>
                    {
                        MonoSingleton<SaveManager>.Instance.gameData.neverShowNotEnoughSpaceToPlantMushroomTip =
                            isOn;
                    });
            }

            Debug.Log("没要找到空间放置蘑菇");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Applies a GardenSO: stores it, makes it the current garden, creates a blank GardenData when
    /// the save lacks one, and restores the saved scene and time. A non-null object that is not a
    /// GardenSO is ignored without a warning.
    /// </summary>
    private void HandleResponse(ScriptableObject requestedSO)
    {
        var request = requestedSO as GardenSO;

        // 根据 key 实例化实体
        if (request != null)
        {
            _gardenSO_Data = request;
            MonoSingleton<SaveManager>.Instance.gameData.currentGarden = _gardenSO_Data.gardenID;

            //获取scene
            if (!MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic.ContainsKey(
                    _gardenSO_Data.gardenID))
            {
                MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic.Add(
                    _gardenSO_Data.gardenID,
                    new GardenData());
            }

            // Throws if the saved level is not a valid index, for example level 5 when the list
            // has five entries.
            maxMushroom = _gardenSO_Data.sceneMaxMushroomsLevel[MonoSingleton<SaveManager>.Instance.gameData
                .GardenDataDic[_gardenSO_Data.gardenID].level].maxMushroomNums;

            var savedGardenData = MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic[
                _gardenSO_Data.gardenID];


            // Both indices are set before ChangeScene, because it reads _currentTimeIndex for its
            // colors and wallpaper.
            _currentSceneIndex = savedGardenData.sceneIndex;
            _currentTimeIndex = savedGardenData.timeIndex;

            // The load flag keeps ChangeScene from starting the effect-closing coroutine;
            // ChangeTimeImmediately then applies the saved time's colors and wallpaper without a
            // blend.
            ChangeScene(_gardenSO_Data.scenesList[savedGardenData.sceneIndex], true);
            ChangeTimeImmediately(_gardenSO_Data.scenesList[savedGardenData.sceneIndex].dayTimeData[
                savedGardenData.timeIndex]);
        }
        else if (requestedSO == null)
        {
            Debug.LogWarning("Requested Mushroom Data is null");
        }
    }

    #endregion

    /// <summary>
    /// 根据场景数据改变场景资源
    /// </summary>
    /// <param name="scenes"></param>
    private void ChangeScene(Scenes scenes, bool isChangeByLoad = false)
    {
        // Scene cycling starts CloseEffectALlSmooth(1f) first; its first step runs immediately and
        // reads the scene index that ChangeSceneInGarden has already advanced.
        if (!isChangeByLoad)
        {
            StartCoroutine(CloseEffectALlSmooth(1f));
        }

        // Resizes the front grass pool to the scene's count. With 10 objects and 7 sprites,
        // countDivide is -3, so indices 9, 8 and 7 are destroyed; with 10 objects and 12 sprites,
        // two are added with sortingOrder 10 and 11 on the FrontGrass layer.
        if (scenes.frontGrass.Count != _groundFrontGrass.Count)
        {
            var countDivide = scenes.frontGrass.Count - _groundFrontGrass.Count;
            if (countDivide > 0)
            {
                for (int i = 0; i < countDivide; i++)
                {
                    GameObject newFrontGrassSprite = Instantiate(groundSpritePrefab, groundFrontSprites);
                    _groundFrontGrass.Add(newFrontGrassSprite.GetComponent<GroundSprite>());
                    _groundFrontGrass[_groundFrontGrass.Count - 1].groundSpriteRenderer.sortingLayerID =
                        SortingLayer.NameToID("FrontGrass");
                    _groundFrontGrass[_groundFrontGrass.Count - 1].groundSpriteRenderer.sortingOrder =
                        _groundFrontGrass.Count - 1;
                }
            }
            else
            {
                int endPosVal = _groundFrontGrass.Count;
                // endPosVal keeps the starting count, because RemoveAt shrinks Count inside the
                // loop.
                for (int i = _groundFrontGrass.Count - 1; i >= (endPosVal + countDivide); i--)
                {
                    Destroy(_groundFrontGrass[i].gameObject);
                    _groundFrontGrass.RemoveAt(i);
                }
            }
        }

        // Same resize for the back pool, on the BackGrass layer.
        if (scenes.backGrass.Count != _groundBackGrass.Count)
        {
            var countDivide = scenes.backGrass.Count - _groundBackGrass.Count;
            if (countDivide > 0)
            {
                for (int i = 0; i < countDivide; i++)
                {
                    GameObject newBackGrassSprite = Instantiate(groundSpritePrefab, groundBackSprites);
                    _groundBackGrass.Add(newBackGrassSprite.GetComponent<GroundSprite>());
                    _groundBackGrass[_groundBackGrass.Count - 1].groundSpriteRenderer.sortingLayerID =
                        SortingLayer.NameToID("BackGrass");
                    _groundBackGrass[_groundBackGrass.Count - 1].groundSpriteRenderer.sortingOrder =
                        _groundBackGrass.Count - 1;
                }
            }
            else
            {
                int endPosVal = _groundBackGrass.Count;
                for (int i = (_groundBackGrass.Count - 1); i >= (endPosVal + countDivide); i--)
                {
                    Destroy(_groundBackGrass[i].gameObject);
                    _groundBackGrass.RemoveAt(i);
                }
            }
        }


        // After resizing, each pool is the same length as the scene's list, so every index has an
        // object to receive its sprite.
        for (int i = 0; i < scenes.frontGrass.Count; i++)
        {
            _groundFrontGrass[i].groundSpriteRenderer.sprite = scenes.frontGrass[i];
        }

        for (int i = 0; i < scenes.backGrass.Count; i++)
        {
            _groundBackGrass[i].groundSpriteRenderer.sprite = scenes.backGrass[i];
        }

        // Unity destroys the old plant object at the end of the frame, while the new one exists at
        // once; ApplyColor below needs _currentScenePlant.
        Destroy(_currentScenePlantsGameObject);

        _currentScenePlantsGameObject = Instantiate(scenes.scenePlantPrefab, transform);
        _currentScenePlant = _currentScenePlantsGameObject.GetComponent<ScenePlant>();

        //设置光效
        sceneEffectController.ClearSceneEffects();

        // The new scene's effects replace the set that was just cleared.
        foreach (var sceneEffect in scenes.sceneEffects)
        {
            sceneEffectController.AddSceneEffect(sceneEffect);
        }


        // Colors are read at the current time index in the new scene, so that scene's dayTimeData
        // must have an entry there, since ChangeSceneInGarden does not reset _currentTimeIndex.
        gardenMaskColor = scenes.dayTimeData[_currentTimeIndex].timeMaskColor;
        grassMaskColor = scenes.dayTimeData[_currentTimeIndex].grassTimeMaskColor;
        sceneEffectColor = scenes.dayTimeData[_currentTimeIndex].effectColor;

        ApplyColor();

        wallpaperContainer.ChangeWallpaper(scenes.dayTimeData[_currentTimeIndex]);
        // Raised after colors and wallpaper have been applied.
        OnSceneChange?.Invoke();
    }

    /// <summary>
    /// Pushes the three stored colors out without blending, so callers set gardenMaskColor,
    /// grassMaskColor and sceneEffectColor first. It runs once per frame during a time blend.
    /// </summary>
    private void ApplyColor()
    {
        foreach (var mushroom in currentMushrooms)
        {
            mushroom.SetMaskColor(gardenMaskColor);
        }

        foreach (var ornament in currentOrnaments)
        {
            ornament.Value.SetMaskColor(gardenMaskColor);
        }

        foreach (var coin in currentCoins)
        {
            coin._coinSpriteRenderer.color = gardenMaskColor;
        }

        MonoSingleton<WoodBox>.Instance.SetMaskColor(gardenMaskColor);

        bottleSpriteRenderer.color = gardenMaskColor;

        foreach (var others in otherSpriteRenderersInScene)
        {
            // Destroyed renderers compare equal to null in Unity, so they are skipped here.
            if (others == null)
                continue;
            others.color = gardenMaskColor;
        }

        foreach (var particle in otherParticleSystemsInScene)
        {
            // MainModule is a handle, so setting startColor on the local copy updates the particle
            // system; it applies to particles emitted afterwards.
            ParticleSystem.MainModule main = particle.main;
            main.startColor = gardenMaskColor;
        }

        // Grass takes its own grassMaskColor rather than the garden tint.
        foreach (var grass in _groundFrontGrass)
        {
            grass.SetMaskColor(grassMaskColor);
        }

        foreach (var grass in _groundBackGrass)
        {
            grass.SetMaskColor(grassMaskColor);
        }

        // Scene plants take gardenMaskColor.
        _currentScenePlant.SetPlantMask(gardenMaskColor);

        // Scene effects take sceneEffectColor.
        sceneEffectController.SetEffectsColor(sceneEffectColor);

        MonoSingleton<WeatherEffectController>.Instance.ApplySceneColor(gardenMaskColor);
        MonoSingleton<AnimalManager>.Instance.ApplySceneColor(gardenMaskColor);
    }

    public void ChangeSceneInGarden()
    {
        // Moves to the next scene and wraps to 0 after the last one: with 3 scenes, index 2 goes
        // to 0. It is ignored during a time blend, and the index is written to the save data
        // without calling SaveData.
        if (isChangingTime)
        {
            return;
        }

        _autoSceneChangeTimer = 0;

        _currentSceneIndex = (_currentSceneIndex >= _gardenSO_Data.scenesList.Count - 1)
            ? 0
            : _currentSceneIndex + 1;

        MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic[_gardenSO_Data.gardenID].sceneIndex =
            _currentSceneIndex;
        ChangeScene(_gardenSO_Data.scenesList[_currentSceneIndex]);
    }

    /// <summary>
    /// OnChangeTime fires with the target isNight at the start of both blended and immediate
    /// changes; OnChangeTimeFinished fires only when a blend ends.
    /// </summary>
    public Action<bool> OnChangeTime;
    public Action<bool> OnChangeTimeFinished;

    /// <summary>
    /// 平滑切换背景、颜色和光效
    /// </summary>
    /// <param name="targetTimeData"></param>
    /// <returns></returns>
    public IEnumerator ChangeSceneTimeSmooth(SceneDayTimeData targetTimeData)
    {
        // Mushroom lights go off before a change to day, and come on only after a change to night
        // has finished.
        if (!targetTimeData.isNight)
        {
            UnLightAllMushroom();
        }

        OnChangeTime?.Invoke(targetTimeData.isNight);

        // Re-blends the volume toward the current effect's entry for the new time, which
        // ChangeTime has already selected.
        StartCoroutine(ChangeVolumeByEnum(currentSceneEffectEnum));

        // Set before the first yield, it blocks ChangeTime and ChangeSceneInGarden until the blend
        // completes.
        isChangingTime = true;
        float eclipseTime = 0f;
        //创建第二张壁纸
        wallpaperContainer.SetSecondTexture(targetTimeData);
        // Start colors are captured once, so each frame lerps from them and not from the previous
        // frame's value.
        var firstGardenMaskColor = gardenMaskColor;
        var firstGrassMaskColor = grassMaskColor;
        var firstSceneEffectColor = sceneEffectColor;

        while (eclipseTime < changeTimeDuration)
        {
            // With changeTimeDuration 2 and 0.5 seconds elapsed, t is 0.25 for all three colors
            // and the wallpaper blend. The loop ends before t reaches 1, so the lines after it
            // snap to the exact targets.
            float curEclipseProcess = eclipseTime / changeTimeDuration;
            gardenMaskColor = Color.Lerp(firstGardenMaskColor, targetTimeData.timeMaskColor,
                curEclipseProcess);
            grassMaskColor = Color.Lerp(firstGrassMaskColor, targetTimeData.grassTimeMaskColor,
                curEclipseProcess);
            sceneEffectColor = Color.Lerp(firstSceneEffectColor, targetTimeData.effectColor,
                curEclipseProcess);

            ApplyColor();
            wallpaperContainer.SetBlend(curEclipseProcess);
            eclipseTime += Time.deltaTime;
            yield return null;
        }

        //设置壁纸，重置第二张壁纸，清除混和
        gardenMaskColor = targetTimeData.timeMaskColor;
        grassMaskColor = targetTimeData.grassTimeMaskColor;
        sceneEffectColor = targetTimeData.effectColor;
        ApplyColor();
        // The target becomes the main wallpaper and the blend returns to 0, so the second texture
        // no longer shows.
        wallpaperContainer.SetMainTexture(targetTimeData);
        wallpaperContainer.SetBlend(0);

        isChangingTime = false;

        if (targetTimeData.isNight)
        {
            LightAllMushroom();
        }

        OnChangeTimeFinished?.Invoke(targetTimeData.isNight);
    }

    /// <summary>
    /// Applies a time of day in one step, with the same colors and wallpaper as the end of a blend.
    /// It does not set isChangingTime, switch mushroom lights, change the volume or raise
    /// OnChangeTimeFinished.
    /// </summary>
    public void ChangeTimeImmediately(SceneDayTimeData targetTimeData)
    {
        OnChangeTime?.Invoke(targetTimeData.isNight);
        gardenMaskColor = targetTimeData.timeMaskColor;
        grassMaskColor = targetTimeData.grassTimeMaskColor;
        sceneEffectColor = targetTimeData.effectColor;
        ApplyColor();
        wallpaperContainer.ChangeWallpaper(targetTimeData);
    }

    /// <summary>
    /// True only while ChangeSceneTimeSmooth runs its blend.
    /// </summary>
    public bool isChangingTime = false;

    /// <summary>
    /// Advances to the next time of day of the current scene and wraps to 0: with 4 entries, index
    /// 3 goes to 0. The index changes before the coroutine starts, so IsAtNight and the volume
    /// lookup see the target time at once. It is stored in the save data without calling SaveData.
    /// </summary>
    public void ChangeTime()
    {
        if (isChangingTime)
        {
            return;
        }

        _currentTimeIndex =
            (_currentTimeIndex >= _gardenSO_Data.scenesList[_currentSceneIndex].dayTimeData.Count - 1) ? 0 : _currentTimeIndex + 1;
            
        SceneDayTimeData targetTimeData =
            _gardenSO_Data.scenesList[_currentSceneIndex].dayTimeData[_currentTimeIndex];

        StartCoroutine(ChangeSceneTimeSmooth(targetTimeData));

        _autoTimeChangeTimer = 0f;
        MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic[_gardenSO_Data.gardenID].timeIndex =
            _currentTimeIndex;
    }

    private void LightAllMushroom()
    {
        // Lights each mushroom that has a light, except those whose SO sets interactLight; each
        // gets its own random first argument between 0 and 3.
        foreach (var mushroom in currentMushrooms)
        {
            if (!mushroom.HasLight())
                continue;

            if (!mushroom.mushRoomSO.interactLight)
                mushroom.StartMushroomLight(Random.Range(0f, 3f), 2f, false);
        }
    }

    private void UnLightAllMushroom()
    {
        // Same selection as LightAllMushroom, turning the lights off.
        foreach (var mushroom in currentMushrooms)
        {
            if (!mushroom.HasLight())
                continue;

            if (!mushroom.mushRoomSO.interactLight)
                mushroom.StartMushroomUnLight(Random.Range(0f, 3f), 2f, false);
        }
    }

    public void GetAllMushroomCoinsFromGarden(string gardenID)
    {
        // For the current garden the live mushrooms generate their coins. For any other garden the
        // stored coinsSum is credited directly and the saved coin counts are zeroed, with no scene
        // objects involved.
        if (gardenID == MonoSingleton<SaveManager>.Instance.gameData.currentGarden)
        {
            foreach (var mushroom in currentMushrooms)
            {
                mushroom.GenerateCoins(true);
            }
        }
        else
        {
            // An unknown gardenID throws KeyNotFoundException here.
            var targetGarden = MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic[gardenID];

            // The cast truncates, so 99.7 is credited as 99 before coinsSum is set to 0.
            MonoSingleton<GameManager>.Instance.AddCoin((int)targetGarden.coinsSum);
            targetGarden.coinsSum = 0;
            foreach (var mushroom in targetGarden.currentMushrooms)
            {
                mushroom.Value.currentCoins = 0;
            }
        }
    }


    /// <summary>
    /// 判断是否是黑夜环境
    /// </summary>
    public bool IsAtNight()
    {
        //这里注意，如果gardenSO_data不完整，有些可以读取的参数的运行会异常
        return _gardenSO_Data.scenesList[_currentSceneIndex].dayTimeData[_currentTimeIndex].isNight;
    }


    /// <summary>
    /// Lerps contrast and post exposure toward the volume entry for the given effect on the current
    /// time of day, over that entry's changeDuration. Without such an entry it does nothing.
    /// </summary>
    public IEnumerator ChangeVolumeByEnum(EffectEnum effectEnum)
    {
        // The first entry with a matching effectEnum wins, and later duplicates are ignored.
        DayTimeEffectVolumeData activeData = null;

        foreach (var data in _gardenSO_Data.scenesList[_currentSceneIndex].dayTimeData[_currentTimeIndex]
                     .dayTimeEffectVolumes)
        {
            if (data.effectEnum == effectEnum)
            {
                activeData = data;
                break;
            }
        }

        if (activeData == null)
        {
            yield break;
        }

        float elapsedTime = 0f;
        float firstContrast = gvController.Contrast;
        float firstPostExposure = gvController.PostExposure;

        // Unlike the time blend there is no final snap: the loop exits before t reaches 1, so a
        // duration of 1 with 0.4-second frames stops at t 0.8. A changeDuration of 0 or less skips
        // the loop.
        while (elapsedTime < activeData.changeDuration)
        {
            gvController.Contrast =
                Mathf.Lerp(firstContrast, activeData.contrast, elapsedTime / activeData.changeDuration);
            gvController.PostExposure = Mathf.Lerp(firstPostExposure, activeData.postExposure,
                elapsedTime / activeData.changeDuration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Starts PlayEffectByEnumSmooth with a 1-second wait between the volume blend and playing the
    /// effect.
    /// </summary>
    public void PlayEffectByEnumSmoothCorotine(EffectEnum effectEnum)
    {
        StartCoroutine(PlayEffectByEnumSmooth(effectEnum, 1f));
    }

    /// <summary>
    /// Blends the volume to the effect's entry, waits duration seconds, then plays the effect and
    /// records it in currentSceneEffectEnum. Without a volume entry the effect plays at once and
    /// currentSceneEffectEnum keeps its value.
    /// </summary>
    public IEnumerator PlayEffectByEnumSmooth(EffectEnum effectEnum, float duration)
    {
        // 特效如果也在并行播放，则返回
        if (sceneEffectController.isEffectPlaying(effectEnum))
        {
            yield break;
        }

        DayTimeEffectVolumeData activeData = null;

        foreach (var data in _gardenSO_Data.scenesList[_currentSceneIndex].dayTimeData[_currentTimeIndex]
                     .dayTimeEffectVolumes)
        {
            if (data.effectEnum == effectEnum)
            {
                activeData = data;
                break;
            }
        }

        if (activeData == null)
        {
            sceneEffectController.PlayEffectByEnum(effectEnum);

            yield break;
        }

        float elapsedTime = 0f;
        float firstContrast = gvController.Contrast;
        float firstPostExposure = gvController.PostExposure;

        while (elapsedTime < activeData.changeDuration)
        {
            gvController.Contrast =
                Mathf.Lerp(firstContrast, activeData.contrast, elapsedTime / activeData.changeDuration);
            gvController.PostExposure = Mathf.Lerp(firstPostExposure, activeData.postExposure,
                elapsedTime / activeData.changeDuration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        yield return new WaitForSeconds(duration);

        sceneEffectController.PlayEffectByEnum(effectEnum);
        currentSceneEffectEnum = effectEnum;
    }

    /// <summary>
    /// Stops the effect at once in every case. The volume returns to the None entry only when this
    /// effect is the one recorded in currentSceneEffectEnum, and if the time has no None entry,
    /// currentSceneEffectEnum keeps its value.
    /// </summary>
    public IEnumerator CloseEffectByEnumSmooth(EffectEnum effectEnum)
    {
        sceneEffectController.StopEffectByEnum(effectEnum);

        if (effectEnum != currentSceneEffectEnum) //只有在关闭当前光效之后才执行光效切换
        {
            yield break;
        }

        DayTimeEffectVolumeData activeData = null;

        foreach (var data in _gardenSO_Data.scenesList[_currentSceneIndex].dayTimeData[_currentTimeIndex]
                     .dayTimeEffectVolumes)
        {
            if (data.effectEnum == EffectEnum.None)
            {
                activeData = data;
                break;
            }
        }

        if (activeData == null)
        {
            yield break;
        }

        float elapsedTime = 0f;
        float firstContrast = gvController.Contrast;
        float firstPostExposure = gvController.PostExposure;

        while (elapsedTime < activeData.changeDuration)
        {
            gvController.Contrast =
                Mathf.Lerp(firstContrast, activeData.contrast, elapsedTime / activeData.changeDuration);
            gvController.PostExposure = Mathf.Lerp(firstPostExposure, activeData.postExposure,
                elapsedTime / activeData.changeDuration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        currentSceneEffectEnum = EffectEnum.None;
    }

    /// <summary>
    /// Blends to the None volume entry, waits duration seconds, then stops all effects. When the
    /// current time has no None entry it returns at once, and no effect is stopped.
    /// </summary>
    public IEnumerator CloseEffectALlSmooth(float duration)
    {
        DayTimeEffectVolumeData activeData = null;

        foreach (var data in _gardenSO_Data.scenesList[_currentSceneIndex].dayTimeData[_currentTimeIndex]
                     .dayTimeEffectVolumes)
        {
            if (data.effectEnum == EffectEnum.None)
            {
                activeData = data;
                break;
            }
        }

        if (activeData == null)
        {
            yield break;
        }

        float elapsedTime = 0f;
        float firstContrast = gvController.Contrast;
        float firstPostExposure = gvController.PostExposure;

        while (elapsedTime < activeData.changeDuration)
        {
            gvController.Contrast =
                Mathf.Lerp(firstContrast, activeData.contrast, elapsedTime / activeData.changeDuration);
            gvController.PostExposure = Mathf.Lerp(firstPostExposure, activeData.postExposure,
                elapsedTime / activeData.changeDuration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        yield return new WaitForSeconds(duration);

        sceneEffectController.StopAllEffects();

        currentSceneEffectEnum = EffectEnum.None;
    }

    #region UI相关

    /// <summary>
    /// 添加当前MushRoom到 currentMushrooms 里；
    /// 然后DragInputManager也手动添加一下 注意！！
    /// </summary>
    /// <param name="mushroom"></param>
    public void AddCurrentMushroom(MushRoom mushroom)
    {
        currentMushrooms.Add(mushroom);
        MonoSingleton<DragInputManager>.Instance.placeObjectsList.Add(mushroom.dragObjectController);
    }

    /// <summary>
    /// 同上，删除也是一样的
    /// </summary>
    /// <param name="mushroom"></param>
    public void RemoveCurrentMushroom(MushRoom mushroom)
    {
        // List.Remove drops the first match and does nothing when the item is absent.
        currentMushrooms.Remove(mushroom);
        MonoSingleton<DragInputManager>.Instance.placeObjectsList.Remove(mushroom.dragObjectController);
    }


    /// <summary>
    /// 与真正的temp列表不同步，附带效果
    /// </summary>
    /// <param name="key"></param>
    /// <param name="ornament"></param>
    public void AddCurrentOrnament(string key, Ornament ornament)
    {
        // Dictionary.Add throws on a key that is already present, e.g. when a garden is loaded
        // twice without ChangeGarden's clear.
        currentOrnaments.Add(key, ornament);
        MonoSingleton<DragInputManager>.Instance.placeObjectsList.Add(ornament.dragObjectController);
    }

    /// <summary>
    /// 与真正的temp列表不同步
    /// </summary>
    /// <param name="key"></param>
    public void RemoveCurrentOrnament(string key)
    {
        // The indexer throws KeyNotFoundException for an unknown key before anything is removed.
        var ornament = currentOrnaments[key];
        currentOrnaments.Remove(key);
        MonoSingleton<DragInputManager>.Instance.placeObjectsList.Remove(ornament.dragObjectController);
    }

    #endregion

    private void OnDestroy()
    {
        // Unity's bool check is false for a destroyed SaveManager, so the unsubscribe is skipped
        // then.
        if (!MonoSingleton<SaveManager>.Instance)
        {
            return;
        }

        MonoSingleton<SaveManager>.Instance.OnDataLoaded -= OnLoaded;
    }
}
