/*
 * Drives a mushroom sprite's shader effects through its own material copy. Each click raises a
 * shake strength that Update fades linearly, and a press strength is eased back to zero along a
 * curve by a coroutine. Shine colour, shine and mud textures and their alphas are set directly.
 * CanInteract compares a click time with _lastInteractTime, and OnRecycle stops running coroutines
 * and zeroes the press value.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class MushroomInteract : MonoBehaviour
{
    /// <summary>
    /// 孢子蘑菇交互组件类
    /// </summary>
    private static readonly int PressStrength = Shader.PropertyToID("_PressStrength");
    private static readonly int ShakeStrength = Shader.PropertyToID("_ShakeStrength");
    private static readonly int ShineColor = Shader.PropertyToID("_ShineColor");

    private static readonly int ShineTexture = Shader.PropertyToID("_ShineTexture");
    private static readonly int ShineTextureAlpha = Shader.PropertyToID("_ShineTextureAlpha");

    private static readonly int MudTexture = Shader.PropertyToID("_MudTexture");
    private static readonly int MudTextureAlpha = Shader.PropertyToID("_MudTextureAlpha");

    /// <summary>
    /// Must be set in the inspector: every shader write goes through the material taken from it in
    /// Awake.
    /// </summary>
    [SerializeField] private SpriteRenderer spriteRenderer;
    private MaterialPropertyBlock _propertyBlock; //用来加背光的
    /// <summary>
    /// Per-renderer copy taken from spriteRenderer.material, so changes affect only this mushroom;
    /// it stays null when spriteRenderer is missing.
    /// </summary>
    private Material _materialInstance;

    #region 震动参数

    public float shakeDuration = 0.6f;
    public float maxShakeStrength = 2f;
    public float strengthPerClick = 0.3f;

    #endregion


    #region 压下与变色参数

    public float maxPressStrength = 1f;

    [ColorUsage(true, true)]
    // 如果你也使用HDR背光颜色，请保留此属性
    public Color shiningColor;

    public bool isCoinShining;
    public UnityEngine.Events.UnityAction OnInteract;
    /// <summary>
    /// Read by CanInteract but never written in this class, so whatever accepts a click has to
    /// record its time here.
    /// </summary>
    public float _lastInteractTime;
    public float interactInterval;

    #endregion

    /// <summary>
    /// Shake value kept between 0 and maxShakeStrength and mirrored into the shader's
    /// _ShakeStrength.
    /// </summary>
    private float _currentStrength;
    private float _currentPressStrength;

    #region 修改为支持自定义曲线

    public AnimationCurve bounceCurve; //用来给蘑菇添加压下动画的
    public float bounceDuration = 0.8f;
    private Coroutine _bounceCoroutine;

    #endregion

    private void Awake()
    {
        if (spriteRenderer != null)
        {
            _propertyBlock = new MaterialPropertyBlock();
            _materialInstance = spriteRenderer.material;
            //获取实例化的材质

            _materialInstance.SetFloat(ShakeStrength, 0);
            _materialInstance.SetFloat(PressStrength, 0);
        }
        else
        {
            Debug.LogError("SpriteRenderer not found on this object!", this);
        }
    }

    // The renderer's own material copy goes with the mushroom.
    private void OnDestroy()
    {
        Destroy(_materialInstance);
    }

    private void Update()
    {
        if (_currentStrength > 0)
        {
            // Linear fade of 1/shakeDuration per second: with 0.6 s that is about 1.67 per second,
            // so a strength of 0.21 is gone in about 0.13 s.
            var decayPerSecond = 1.0f / shakeDuration;
            _currentStrength -= decayPerSecond * Time.deltaTime;


            // Clamped so the last frame of the fade can't push a negative value into the shader.
            _currentStrength = Mathf.Max(0, _currentStrength);


            _materialInstance.SetFloat(ShakeStrength, _currentStrength);
        }
    }

    /// <summary>
    /// 检查是否能够互动的方法
    /// </summary>
    /// <param name="currentClickTime">当前点击时间</param>
    /// <returns>bool 是否能互动</returns>
    public bool CanInteract(float currentClickTime)
    {
        var timeSinceLastClick = currentClickTime - _lastInteractTime;

        // With interactInterval 0.5 and the last interaction at 10.0, a click at 10.4 gives 0.4
        // and is refused, while one at 10.5 is accepted.
        return timeSinceLastClick >= interactInterval;
    }


    public void AddShakeStrength()
    {
        // First adds one click's worth, capped at maxShakeStrength: 1.9 + 0.3 becomes 2, not 2.2.
        _currentStrength = Mathf.Min(maxShakeStrength, _currentStrength + strengthPerClick);
        // The random pull-down keeps 30% to 70% of the strength, so it stays positive and Update
        // decays it, e.g. 0 + 0.3 gives a range of 0.09 to 0.21.
        _currentStrength = Random.Range(_currentStrength * 0.3f, _currentStrength * 0.7f);
        // Set the shader parameter on the instanced material
        _materialInstance.SetFloat(ShakeStrength, _currentStrength);
    }


    #region 孢子蘑菇压下效果

    // Coroutine to handle the bounce-back-to-zero animation
    private IEnumerator PlayBounceEffect()
    {
        var elapsedTime = 0f;
        //得到起始位置用于之后归0；
        var startStrength = _currentPressStrength;

        while (elapsedTime < bounceDuration)
        {
            // Time is added before sampling, so the first frame already reads the curve a little
            // past 0 and the last can read past 1; the lines after the loop then force exactly 0.
            elapsedTime += Time.deltaTime;
            // With bounceDuration 0.8, at 0.4 s the value written is startStrength times the curve
            // at 0.5.
            var durationPercentage = elapsedTime / bounceDuration;
            //从高往低走曲线，由于startStrength是1 之前无论是谁归0都应该按照正确时间来
            _currentPressStrength = startStrength * bounceCurve.Evaluate(durationPercentage);
            _materialInstance.SetFloat(PressStrength, _currentPressStrength);
            yield return null; //等待一帧
        }

        _currentPressStrength = 0; //通过上面的曲线归0
        _materialInstance.SetFloat(PressStrength, 0);
    }

    public void TriggerPressEffect()
    {
        _currentPressStrength = maxPressStrength; //设置最大值 然后由协程进行归0
        // A bounce still running is stopped first, so only the new one writes PressStrength.
        if (_bounceCoroutine != null) StopCoroutine(_bounceCoroutine);
        _bounceCoroutine = StartCoroutine(PlayBounceEffect());
    }

    #endregion

    #region 一些简单的蘑菇高光触发函数和颜色设置

    public void SetBloomColor(Color color)
    {
        // Only stores the colour; it reaches the shader on the next MushroomBloom call.
        shiningColor = color;
    }

    /// <summary>
    /// 触发radioactive元素菇的发光
    /// </summary>
    public void MushroomBloom()
    {
        _materialInstance.SetColor(ShineColor, shiningColor);
    }

    /// <summary>
    /// 关闭radioactive元素菇的发光
    /// </summary>
    public void MushInvisibleShining()
    {
        // Writes fully transparent black as the shine colour while keeping shiningColor for a
        // later MushroomBloom.
        _materialInstance.SetColor(ShineColor, Color.clear);
    }

    /// <summary>
    /// 设置鼠标点击蘑菇之后的mask光效图层颜色
    /// </summary>
    /// <param name="color"></param>
    public void SetMaskColor(Color color)
    {
        spriteRenderer.color = color;
    }

    #endregion


    #region 专辑的高光背景图和泥土图

    /// <summary>
    /// 设置蘑菇特殊高光背景图
    /// </summary>
    public void SetBloomTexture(Texture2D texture)
    {
        _materialInstance.SetTexture(ShineTexture, texture);
    }

    /// <summary>
    /// 设置专辑高光蒙版的透明度
    /// </summary>
    /// <param name="alpha"></param>
    public void SetBloomTextureAlpha(float alpha)
    {
        _materialInstance.SetFloat(ShineTextureAlpha, alpha);
    }

    /// <summary>
    /// 设置蘑菇特殊泥土图
    /// </summary>
    public void SetMudTexture(Texture2D texture)
    {
        _materialInstance.SetTexture(MudTexture, texture);
    }

    /// <summary>
    /// 显示土的蒙版层
    /// </summary>
    public void ShowMud() => _materialInstance.SetFloat(MudTextureAlpha, 1);

    /// <summary>
    /// 隐藏土的蒙版层
    /// </summary>
    public void HideMud() => _materialInstance.SetFloat(MudTextureAlpha, 0);

    #endregion

    // 回收时的状态重置方法
    public void OnRecycle()
    {
        // 停止所有协程（如PlayBounceEffect）
        StopAllCoroutines();
        // 重置压下强度为0（确保蘑菇初始无压下效果）
        _materialInstance.SetFloat(PressStrength, 0);
    }
}
