/*
 * Each click that is not over UI swaps the machine's sprite and plays the matching sound. _isClose
 * starts false, so the first click shows the closed sprite.
 */
using UnityEngine;

public class OrnamentWashMachine : MonoBehaviour
{
    private bool _isClose;
    public SpriteRenderer ornamentSprite;
    public Sprite openSprite;
    public Sprite closedSprite;

    private void OnMouseDown()
    {
        if (GameManager.Instance.cameraController.gameObjectCheck.isPointerOverUI) return;

        if (_isClose)
        {
            ornamentSprite.sprite = openSprite;
            _isClose = false;
            AudioManager.Instance.PlaySFX("WashMachineOpen");
        }
        else
        {
            ornamentSprite.sprite = closedSprite;
            _isClose = true;
            AudioManager.Instance.PlaySFX("WashMachineClose");
        }
    }
}
