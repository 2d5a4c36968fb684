/*
 * A clickable TV ornament that toggles between open and closed with an animation, and lights its
 * Light2D only while it is open and the garden is at night. Clicks flip the open state. Two Garden
 * time events relight or darken an open TV as time changes: OnChangeTimeFinished can switch the
 * light on, and OnChangeTime can switch it off. The handlers are unsubscribed when the object is
 * destroyed.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class OrnamentTV : MonoBehaviour
{
    private Animator _animator;
    private bool _isOpen;
    [SerializeField] private Light2D _light2D;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    private void Start()
    {
        if (MonoSingleton<Garden>.Instance.IsAtNight())
        {
            TurnOnLight(true);
        }
        MonoSingleton<Garden>.Instance.OnChangeTimeFinished += TurnOnLight;
        MonoSingleton<Garden>.Instance.OnChangeTime += TurnOffLight;
    }

    private void OnMouseDown()
    {
        // Clicks that land on UI are ignored, so they don't also toggle the TV.
        if (MonoSingleton<GameManager>.Instance.cameraController.gameObjectCheck.isPointerOverUI)
        {
            return;
        }

        if (_isOpen)
        {
            _isOpen = false;
            _animator.SetBool("isOpen", _isOpen);
            // Closing always switches the light off, whatever the time.
            _light2D.enabled = false;
        }
        else
        {
            _isOpen = true;
            _animator.SetBool("isOpen", _isOpen);
            // Opening lights the TV only if it is currently night.
            TurnOnLight(MonoSingleton<Garden>.Instance.IsAtNight());
        }
    }

    private void TurnOnLight(bool isNight)
    {
        // The light turns on only when both the time is night and the TV is open. For example,
        // isNight true with a closed TV returns here.
        if (!isNight || !_isOpen)
        {
            return;
        }
        _light2D.enabled = true;
    }

    private void TurnOffLight(bool isNight)
    {
        // Acts only when the new time is day and the TV is open; a night value never switches the
        // light off.
        if (isNight || !_isOpen)
        {
            return;
        }
        _light2D.enabled = false;
    }

    private void OnDestroy()
    {
        // Skips unsubscribing when no Garden instance exists.
        if (!MonoSingleton<Garden>.HasInstance) return;
        MonoSingleton<Garden>.Instance.OnChangeTimeFinished -= TurnOnLight;
        MonoSingleton<Garden>.Instance.OnChangeTime -= TurnOffLight;
    }
}
