/*
 * Holds a ground sprite's renderer, fetched in Awake, and tints it; SetMaskColor writes the given
 * colour to the renderer's colour.
 */
using UnityEngine;

public class GroundSprite : MonoBehaviour {
    public SpriteRenderer groundSpriteRenderer;

    /// <summary>
    /// Shader property ID looked up once for the type.
    /// </summary>
    private static readonly int MaskColor = Shader.PropertyToID("_MaskColor");
    private Material _grassMaterial;

    private void Awake() {
        groundSpriteRenderer = GetComponent<SpriteRenderer>();
        _grassMaterial = groundSpriteRenderer.material;
    }

    public void SetMaskColor(Color color) {
        groundSpriteRenderer.color = color;
    }
}
