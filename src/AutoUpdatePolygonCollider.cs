using UnityEngine;

/// <summary>
/// Fits this object's PolygonCollider2D to the box of the sprite now shown by spriteRenderer, so
/// clicks and the status bar height follow a mushroom as it changes growth stage.
/// </summary>
[RequireComponent(typeof(PolygonCollider2D))]
public class AutoUpdatePolygonCollider : MonoBehaviour
{
    [SerializeField] private SpriteRenderer spriteRenderer;
    private PolygonCollider2D _polygonCollider;

    private void Awake()
    {
        _polygonCollider = GetComponent<PolygonCollider2D>();
    }

    public void UpdateColliderToMatchSprite()
    {
        // Without a sprite the collider keeps its last outline.
        if (spriteRenderer.sprite == null) return;

        Bounds bounds = spriteRenderer.sprite.bounds;
        Vector2[] corners =
        {
            new Vector2(bounds.min.x, bounds.min.y), new Vector2(bounds.max.x, bounds.min.y),
            new Vector2(bounds.max.x, bounds.max.y), new Vector2(bounds.min.x, bounds.max.y)
        };

        // The corners are in the sprite renderer's space, which may be a child moved or scaled
        // below this object.
        for (int i = 0; i < corners.Length; i++)
        {
            corners[i] = transform.InverseTransformPoint(spriteRenderer.transform.TransformPoint(corners[i]));
        }

        _polygonCollider.points = corners;
    }

    /// <summary>
    /// The top of the collider outline in this object's local space.
    /// </summary>
    public float GetHighestYLocal()
    {
        float highest = float.MinValue;
        foreach (Vector2 point in _polygonCollider.points)
        {
            highest = Mathf.Max(highest, point.y);
        }

        return highest;
    }
}
