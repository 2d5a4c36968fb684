using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Pools inactive instances in a FIFO queue. Capacity is counted as the parent's child count, so
/// any other children under a shared parent also count toward _maxSize.
/// </summary>
public class PoolBase<T> where T : MonoBehaviour, IReusableObject
{
    [Header("池配置")]
    [SerializeField] protected T _prefab;        // 预制体
    protected Transform _poolParent;             // 对象池父节点
    
    protected int _activeCount;                  // 当前激活的对象数量
    public int ActiveCount => _activeCount;
    public int AvailableCount => _availableObjects.Count;
    [SerializeField] protected int _initialSize = 10; // 初始预热数量
    [SerializeField] protected int _maxSize = 50;     // 最大容量限制

    // 核心缓存队列
    protected Queue<T> _availableObjects = new Queue<T>();
    /// <summary>
    /// 构造函数，初始化对象池
    /// </summary>
    /// <param name="prefab">预制体</param>
    /// <param name="initialSize">初始预热数量</param>
    /// <param name="maxSize">最大容量限制</param>
    /// <param name="parent">对象池父节点</param>
    /// <exception cref="ArgumentNullException">预制体为空时抛出异常</exception>
    public PoolBase(T prefab, int initialSize = 10, int maxSize = 100, Transform parent = null)
    {
        if (prefab == null) throw new ArgumentNullException("Prefab cannot be null!");

        _prefab = prefab;
        _maxSize = maxSize;
        _poolParent = parent;

        // 自动创建内部容器节点
        if (_poolParent == null)
        {
            // With no parent given, a new root object named after T plus "Pool" holds every
            // instance.
            var containerObj = new GameObject(typeof(T).Name + "Pool");
            _poolParent = containerObj.transform;
        }
        // 预热对象
        PreloadObjects(initialSize);
    }

    /// <summary>
    /// 创建新对象
    /// </summary>
    /// <returns>创建的新对象</returns>
    protected virtual T CreateNewObject()
    {
        T newObj = UnityEngine.Object.Instantiate(_prefab, _poolParent);
        // childCount already includes the new instance, so the first one gets suffix _001.
        newObj.gameObject.name = $"{typeof(T).Name}_{_poolParent.childCount:000}";
        return newObj;
    }
    
    /// <summary>
    /// 从对象池中获取对象
    /// </summary>
    /// <param name="position">对象位置</param>
    /// <param name="setupAction">对象获取后的回调</param>
    /// <returns>获取到的对象</returns>
    public virtual T GetObject(Vector3 position, Action<T> setupAction = null)
    {
        T obj;

        if (_availableObjects.Count > 0)
        {
            obj = _availableObjects.Dequeue();
        }
        else if (_poolParent.childCount < _maxSize)
        {
            obj = CreateNewObject();
        }
        else
        {
            // When the pool is full and nothing is idle, the first pooled object under the parent
            // (other children of a shared parent are passed over) is recycled and handed out
            // again. Its OnRecycle runs before OnSpawn, and _activeCount stays the same overall:
            // 50 of 50 active stays 50.
            obj = _poolParent.GetComponentInChildren<T>();
            ReleaseObject(obj);
            // The queue was empty in this branch, so this returns the object just released.
            obj = _availableObjects.Dequeue();
        }

        // 设置状态
        obj.transform.position = position;
        obj.transform.rotation = Quaternion.identity;
        // The object is activated before setupAction and OnSpawn, so its OnEnable runs before
        // either of them.
        obj.gameObject.SetActive(true);

        // 调用设置回调
        setupAction?.Invoke(obj);

        // 调用对象内部初始化逻辑 (ReInit)
        obj.OnSpawn();
        
        _activeCount++;
        return obj;
    }
    
    /// <summary>
    /// 释放对象到对象池
    /// </summary>
    /// 对象为空时直接返回
    public virtual void ReleaseObject(T obj)
    {
        if (obj is null) return;

        obj.gameObject.SetActive(false);   // ❌ 会触发 OnDisable
        obj.OnRecycle();                   // ✅ 业务清理放这里
        obj.transform.SetParent(_poolParent);
        _availableObjects.Enqueue(obj);
        _activeCount--;
    }
    
    /// <summary>
    /// 清空对象池
    /// </summary>
    public virtual void ClearPool()
    {
        // Only idle, queued objects are destroyed; handed-out objects are left in place and stay
        // counted as active until released. Destroy takes effect at frame end, so childCount drops
        // only then.
        while (_availableObjects.Count > 0)
        {
            T obj = _availableObjects.Dequeue();
            if (obj != null)
            {
                UnityEngine.Object.Destroy(obj.gameObject);
            }
        }
    }
    
    /// <summary>
    /// 预热对象池
    /// </summary>
    /// 预热数量
    public virtual void PreloadObjects(int count)
    {
        // Clamped to the remaining room: with _maxSize 50 and 45 children, a request for 10
        // creates 5. Zero or negative creates none.
        count = Mathf.Min(count, _maxSize - _poolParent.childCount);
        for (int i = 0; i < count; i++)
        {
            T obj = CreateNewObject();
            // Preloaded objects skip OnRecycle and are not counted as active.
            obj.gameObject.SetActive(false);
            _availableObjects.Enqueue(obj);
        }
    }
}
