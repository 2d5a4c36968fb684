/*
 * Each click outside UI swaps the mailbox between its open and closed sprites and plays the
 * matching sound; it starts closed.
 */
using UnityEngine;

public class OrnamentBoxMail : MonoBehaviour
{
    private SpriteRenderer _ornamentBoxMailSpriteRenderer;
    public Sprite openSprite;
    public Sprite closedSprite;
    private bool _isClose = true;

    private void Awake()
    {
        _ornamentBoxMailSpriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void OnMouseDown()
    {
        if(GameManager.Instance.cameraController.gameObjectCheck.isPointerOverUI)
            return;
        if (_isClose)
        {
            _ornamentBoxMailSpriteRenderer.sprite = openSprite;
            _isClose = false;
            AudioManager.Instance.PlaySFX("WashMachineOpen", false, null);
        }
        else
        {
            _ornamentBoxMailSpriteRenderer.sprite = closedSprite;
            _isClose = true;
            AudioManager.Instance.PlaySFX("WashMachineClose", false, null);
        }
    }
}
