/*
 * Spawns, tracks, fades out and saves the animals that wander the scene. A coroutine started in
 * Awake waits a random interval. SpawnAnimal then picks an enabled config that is under its
 * per-type cap, takes an object from AnimalPool and schedules its despawn after another random
 * time. Despawning moves an instance from activeAnimals to fadingAnimals, starts a one-second fade
 * and then hands the object back to the pool. currentAnimalCount, keyed by animal name, goes up on
 * spawn and down on despawn, and it decides which types may spawn. Per-type enabled flags are
 * written through SaveManager and restored when its data-loaded event fires.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimalManager : MonoSingleton<AnimalManager>
{
    [Header("生成配置")]
    [SerializeField] private Vector2 spawnIntervalRange = new Vector2(60f, 120f);
    /// <summary>
    /// Minimum and maximum seconds an animal stays before its fade-out begins.
    /// </summary>
    [SerializeField] private Vector2 despawnTimeRange = new Vector2(60f, 120f);
    
    [Header("动物配置")]
    [SerializeField] private List<AnimalConfig> animalConfigs = new List<AnimalConfig>();
    
    // 记录每种动物的当前数量
    private Dictionary<string, int> currentAnimalCount = new Dictionary<string, int>();
    
    // 记录每种动物的存活时间，用于判定清理
    private List<AnimalInstance> activeAnimals = new List<AnimalInstance>();

    // Animals fading out after DespawnAnimal, until their release after the fade
    private List<AnimalInstance> fadingAnimals = new List<AnimalInstance>();
    
    /// <summary>
    /// Pairs a pooled animal with the name key it was counted under, its lifetime in seconds, and
    /// the fade-release coroutine so that ReleaseAnimalDirectly can stop it.
    /// </summary>
    private class AnimalInstance
    {
        public AnimalBase animal;
        public string animalName;
        public float despawnTime;
        /// <summary>
        /// Only DespawnAnimal sets this, to the ReleaseAnimalAfterFade coroutine; it never holds
        /// the lifetime timer.
        /// </summary>
        public Coroutine despawnCoroutine;
        public AnimalInstance(AnimalBase animal, string animalName, float despawnTime)
        {
            this.animal = animal;
            this.animalName = animalName;
            this.despawnTime = despawnTime;
        }
    }
    
    [System.Serializable]
    public class AnimalConfig
    {
        public string name;
        public AnimalDataSO animalData;
        public bool enabled = true;
        public List<AnimalBase> prefabs = new List<AnimalBase>();
        /// <summary>
        /// Compared against currentAnimalCount in SpawnAnimal; a value of 0 means the type never
        /// spawns.
        /// </summary>
        public int maxAnimalsPerType = 3;
    }
    
    public ScreenBoundCollider screenBoundCollider;

    public AnimalUIController AnimalUIController;

    public Transform SceneRoot;

    public Transform GroundTransform;       // Ground节点的Transform引用
    private EdgeCollider2D m_GroundEdgeCollider;          // Ground节点的EdgeCollider2D组件

    protected override void Awake()
    {
        base.Awake();
        // GroundTransform must be assigned here; its EdgeCollider2D, if present, supplies the half
        // height used by GetGroundHeight.
        m_GroundEdgeCollider = GroundTransform.GetComponent<EdgeCollider2D>();
        // Enabled flags are restored each time SaveManager finishes loading. The spawn loop then
        // runs for the life of this component, and the first spawn comes only after one full
        // random wait.
        MonoSingleton<SaveManager>.Instance.OnDataLoaded += OnDataLoaded;
        // 开始生成协程
        StartCoroutine(SpawnAnimalsCoroutine());
    }

    private void Start()
    {
        // 监听花园切换
        Garden.Instance.OnGardenChanged += OnGardenChanged;
        
        // The screen bound collider is optional; without it, animals are not realigned when the
        // ground changes.
        if (screenBoundCollider)
        {
            screenBoundCollider.OnColliderChange += OnGroundColliderChange;
        }
    }

    private void OnGardenChanged()
    {
        // 清除现有动物
        var animalsToRemove = new List<AnimalInstance>(activeAnimals);
        // Iterates over a snapshot because DespawnAnimal removes each entry from activeAnimals,
        // which would break enumeration of the live list. Each animal fades out instead of
        // vanishing.
        foreach (var instance in animalsToRemove)
        {
            DespawnAnimal(instance);
        }
    }

    /// <summary>
    /// 数据加载完成后重新加载动物
    /// </summary>
    /// <param name="data"></param>
    private void OnDataLoaded(GameData data)
    {
        // Loading clears the live animals and restores the per-type enabled flags; the saved
        // animal entries are not read here.
        LoadAnimals(data);
    }

    // 保存动物到GameData
    public void SaveAnimals()
    {
        // 保存当前动物状态
        MonoSingleton<SaveManager>.Instance.gameData.currentAnimals.Clear();
        // Both collections are cleared first so that entries for animals or configs that no longer
        // exist do not remain.
        MonoSingleton<SaveManager>.Instance.gameData.animalTypeEnabledStates.Clear();
        
        foreach (var instance in activeAnimals)
        {
            // Only animals still in activeAnimals are written; animals that are fading out are
            // left out.
            AnimalData data = new AnimalData(
                instance.animal.instanceId,
                instance.animal.animalType,
                instance.animal.transform.position.x,
                instance.animal.transform.position.y,
                instance.animal.transform.position.z
            );
            // Keyed by instanceId, so a repeated id overwrites the earlier entry instead of adding
            // a second one.
            MonoSingleton<SaveManager>.Instance.gameData.currentAnimals[instance.animal.instanceId] = data;
        }
        
        // 保存动物类型启用状态
        foreach (var config in animalConfigs)
        {
            // Keyed by animalType; if two configs share a type, the one later in the list wins.
            MonoSingleton<SaveManager>.Instance.gameData.animalTypeEnabledStates[config.animalData.animalType] = config.enabled;
        }
        
        // Writes to storage immediately; both enable setters call this after each change.
        MonoSingleton<SaveManager>.Instance.SaveData();
    }

    /// <summary>
    /// Sets each butterfly's y to the main ground height and keeps its x and z; other animal types
    /// are not moved.
    /// </summary>
    private void OnGroundColliderChange()
    {
        // 地面变化后重新对齐到地面高度
        foreach (var instance in activeAnimals)
        {
            if(instance.animal.animalType == AnimalType.Butterfly)
            {
                instance.animal.transform.position = new Vector3(instance.animal.transform.position.x,
                    MonoSingleton<WoodBox>.Instance.MainGround.GetGroundHeight(), instance.animal.transform.position.z);
            }
        }
    }

    /// <summary>
    /// Releases the animals straight to the pool with no fade. Their pending lifetime coroutines
    /// later call DespawnAnimal, which does nothing because the instances are no longer in
    /// activeAnimals.
    /// </summary>
    private void LoadAnimals(GameData data)
    {
        // 清除现有动物
        foreach (var instance in activeAnimals)
        {
            MonoSingleton<AnimalPool>.Instance.ReleaseAnimal(instance.animal);
        }
        activeAnimals.Clear();
        // Counts are reset together with the list, so every type can again spawn up to its cap.
        currentAnimalCount.Clear();
        
        // 恢复动物类型启用状态
        if (data.animalTypeEnabledStates != null)
        {
            foreach (var config in animalConfigs)
            {
                // Types missing from the saved dictionary keep the value set in the inspector.
                if (data.animalTypeEnabledStates.TryGetValue(config.animalData.animalType, out bool enabled))
                {
                    config.enabled = enabled;
                }
            }
        }
    }

    /// <summary>
    /// Endless loop. With a range of (60, 120), each pass waits between 60 and 120 seconds and then
    /// makes one spawn attempt; a failed attempt just waits for the next pass.
    /// </summary>
    IEnumerator SpawnAnimalsCoroutine()
    {
        while (true)
        {
            // 随机等待时间
            float waitTime = Random.Range(spawnIntervalRange.x, spawnIntervalRange.y);
            yield return new WaitForSeconds(waitTime);
            // 生成动物
            SpawnAnimal();
        }
    }

    void SpawnAnimal()
    {
        // 获取可生成的动物类型（启用且未达到最大数量）
        List<AnimalConfig> availableAnimals = new List<AnimalConfig>();
        foreach (var config in animalConfigs)
        {
            if (config.enabled)
            {
                // Counted by animalData.animalName; DespawnAnimal decrements the same key through
                // AnimalInstance.animalName.
                int count = currentAnimalCount.ContainsKey(config.animalData.animalName) ? currentAnimalCount[config.animalData.animalName] : 0;
                if (count < config.maxAnimalsPerType)
                {
                    availableAnimals.Add(config);
                }
            }
        }
        
        // If every type is disabled or at its cap, this round is skipped.
        if (availableAnimals.Count == 0)
            return;
            
        // 随机选择一个动物类型
        AnimalConfig selectedConfig = availableAnimals[Random.Range(0, availableAnimals.Count)];
        
        // 确保所选配置有预制体
        if (selectedConfig.prefabs.Count == 0)
            return;
            
        // 随机选择该类型的一个预制体
        AnimalBase prefab = selectedConfig.prefabs[Random.Range(0, selectedConfig.prefabs.Count)];
        
        // 随机生成位置（屏幕外）
        Vector3 spawnPosition = GetRandomSpawnPosition();
        
        // 如果是蝴蝶动物，调整生成位置为地面上方的高度
        if (selectedConfig.animalData.animalType == AnimalType.Butterfly)
        {
            // Butterflies start 0.5 to 1.5 units above the ground-height y returned by
            // GetRandomSpawnPosition.
            spawnPosition += new Vector3(0f, Random.Range(0.5f, 1.5f), 0f);
        }
        
        // 生成动物
        AnimalBase animal = MonoSingleton<AnimalPool>.Instance.SpawnAnimal(prefab, spawnPosition, (anim) => {
            // AnimalPool runs this callback after activation and before OnSpawn, so animalData is
            // already set when OnSpawn runs.
            anim.animalData = selectedConfig.animalData;
            //动物生成时的淡入
            anim.FadeIn(1f);
        });
        
        // 记录该种类动物
        string animalName = selectedConfig.animalData.animalName;
        if (!currentAnimalCount.ContainsKey(animalName))
        {
            currentAnimalCount[animalName] = 0;
        }
        // The first spawn of a type creates its key at 0 and then raises it to 1.
        currentAnimalCount[animalName]++;
        
        // 随机生成死亡时间并开始协程
        float despawnTime = Random.Range(despawnTimeRange.x, despawnTimeRange.y);
        AnimalInstance instance = new AnimalInstance(animal, animalName, despawnTime);
        activeAnimals.Add(instance);
        // Each spawn gets its own lifetime coroutine; that coroutine is not stored in
        // despawnCoroutine.
        StartCoroutine(DespawnAnimalCoroutine(instance));
    }

    IEnumerator DespawnAnimalCoroutine(AnimalInstance instance)
    {
        // 等待随机生成的时间后销毁该动物
        yield return new WaitForSeconds(instance.despawnTime);
        // If the animal was already despawned or released, DespawnAnimal finds it missing from
        // activeAnimals and does nothing.
        DespawnAnimal(instance);
    }
    
    // 开始主动销毁动物的方法
    void DespawnAnimal(AnimalInstance instance)
    {
        // 如果动物还在活动中，开始销毁
        if (activeAnimals.Contains(instance))
        {
            // 从活动列表中移除
            activeAnimals.Remove(instance);
            
            // 减少动物数量计数
            if (currentAnimalCount.ContainsKey(instance.animalName))
            {
                // Clamped so the count never goes below 0.
                currentAnimalCount[instance.animalName] = Mathf.Max(0, currentAnimalCount[instance.animalName] - 1);
            }
            
            // 执行淡出动画
            instance.animal.FadeOut(1f);
            
            // 等待淡出动画完成后释放动物
            instance.despawnCoroutine = StartCoroutine(ReleaseAnimalAfterFade(instance.animal));
            // Kept while fading so that ReleaseAnimalDirectly can still find the instance and stop
            // its pending release.
            fadingAnimals.Add(instance);
        }
    }
    
    // 等待淡出动画完成后释放动物
    IEnumerator ReleaseAnimalAfterFade(AnimalBase animal)
    {
        // 等待淡出动画完成
        yield return new WaitForSeconds(1f);
        
        // 释放动物
        MonoSingleton<AnimalPool>.Instance.ReleaseAnimal(animal);
        // Matches by animal reference and drops the fading entry once the pool has the object
        // back.
        fadingAnimals.RemoveAll(inst => inst.animal == animal);
    }

    /// <summary>
    /// Uses orthographic sizing, with width = 2 × orthographicSize × aspect. For example, size 5 at
    /// 16:9 gives a width of about 17.78, so x falls between -8.89 and 8.89 around world x 0, not
    /// around the camera's position.
    /// </summary>
    Vector3 GetRandomSpawnPosition()
    {
        Camera mainCamera = Camera.main;
        // With no main camera, the animal spawns at the origin.
        if (mainCamera == null)
            return Vector3.zero;
            
        float cameraHeight = mainCamera.orthographicSize * 2;
        float cameraWidth = cameraHeight * mainCamera.aspect;
        
        // 确定地面高度
        float groundHeight = 0f;
        // Height comes from the WoodBox main ground, not from this class's GetGroundHeight.
        groundHeight = MonoSingleton<WoodBox>.Instance.MainGround.GetGroundHeight();    // 适用于全景模式
        
        return new Vector3(
            Random.Range(-cameraWidth / 2, cameraWidth / 2),
            groundHeight, // 动物的活动区域
            0f
        );
    }
    
    /// <summary>
    /// Tints only animals in activeAnimals; animals that are fading or spawn later are not tinted
    /// by this call.
    /// </summary>
    public void ApplySceneColor(Color gardenMaskColor)
    {
        foreach (var instance in activeAnimals)
        {
            instance.animal.ApplyColor(gardenMaskColor);
        }
    }
    
    /// <summary>
    /// Acts on the first config with the given type only. Disabling fades out live animals of that
    /// type. The state is saved whether or not a config matched.
    /// </summary>
    public void SetAnimalTypeEnabled(AnimalType animalType, bool enabled)
    {        
        foreach (var config in animalConfigs)
        {
            if (config.animalData.animalType == animalType)
            {
                config.enabled = enabled;
                
                // 如果禁用，清理现有的该类型动物
                if (!enabled)
                {
                    // 临时保存该类型的动物实例
                    List<AnimalInstance> instancesToRemove = new List<AnimalInstance>();
                    
                    // 找出该类型的所有动物实例
                    foreach (var instance in activeAnimals)
                    {
                        // Matched by the animalType on the live animal, not on its config.
                        if (instance.animal.animalType == animalType)
                        {
                            instancesToRemove.Add(instance);
                        }
                    }
                    
                    // 使用DespawnAnimal方法销毁每个实例，以触发淡出动画
                    foreach (var instance in instancesToRemove)
                    {
                        DespawnAnimal(instance);
                    }
                }
                break;
            }
        }

        // Persists the new flag right away.
        SaveAnimals();
    }
    
    /// <summary>
    /// Returns false for a type that has no config.
    /// </summary>
    public bool IsAnimalTypeEnabled(AnimalType animalType)
    {
        foreach (var config in animalConfigs)
        {
            if (config.animalData.animalType == animalType)
            {
                return config.enabled;
            }
        }
        return false;
    }
    
    /// <summary>
    /// 一键启用或禁用所有动物类型
    /// </summary>
    /// <param name="enabled">是否启用</param>
    public void SetAllAnimalTypesEnabled(bool enabled)
    {
        // Unlike SetAnimalTypeEnabled, disabling here does not despawn existing animals; they stay
        // until their lifetime ends.
        foreach (var config in animalConfigs)
        {
            config.enabled = enabled;   
        }
        
        SaveAnimals();
    }

    /// <summary>
    /// 直接释放动物，不执行淡出动画
    /// </summary>
    /// <param name="animal">要释放的动物</param>
    public void ReleaseAnimalDirectly(AnimalBase animal)
    {
        // 从活动列表中找到这个动物的实例
        AnimalInstance instance = activeAnimals.Find(inst => inst.animal == animal) ?? fadingAnimals.Find(inst => inst.animal == animal);
        // Searches active animals first, then fading ones. The animal is released to the pool even
        // if neither list holds it.
        if (instance != null)
        {
            // 从活动列表中移除
            bool wasActive = activeAnimals.Remove(instance);
            // An instance sits in only one of the two lists, so removing from both is harmless.
            fadingAnimals.Remove(instance);
            
            // 如果有正在进行的DespawnAnimalCoroutine，停止它
            if (instance.despawnCoroutine != null)
            {
                // Stopping the pending fade release keeps the pool from receiving the same animal
                // a second time.
                StopCoroutine(instance.despawnCoroutine);
                instance.despawnCoroutine = null;
            }
            
            // 减少动物数量计数 (a fading animal was already counted off by DespawnAnimal)
            if (wasActive && currentAnimalCount.ContainsKey(instance.animalName))
            {
                // Only active animals are still counted, so the count is lowered only for them.
                currentAnimalCount[instance.animalName] = Mathf.Max(0, currentAnimalCount[instance.animalName] - 1);
            }
        }
        
        // 直接释放动物，不执行淡出动画
        MonoSingleton<AnimalPool>.Instance.ReleaseAnimal(animal);
    }
    /// <summary>
    /// 获取Ground节点的有效高度（考虑缩放）
    /// </summary>
    /// <returns>Ground节点的有效高度</returns>
    public float GetGroundHeight()
    {
        // 获取Ground节点的高度
        float groundHeight = 0f;
        // Without an EdgeCollider2D the half height stays 0, and the result is just the
        // transform's y.
        if (m_GroundEdgeCollider)
        {
            // Half the collider height; bounds are in world space, so the scale is already in it.
            // Bounds height 2 and ground y = -3 give -3 + 1 = -2.
            groundHeight = m_GroundEdgeCollider.bounds.size.y / 2;
        }

        // 计算有效高度（基础Y坐标 + 高度的一半）
        if (GroundTransform != null)
        {
            return GroundTransform.position.y + groundHeight;
        }

        // Without a GroundTransform the height is 0.
        return 0f;
    }
    
    /// <summary>
    /// 获取Ground节点的X轴范围
    /// </summary>
    /// <returns>Ground节点的X轴范围（x为最小值，y为最大值）</returns>
    public Vector2 GetGroundXRange()
    {
        if (GroundTransform != null)
        {
            // 获取Ground节点的碰撞体组件
            Collider2D groundCollider = GroundTransform.GetComponent<Collider2D>();
            // Uses the collider's world-space bounds, so position, rotation and scale are already
            // included.
            if (groundCollider != null)
            {
                Bounds bounds = groundCollider.bounds;
                return new Vector2(bounds.min.x, bounds.max.x);
            }
            else
            {
                // 如果没有碰撞体，使用缩放大小估算
                float halfWidth = GroundTransform.localScale.x / 2f;
                // Treats localScale.x as the full width; for example, x = 2 with scale 10 gives
                // (-3, 7).
                return new Vector2(GroundTransform.position.x - halfWidth, GroundTransform.position.x + halfWidth);
            }
        }

        // 默认返回一个较大范围
        return new Vector2(-7f, 7f);
    }
}
