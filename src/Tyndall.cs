/*
 * Shows a sprite light shaft that fades in and out and sways sideways. Awake caches the renderer,
 * assigns the sprite and picks a random noise offset. PlayEffect fades the renderer color toward
 * the stored effect color, and StopEffect fades it to clear, each over a random time between
 * minShowDuration and maxShowDuration. UpdateEffect moves the object around lcPosition with Perlin
 * noise, and ExitEffect destroys the GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class Tyndall : SceneEffect
{
    private Vector3 _vectorRight = new Vector3(1, 0, 0);
    public Sprite tyndallSprite;
    public float moveSpeed;
    public float moveRange;
    [SerializeField] private float maxShowDuration;
    [SerializeField] private float minShowDuration;
    private float noiseOffset;
    private SpriteRenderer _spriteRenderer;

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _spriteRenderer.sprite = tyndallSprite;
        // The offset picks a different row of the Perlin field, so separate instances do not sway
        // in step.
        noiseOffset = Random.Range(0f, 1000f);
    }

    public override void SetEffectColor(Color color)
    {
        _effectColor = color;
        // When the effect is not playing, only _effectColor is stored, and the next fade-in lerps
        // toward it.
        if (isPlaying)
        {
            _spriteRenderer.color = color;
        }
    }

    public override void EnterEffect()
    {
        
    }

    public override void PlayEffect()
    {
        // A fade still running either way is stopped first, so only one coroutine writes the color.
        StopAllCoroutines();
        StartCoroutine(SmoothShowTyndall(Random.Range(minShowDuration,maxShowDuration)));
        // Reseeded on every play, so each run follows a new sway path.
        noiseOffset = Random.Range(0f, 1000f);
    }
    
    public override void UpdateEffect()
    {
        float perlinValue  = Mathf.PerlinNoise(Time.time * moveSpeed, noiseOffset);
        // PerlinNoise gives about 0..1, and this maps it to about -1..1. For example, noise 0.75
        // becomes 0.5, and with moveRange 2 the shaft sits 1 unit right of lcPosition.
        perlinValue = perlinValue * 2 - 1;
        transform.localPosition = lcPosition + _vectorRight * (perlinValue * moveRange);
    }

    public override void StopEffect()
    {
        StopAllCoroutines();
        StartCoroutine(SmoothCloseTyndall(Random.Range(minShowDuration,maxShowDuration)));
    }

    public override void ExitEffect()
    {
        DestroyTyndall();
    }

    private IEnumerator SmoothShowTyndall(float duration)
    {
        // The fade starts from the color at the moment it begins, so an interrupted fade carries
        // on smoothly from where it stopped.
        Color originalColor = _spriteRenderer.color;
        float eclipseTime = 0f;
        while (eclipseTime < duration)
        {
            // With duration 2, the color is halfway between the two after 1 second. With duration
            // 0 the loop never runs and the color stays as it was.
            _spriteRenderer.color =
                Color.Lerp(originalColor, _effectColor, eclipseTime / duration);
            eclipseTime += Time.deltaTime;
            yield return null;
        }
    }
    
    private IEnumerator SmoothCloseTyndall(float duration)
    {
        Color originalColor = _spriteRenderer.color;
        float eclipseTime = 0f;
        while (eclipseTime < duration)
        {
            _spriteRenderer.color =
                Color.Lerp(originalColor, Color.clear,
                    eclipseTime / duration);
            eclipseTime += Time.deltaTime;
            yield return null;
        }
    }
    
    private void DestroyTyndall()
    {
        Destroy(gameObject);
    }

    private IEnumerator SmoothDestroyTyndall(float duration)
    {
        Color originalColor = _spriteRenderer.color;
        float eclipseTime = 0f;
        while (eclipseTime < duration)
        {
            _spriteRenderer.color =
                Color.Lerp(originalColor, Color.clear,
                    eclipseTime / duration);
            eclipseTime += Time.deltaTime;
            yield return null;
        }
        Destroy(gameObject);
    }

    public override void SetOrderLayer(int orderLayer)
    {
        _spriteRenderer.sortingOrder = orderLayer;
    }
}
