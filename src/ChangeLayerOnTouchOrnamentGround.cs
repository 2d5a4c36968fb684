/*
 * Moves any sprite-rendered object entering this 2D trigger to a sorting layer derived from the
 * ornament's layer, and resets it to "Default" on exit.
 */
using UnityEngine;

public class ChangeLayerOnTouchOrnamentGround : MonoBehaviour
{
    public SpriteRenderer ornamentSpriteRenderer;

    private void OnTriggerEnter2D(Collider2D other)
    {
        var otherRenderer = other.GetComponent<SpriteRenderer>();
        if(otherRenderer == null)
        {
            return;
        }
        // GameManager picks the layer from the ornament's current sorting layer with an offset of
        // 1.
        otherRenderer.sortingLayerID = MonoSingleton<GameManager>.Instance.FindBackSortingLayerID(ornamentSpriteRenderer.sortingLayerID, 1);
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        var otherRenderer = other.GetComponent<SpriteRenderer>();
        if(otherRenderer == null)
        {
            return;
        }
        // Exit sets "Default", not the layer the object had before entering.
        otherRenderer.sortingLayerID = SortingLayer.NameToID("Default");
    }
}
