/*
 * Moves and fades one cloud sprite. Awake tints it with the garden mask colour and picks a random
 * sprite, a random speed and a random sway phase, then starts a coroutine that fades alpha from 1
 * to 0 over lifeTime seconds and destroys the object. Each Update moves it along moveDirection and
 * adds a sine-shaped sideways drift.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cloud : MonoBehaviour
{
    public List<Sprite> cloudSprites;
    
    public float minSpeed = 0.5f;     // 最小移动速度
    public float maxSpeed = 2f;     // 最大移动速度
    public float lifeTime = 5f;    // 云朵生命周期（秒）
    public Vector2 moveDirection = new Vector2(0f, 1f); // 移动方向（默认向上）

    [Header("左右晃动设置")]
    public float swayAmount = 2f;   // 左右晃动幅度（米）
    public float swaySpeed = 1f;    // 左右晃动频率
    
    private SpriteRenderer _spriteRenderer;    // 云朵的SpriteRenderer
    private float _moveSpeed;      // 实际移动速度
    private float _randomOffset;    // 随机偏移，确保每朵云有不同的晃动起点

    void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        // Garden.Instance must already exist when the cloud is created.
        _spriteRenderer.color = Garden.Instance.gardenMaskColor;
        if (cloudSprites != null && cloudSprites.Count > 0)
        {
            _spriteRenderer.sprite = cloudSprites[Random.Range(0,cloudSprites.Count)];
        }
        // The phase covers one full sine period, so clouds spawned on the same frame still sway
        // out of step.
        _randomOffset = Random.Range(0f, 2f * Mathf.PI);
        
        InitializeCloud();
    }

    private void InitializeCloud()
    {
        // 设置随机速度
        _moveSpeed = Random.Range(minSpeed, maxSpeed);
        
        // 开始移动并自动销毁
        StartFloating();
    }

    void Update()
    {
        // 1. 向上移动
        Vector3 targetPos = transform.position + (Vector3)moveDirection * (_moveSpeed * Time.deltaTime);
        
        // 2. 添加左右晃动（使用正弦函数）
        float swayOffset = Mathf.Sin((Time.time + _randomOffset) * swaySpeed) * swayAmount * Time.deltaTime;
        // The sway is scaled by deltaTime, so it is a sideways speed rather than a position: with
        // swayAmount 2 and swaySpeed 1 the drift peaks at 2 units per second and reverses every π
        // seconds.
        targetPos.x += swayOffset;
        
        // 3. 应用移动
        transform.position = targetPos;
    }

    void StartFloating()
    {
        // 启动淡出协程
        StartCoroutine(FadeOutCoroutine());
    }

    IEnumerator FadeOutCoroutine()
    {
        float timer = 0f;

        // 淡出阶段
        while (timer < lifeTime)
        {
            timer += Time.deltaTime;
            
            // 计算淡出进度 (0 = 完全不透明, 1 = 完全透明)
            float outT = timer / lifeTime;
            // Example: with lifeTime 5 and timer 2.5, alpha is 0.5. When lifeTime is 0 the loop
            // never runs and the cloud is destroyed at once.
            float currentAlpha = Mathf.Lerp(1f, 0f, outT);
            
            // Only alpha changes, so the tint set in Awake keeps its RGB.
            Color c = _spriteRenderer.color;
            c.a = currentAlpha;
            _spriteRenderer.color = c;

            yield return null;
        }

        // 完全透明后销毁对象
        Destroy(gameObject);
    }


}
