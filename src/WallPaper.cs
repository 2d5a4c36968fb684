/*
 * Drives one wallpaper layer whose material blends two textures. SetMainTexture changes both the
 * shown sprite and _MainTex, SetSecondTexture sets _SecondTex, and SetBlend sets _Blend between
 * them. Awake has to run before any of these, because it caches the renderer and its material.
 */
using UnityEngine;

public class WallPaper : MonoBehaviour
{
    // Shader 属性 ID，避免每次都用字符串查找
    private static readonly int Blend = Shader.PropertyToID("_Blend");
    private static readonly int MainTex = Shader.PropertyToID("_MainTex");
    private static readonly int SecondTex = Shader.PropertyToID("_SecondTex");
    
    
    private Texture2D _currentTexture;
    private Texture2D _targetTexture;
    // 使用 SpriteRenderer，而不是 MeshRenderer
    private SpriteRenderer spriteRenderer;

    private Material _wallpaperMaterial;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        // Reading .material gives this renderer its own material instance, so texture and blend
        // changes do not reach other renderers.
        _wallpaperMaterial = spriteRenderer.material;
    }

    /// <summary>
    /// Changes only the sprite; the material's textures are left as they were.
    /// </summary>
    public void ChangeSprite(Sprite sprite)
    {
        spriteRenderer.sprite = sprite;
    }

    public void SetSpriteRendererSortOrder(int sortIndex)
    {
        spriteRenderer.sortingOrder = sortIndex;
    }

    public void SetBlend(float blendFactor)
    {
        _wallpaperMaterial.SetFloat(Blend, blendFactor);
    }

    public void SetMainTexture(Sprite sprite)
    {
        spriteRenderer.sprite = sprite;
        _currentTexture = sprite.texture;
        _wallpaperMaterial.SetTexture(MainTex,_currentTexture);

    }
    
    public void SetSecondTexture(Sprite sprite)
    {
        _targetTexture = sprite.texture;
        _wallpaperMaterial.SetTexture(SecondTex, _targetTexture);
    }

    private void OnDestroy()
    {
        // The material instance made in Awake belongs to this layer alone, so it goes with it.
        Destroy(_wallpaperMaterial);
    }
    
}
