/*
 * A short-lived dropped prop. Awake picks a random sprite, tints it, registers the renderer in
 * Garden.otherSpriteRenderersInScene and throws it with an impulse up to 30° off vertical. Update
 * destroys it after a random lifetime, and OnDestroy removes the renderer from the list again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InteractDropThings : MonoBehaviour
{
    public List<Sprite> sprites = new List<Sprite>();
    
    public SpriteRenderer spriteRenderer;
    public Rigidbody2D _rb2d;

    private float _destroyTime = 2f;
    private float _destroyTimer;
    public float maxDestroyTime = 2f;
    public float minDestroyTime = 4f;

    public float maxForce = 6f;
    public float minForce = 3f;

    private void Awake()
    {
        // With the default field values the lifetime falls between 2 and 4 seconds.
        _destroyTime = Random.Range(minDestroyTime, maxDestroyTime);
        // The sprites list must not be empty, or the indexing throws.
        spriteRenderer.sprite = sprites[Random.Range(0,sprites.Count)];
        spriteRenderer.color = Garden.Instance.gardenMaskColor;
        Garden.Instance.otherSpriteRenderersInScene.Add(spriteRenderer);
        _rb2d.AddForce(GenerateRandomUpwardDirection() * Random.Range(minForce, maxForce), ForceMode2D.Impulse);
    }

    private void Update()
    {
        _destroyTimer += Time.deltaTime;
        if (_destroyTimer >= _destroyTime)
        {
            Destroy(gameObject);
        }
    }

    Vector2 GenerateRandomUpwardDirection()
    {
        Vector2 baseDir = Vector2.up;
        float maxAngle = 30f; // 最大偏移角度30度
        // Rotates straight up about the z axis by a random angle in [-30°, 30°].
        return Quaternion.AngleAxis(Random.Range(-maxAngle, maxAngle), Vector3.forward) * baseDir;
    }

    private void OnDestroy()
    {
        // Garden may already be destroyed during scene teardown.
        if (Garden.Instance == null)
            return;
        
        Garden.Instance.otherSpriteRenderersInScene.Remove(spriteRenderer);
    }
}
