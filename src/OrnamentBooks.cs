/*
 * Toggles a book lamp on click through an Animator bool. The Light2D is only enabled at night.
 * Garden time events turn it off when day begins and back on after night arrives if the lamp is
 * toggled on. Turning it off by click is left to an animation event.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class OrnamentBooks : MonoBehaviour
{
    [SerializeField] private Light2D _light;
    private Animator booksAnimator;
    private bool _isLight = false;
    private void Awake()
    {
        booksAnimator = GetComponent<Animator>();
        Garden.Instance.OnChangeTime += CloseLight;
        Garden.Instance.OnChangeTimeFinished += OnAtNight;
    }

    private void OnMouseDown()
    {
        if(GameManager.Instance.cameraController.gameObjectCheck.isPointerOverUI)
            return;
        _isLight = !_isLight;
        if (_isLight)
        {
            OpenLight();
        }
        booksAnimator.SetBool("isLight", _isLight);
        
  
    }

    void OpenLight()
    {
        if(Garden.Instance.IsAtNight())
            _light.enabled = true;
        
    }

    void CloseLight(bool isNight)
    {
        // Only the switch to day turns the light off; the lamp's toggle state stays as it is.
        if (!isNight)
            _light.enabled = false;
    }

    #region Animator

    public void CloseLightOnAnimEvent()
    {
        _light.enabled = false;
    }

    #endregion

    private void OnAtNight(bool isNight)
    {
        if (isNight && _isLight)
            _light.enabled = true;
    }
    
    private void OnDestroy()
    {
        // When the garden singleton is already gone, there is nothing to unsubscribe from.
        if (Garden.Instance == null)
        {
            return;
        }
        Garden.Instance.OnChangeTime -= CloseLight;
        Garden.Instance.OnChangeTimeFinished -= OnAtNight;
    }
}
