/*
 * Switches a car's headlights on click and keeps the two Light2D lights matched to the Garden's
 * day and night. The sprite shows the switch state at once, but the lights shine only while
 * switched on and at night. Garden events are subscribed in OnEnable and removed in OnDisable. The
 * lights go out when a change to day starts and come back on when a change to night finishes.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class OrnamentCar : MonoBehaviour
{
    private SpriteRenderer _spriteRenderer;
    
    [SerializeField] private Sprite openLightSprite;
    [SerializeField] private Sprite closeLightSprite;
    [SerializeField] private Light2D leftLight;
    [SerializeField] private Light2D rightLight;

    /// <summary>
    /// True while the headlights are switched on, even by day when the lights themselves stay dark.
    /// </summary>
    private bool isOpening;
    
    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void OnEnable()
    {
        MonoSingleton<Garden>.Instance.OnChangeTimeFinished += OnTimeChange;
        MonoSingleton<Garden>.Instance.OnChangeTime += OnTurnDayStart;
    }
    /// <summary>
    /// Called as a time change starts: switching to day turns lit headlights off without changing
    /// the sprite or isOpening.
    /// </summary>
    private void OnTurnDayStart(bool isNight)
    {
        if (isOpening && !isNight)
        {
            leftLight.enabled = false;
            rightLight.enabled = false;
        }
    }

    private void OnDisable()
    {
        if (MonoSingleton<Garden>.Instance != null)
        {
            MonoSingleton<Garden>.Instance.OnChangeTime -= OnTurnDayStart;
            MonoSingleton<Garden>.Instance.OnChangeTimeFinished -= OnTimeChange;
        }
    }

    private void OnMouseDown()
    {
        if (MonoSingleton<GameManager>.Instance.cameraController.gameObjectCheck.isPointerOverUI)
        {
            return;
        }

        if (isOpening) // close
        {
            _spriteRenderer.sprite = closeLightSprite;
            leftLight.enabled = false;
            rightLight.enabled = false;
            isOpening = false;
            return;
        }
        
        _spriteRenderer.sprite = openLightSprite;
        
        // By day only the sprite changes; OnTimeChange lights them once night arrives.
        if (MonoSingleton<Garden>.Instance.IsAtNight())
        {
             leftLight.enabled = true;
             rightLight.enabled = true;
        }

        isOpening = true;
    }
    
    /// <summary>
    /// Called when a time change finishes: at night, switched-on headlights are lit.
    /// </summary>
    private void OnTimeChange(bool isNight)
    {
        if (isOpening & isNight)
        {
            leftLight.enabled = true;
            rightLight.enabled = true;
        }
    }
    
}
