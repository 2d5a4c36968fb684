/*
 * Each click cycles the tent through closed, warm light and cold light, setting the sprite, light
 * colour and sound at each step. The Light2D itself is lit only at night. A click enables it only
 * if the garden is already at night. The start of a change to day disables it, and a finished
 * change to night re-enables it unless the tent is closed.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class OrnamentTent : MonoBehaviour
{
    private enum TentLightType
    {
        Close,
        WarmLight,
        ColdLight
    }

    private SpriteRenderer _spriteRenderer;
    public Sprite warmLightSprite;
    public Sprite coldLightSprite;
    public Sprite closeLightSprite;

    public Color warmLightColor;
    public Color coldLightColor;

    public Light2D tentLight;


    /// <summary>
    /// Defaults to Close, the first enum member, so the first click moves to the warm light.
    /// </summary>
    private TentLightType lightType;

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        MonoSingleton<Garden>.Instance.OnChangeTime += CloseLight;
        MonoSingleton<Garden>.Instance.OnChangeTimeFinished += OnAtNight;
    }

    private void OnMouseDown()
    {
        if (GameManager.Instance.cameraController.gameObjectCheck.isPointerOverUI) return;

        switch (lightType)
        {
            case TentLightType.Close:
                OpenLight();
                tentLight.color = warmLightColor;
                lightType = TentLightType.WarmLight;
                _spriteRenderer.sprite = warmLightSprite;
                AudioManager.Instance.PlaySFX("TentOpen");
                break;

            case TentLightType.WarmLight:
                // The colour is set even when OpenLight leaves the light disabled in daytime, so
                // it is already correct when night re-enables it.
                OpenLight();
                tentLight.color = coldLightColor;
                lightType = TentLightType.ColdLight;
                _spriteRenderer.sprite = coldLightSprite;
                AudioManager.Instance.PlaySFX("TentOpen");
                break;

            case TentLightType.ColdLight:
                tentLight.enabled = false;
                lightType = TentLightType.Close;
                _spriteRenderer.sprite = closeLightSprite;
                AudioManager.Instance.PlaySFX("TentClose");
                break;
        }
    }

    private void OpenLight()
    {
        if (MonoSingleton<Garden>.Instance.IsAtNight()) tentLight.enabled = true;
    }

    /// <summary>
    /// Runs at the start of a time change. Going to day disables the light but keeps lightType,
    /// which lets OnAtNight restore it later.
    /// </summary>
    private void CloseLight(bool isNight)
    {
        if (!isNight)
            tentLight.enabled = false;
    }

    private void OnAtNight(bool isNight)
    {
        // A closed tent stays dark at night; any other state lights up with whatever colour was
        // last set.
        if (isNight && lightType != TentLightType.Close)
            tentLight.enabled = true;
    }

    private void OnDestroy()
    {
        //退出场景时，MonoSingleton<Garden>.Instance会变成null
        if (MonoSingleton<Garden>.Instance == null)
            return;

        MonoSingleton<Garden>.Instance.OnChangeTime -= CloseLight;
        MonoSingleton<Garden>.Instance.OnChangeTimeFinished -= OnAtNight;
    }
}
