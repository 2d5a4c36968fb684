/*
 * Clicking this object fires the animator's triggerCam trigger unless the pointer is over UI;
 * ScreenShot asks SteamManager for a full-screen screenshot.
 */
using UnityEngine;

public class OrnamentCamera : MonoBehaviour
{
    private Animator _animator;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }
    
    private void OnMouseDown()
    {
        // Clicks that land on UI are ignored.
        if(MonoSingleton<GameManager>.Instance.cameraController.gameObjectCheck.isPointerOverUI)
        {
            return;
        }

        _animator.SetTrigger("triggerCam");
    }

    public void ScreenShot()
    {
        SteamManager.Instance.TakeFullScreenScreenshot();
    }
}
