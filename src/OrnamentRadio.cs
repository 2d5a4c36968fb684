/*
 * Click toggle for a radio. Switching it on starts the looping noise sound with a 2.5 second fade,
 * shows the open sprite and enables the light; switching it off reverses all three.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.Serialization;

public class OrnamentRadio : MonoBehaviour
{
    private bool _isOpenRadio;
    public Sprite radio_Open;
    public Sprite radio_Close;
    public Light2D light2D;


    /// <summary>
    /// Taken from this object in Awake, so a SpriteRenderer must sit on the same GameObject.
    /// </summary>
    private SpriteRenderer _renderer;

    private void Awake()
    {
        _renderer = GetComponent<SpriteRenderer>();
    }

    private void OnMouseDown()
    {
        if (GameManager.Instance.cameraController.gameObjectCheck.isPointerOverUI) return;

        if (!_isOpenRadio)
        {
            AudioManager.Instance.StartFadeLoopSFX("RadioNoise", 2.5f);
            _renderer.sprite = radio_Open;
            light2D.enabled = true;
            _isOpenRadio = true;
        }
        else
        {
            AudioManager.Instance.StopFadeLoopSFX("RadioNoise", 0.01f);
            _renderer.sprite = radio_Close;
            light2D.enabled = false;
            _isOpenRadio = false;
        }
    }

    private void OnDestroy()
    {
        // Stops the noise loop only if the radio was left on, and only while an audio manager
        // instance exists.
        if (AudioManager.Instance == null || !_isOpenRadio)
            return;

        AudioManager.Instance.StopFadeLoopSFX("RadioNoise", 0.01f);
    }
}
