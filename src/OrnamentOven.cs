/*
 * Each click that is not over UI swaps the oven sprite and plays the matching sound. isClose
 * starts false, so the first click shows the closed sprite.
 */
using UnityEngine;

public class OrnamentOven : MonoBehaviour
{
    private bool isClose;
    public SpriteRenderer ovenSpriteRenderer;
    public Sprite openSprite;
    public Sprite closeSprite;

    private void OnMouseDown()
    {
        if (GameManager.Instance.cameraController.gameObjectCheck.isPointerOverUI) return;

        if (isClose)
        {
            ovenSpriteRenderer.sprite = openSprite;
            isClose = false;
            AudioManager.Instance.PlaySFX("OvenOpen");
        }
        else
        {
            ovenSpriteRenderer.sprite = closeSprite;
            isClose = true;
            AudioManager.Instance.PlaySFX("OvenClose");
        }
    }
}
