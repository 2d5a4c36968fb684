/*
 * Keeps a singleton grab icon that tracks the mouse while isShowing is true and is parked at
 * disablePosition when hidden. ApplyShakeEffect jitters the inner frame with a strength scaled by
 * a progress value.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconTip : MonoSingleton<IconTip>
{
    #region 显示属性

    public Image grabProcess;

    [SerializeField]
    private Transform grabIconFrame;

    /// <summary>
    /// 摇动云朵抖动效果的最大偏移量（像素）
    /// </summary>
    [SerializeField]
    private float maxShakeIntensity;

    /// <summary>
    /// 摇动云朵抖动效果的频率
    /// </summary>
    [SerializeField]
    private float shakeFrequency;

    [SerializeField]
    private Vector3 mouseOffset;

    [SerializeField]
    private Vector3 disablePosition;

    public bool isShowing;

    #endregion

    protected override void Awake()
    {
        base.Awake();

        HideGrabArrow();
    }

    private void Update()
    {
        if (!isShowing)
        {
            return;
        }

        // 让抓取箭头跟随鼠标指针，带有label偏移量
        transform.position = Input.mousePosition + mouseOffset;
    }

    /// <summary>
    /// Offsets grabIconFrame by smooth Perlin noise: each axis maps noise of about 0 to 1 onto
    /// about -1 to 1, then multiplies by maxShakeIntensity * progress. With intensity 10 and
    /// progress 0.5, the frame wanders within roughly ±5 pixels.
    /// </summary>
    public void ApplyShakeEffect(float progress)
    {
        // 计算当前抖动幅度
        float currentShakeIntensity = maxShakeIntensity * progress;

        // 使用 Perlin 噪声生成平滑的摇动偏移
        float timeFactor = Time.time * shakeFrequency;
        float shakeX =
            (Mathf.PerlinNoise(timeFactor, 0f) - 0.5f) * 2f * currentShakeIntensity;
        float shakeY =
            (Mathf.PerlinNoise(0f, timeFactor) - 0.5f) * 2f * currentShakeIntensity;

        // 将摇动偏移量应用到 grabIconFrame 的 localPosition
        grabIconFrame.localPosition = new Vector3(shakeX, shakeY, 0f);
    }

    public void HideGrabArrow()
    {
        isShowing = false;
        //将物体设定为不可见
        transform.position = disablePosition;
    }
}
