/*
 * A rising bubble. It moves up with a sine sway like a cloud, but its lifetime is random between
 * minLifeTime and maxLifeTime. When that time ends, movement stops and one of two burst triggers
 * fires, each with equal chance. The object is destroyed only through DestroyAnimEvent, and its
 * renderer stays in the Garden list until OnDestroy removes it.
 */
using System.Collections;
using UnityEngine;

public class mushroom_4level_11_bubble : MonoBehaviour
{
    public float minSpeed = 0.5f;      // 最小移动速度
    public float maxSpeed = 2f;     // 最大移动速度
    private float lifeTime = 5f;    // 生命周期（秒）
    public float maxLifeTime = 5f;    // 最大生命周期（秒）
    public float minLifeTime = 2f;    // 最小生命周期（秒）
    public Vector2 moveDirection = new Vector2(0f, 1f); // 移动方向（默认向上）

    [Header("左右晃动设置")]
    public float swayAmount = 2f;   // 左右晃动幅度（米）
    public float swaySpeed = 1f;    // 左右晃动频率
    
    private float _moveSpeed;      // 实际移动速度
    private float _randomOffset;    // 随机偏移，确保每个泡泡有不同的晃动起点
    
    private Animator _animator;
    private SpriteRenderer _spriteRenderer;
    private bool _isBlowup;

    void Awake()
    {
        _animator = GetComponent<Animator>();
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _spriteRenderer.color = Garden.Instance.gardenMaskColor;
        Garden.Instance.otherSpriteRenderersInScene.Add(_spriteRenderer);
        // Set before the coroutine starts, because the coroutine reads lifeTime as its limit.
        lifeTime = UnityEngine.Random.Range(minLifeTime, maxLifeTime);
        _randomOffset = Random.Range(0f, 2f * Mathf.PI);
        
        InitializeCloud();
    }

    private void InitializeCloud()
    {
        // 设置随机速度
        _moveSpeed = Random.Range(minSpeed, maxSpeed);
        
        // 开始移动，生命周期结束后破裂
        StartFloating();
    }

    void Update()
    {
        // Freezes the bubble in place once the burst animation has started.
        if (_isBlowup)
        {
            return;
        }
        
        // 1. 向上移动
        Vector3 targetPos = transform.position + (Vector3)moveDirection * (_moveSpeed * Time.deltaTime);
        
        // 2. 添加左右晃动（使用正弦函数）
        float swayOffset = Mathf.Sin((Time.time + _randomOffset) * swaySpeed) * swayAmount * Time.deltaTime;
        targetPos.x += swayOffset;
        
        // 3. 应用移动
        transform.position = targetPos;
    }

    void StartFloating()
    {
        // 启动生命周期协程
        StartCoroutine(FadeOutCoroutine());
    }

    IEnumerator FadeOutCoroutine()
    {
        float timer = 0f;

        // Only waits; unlike the cloud, nothing fades here.
        while (timer < lifeTime)
        {
            timer += Time.deltaTime;

            yield return null;
        }
        
        //生命周期结束后启动动画 动画结束时销毁物体
        _isBlowup = true;
        // The integer Range excludes 2, so this gives 0 or 1 with equal chance.
        if (Random.Range(0, 2) == 0)
        {
            _animator.SetTrigger("trigger1");
        }
        else
        {
            _animator.SetTrigger("trigger2");
        }
    }
    
    public void DestroyAnimEvent()
    {
        // Destruction triggers OnDestroy, which takes the renderer back out of the garden list.
        Destroy(this.gameObject);
    }
    
    private void OnDestroy()
    {
        if (Garden.Instance == null)
            return;
        
        Garden.Instance.otherSpriteRenderersInScene.Remove(_spriteRenderer);
    }
}
