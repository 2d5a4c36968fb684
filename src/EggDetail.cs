/*
 * Drives an egg-purchase panel from a LongPressButton. While the button is held, the egg image
 * shakes with Perlin-noise offsets that grow with the press progress, and a fill image tracks that
 * progress. When a press starts, the egg is reset and shown, the mushroom name is cleared, the
 * light and star animators restart, hold audio begins and the price text moves down; on release,
 * the fill and the price position are reset and the audio stops. SetImage loads the egg sprite and
 * records the rest position the shake is offset from, and SetMushroomImage shows the result while
 * fading the egg out. The six listeners added in OnEnable are removed in OnDisable.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EggDetail : MonoBehaviour {
    public Button get1EggButton;
    public LongPressButton get1EggLongPressButton;
    public Image get1EggFillImage;
    public Button get10EggButton;

    public Image currentEggImage;
    public Image currentMushroomImage;

    public Animator openLightAnimator;
    public Animator openStarsAnimator;
    public Animator openLeafAnimator;
    public TextMeshProUGUI priceText;
    public Vector2 defaultPriceTextPos;
    public Vector2 pressedPriceTextPos;

    public TextMeshProUGUI mushroomNameText;
    public TextMeshProUGUI normalChangeText;
    public TextMeshProUGUI rarityChangeText;
    public TextMeshProUGUI epicChangeText;
    public TextMeshProUGUI legendaryChangeText;
    public TextMeshProUGUI dlcChangeText;
    
    private readonly Vector2 _eggPos = new Vector2(0,11);
    
    private readonly Vector2 _mushroomPos = Vector2.zero;
    
    // 参数控制
    [SerializeField] private float maxShakeIntensity;      // 最大抖动强度
    [SerializeField] private float shakeFrequency;        // 抖动频率
    
    /// <summary>
    /// Set by SetImage; ApplyShakeEffect offsets from it, so SetImage must run before the first
    /// long press.
    /// </summary>
    private Vector3 originalPosition;         // 原始位置
    
    public static readonly int Click = Animator.StringToHash("click");

    /// <summary>
    /// Cleared by EggImageColorWhite and SetImage to stop a running EggImageFadeOut on its next
    /// frame.
    /// </summary>
    private bool _isFadingOut;

    private void OnEnable() {
        get1EggLongPressButton.onLongPress.AddListener(ApplyShakeEffect);
        get1EggLongPressButton.onLongPress.AddListener(OnPressLongButton);
        get1EggLongPressButton.onLongPressStart.AddListener(EggImageColorWhite);
        get1EggLongPressButton.onLongPressStart.AddListener(BuyAudioStart);
        get1EggLongPressButton.onLongPressEnd.AddListener(OnPressUp);
        get1EggLongPressButton.onLongPressEnd.AddListener(BuyStopAudio);
    }

    private void BuyAudioStart()
    {
        MonoSingleton<AudioManager>.Instance.StartHoldSFX("HoldBuyEggButton");
    }

    private void BuyStopAudio()
    {
        MonoSingleton<AudioManager>.Instance.StopHoldSFX("HoldBuyEggButton");
    }

    private void EggImageColorWhite() {
        _isFadingOut = false;
        currentEggImage.color = Color.white;
        mushroomNameText.text = "";
        openLightAnimator.SetTrigger(Click);
        openStarsAnimator.Play("Default");
        priceText.rectTransform.anchoredPosition = pressedPriceTextPos;
    }

    private void ApplyShakeEffect(float progress) {
        // 根据进度计算当前抖动强度
        float currentShakeIntensity = maxShakeIntensity * progress;
        
        // 生成随机抖动偏移
        float shakeTime = Time.time * shakeFrequency;
        // PerlinNoise returns values near 0..1, so subtracting 0.5 and doubling gives roughly
        // -1..1; at progress 0.5 with maxShakeIntensity 10 the offset stays within ±5. Sampling x
        // and y along different axes keeps the two offsets independent.
        float shakeX = (Mathf.PerlinNoise(shakeTime, 0) - 0.5f) * 2f * currentShakeIntensity;
        float shakeY = (Mathf.PerlinNoise(0, shakeTime) - 0.5f) * 2f * currentShakeIntensity;
        
        // 应用抖动到图片位置
        currentEggImage.transform.localPosition = originalPosition + new Vector3(shakeX, shakeY, 0);
    }

    private void OnPressLongButton(float progress) {
        // The 0.1 bias shows a small part of the fill as soon as progress starts at 0.
        get1EggFillImage.fillAmount = progress + 0.1f;
    }

    private void OnPressUp() {
        get1EggFillImage.fillAmount = 0f;
        priceText.rectTransform.anchoredPosition = defaultPriceTextPos;
    }

    public void SetImage(Sprite sprite) {
        _isFadingOut = false;
        currentEggImage.color = Color.white;
        currentEggImage.sprite = sprite;
        // sprite.pivot is given in pixels, so dividing by the rect size makes it normalized: a
        // pivot of (50, 20) in a 100×80 rect becomes (0.5, 0.25).
        Vector2 pivotPosition = new Vector2(
            sprite.pivot.x / sprite.rect.size.x, // 中心x值/大小
            sprite.pivot.y / sprite.rect.size.y  // 中心y值/大小
        );
        currentEggImage.rectTransform.pivot = pivotPosition;
        currentEggImage.SetNativeSize();
        currentEggImage.rectTransform.anchoredPosition = _eggPos;
        // 记录原始位置
        originalPosition = currentEggImage.transform.localPosition;
    }

    public void SetMushroomImage(Sprite sprite) {
        currentMushroomImage.sprite = sprite;
        // The coroutine starts before SetNativeSize, but its first color change happens in the
        // same frame, before the first yield.
        StartCoroutine(EggImageFadeOut(2f));
        currentMushroomImage.SetNativeSize();
    }

    private IEnumerator EggImageFadeOut(float duration) {
        _isFadingOut = true;
        float elapsedTime = 0f;

        while (elapsedTime < duration) {
            if (!_isFadingOut) {
                yield break;
            }
            elapsedTime += Time.deltaTime;
            // Each step blends from the already faded color rather than the start color, so the
            // fade speeds up and reaches fully clear once elapsedTime equals duration.
            currentEggImage.color = Color.Lerp(currentEggImage.color, Color.clear, elapsedTime / duration);
            yield return null;
        }
    }

    private void OnDisable() {
        get1EggLongPressButton.onLongPress.RemoveListener(ApplyShakeEffect);
        get1EggLongPressButton.onLongPress.RemoveListener(OnPressLongButton);
        get1EggLongPressButton.onLongPressStart.RemoveListener(EggImageColorWhite);
        get1EggLongPressButton.onLongPressStart.RemoveListener(BuyAudioStart);
        get1EggLongPressButton.onLongPressEnd.RemoveListener(OnPressUp);
        get1EggLongPressButton.onLongPressEnd.RemoveListener(BuyStopAudio);
    }
}
