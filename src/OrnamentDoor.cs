/*
 * Cycles a door through closed, half-open and open on each click outside UI, setting the matching
 * sprite and playing the matching sound effect.
 */
using UnityEngine;

public class OrnamentDoor : MonoBehaviour
{
    /// <summary>
    /// Starts at 0, closed, so the first click moves to 1, half-open.
    /// </summary>
    private int doorIndex;
    private SpriteRenderer spriteRenderer;
    
    [SerializeField] private Sprite closedSprite;
    [SerializeField] private Sprite halfOpenedSprite;
    [SerializeField] private Sprite openedSprite;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void OnMouseDown()
    {
        if(MonoSingleton<GameManager>.Instance.cameraController.gameObjectCheck.isPointerOverUI)
        {
            return;
        }
        
        // Wraps after 2: clicks step 0 to 1, 1 to 2, then 2 back to 0, which plays DoorClose.
        doorIndex++;
        
        if (doorIndex > 2)
        {
            doorIndex = 0;
        }

        SetSpriteByIndex(doorIndex);
    }
    
    /// <summary>
    /// Indexes outside 0 to 2 change nothing, so these cases must match the wrap limit in
    /// OnMouseDown.
    /// </summary>
    private void SetSpriteByIndex(int index)
    {
        switch (index)
        {
            case 0:
                spriteRenderer.sprite = closedSprite;
                MonoSingleton<AudioManager>.Instance.PlaySFX("DoorClose");
                break;
            case 1:
                spriteRenderer.sprite = halfOpenedSprite;
                MonoSingleton<AudioManager>.Instance.PlaySFX("DoorHalfOpen");
                break;
            case 2:
                spriteRenderer.sprite = openedSprite;
                MonoSingleton<AudioManager>.Instance.PlaySFX("DoorFullOpen");
                break;
        }
    }
}
