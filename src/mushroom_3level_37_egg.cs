/*
 * A popped egg. Each time it is enabled it gets an upward impulse and a random sideways impulse,
 * is re-tinted, and turns its collider into a trigger for one second so it can pass through nearby
 * colliders first. Its renderer is registered in the Garden list once in Awake and removed in
 * OnDestroy.
 */
using System;
using System.Collections;
using UnityEngine;

public class mushroom_3level_37_egg : MonoBehaviour
{
    [SerializeField] private Collider2D _collider2D;
    [SerializeField] private Rigidbody2D _rigidbody2D;
    
    [SerializeField] private float forceY = 2f;
    [SerializeField] private float maxLeftX = -1f;
    [SerializeField] private float maxRightX = 1f;

    private SpriteRenderer _spriteRenderer;
    
    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        // Registered in Awake, not OnEnable, so re-enabling never adds a duplicate entry.
        Garden.Instance.otherSpriteRenderersInScene.Add(_spriteRenderer);
    }

    private void OnEnable()
    {
        _rigidbody2D.AddForceY(forceY, ForceMode2D.Impulse);
        _rigidbody2D.AddForceX(UnityEngine.Random.Range(maxLeftX, maxRightX), ForceMode2D.Impulse);
        
        // Restarts the one-second window; disabling the object stops its coroutines, so a trigger
        // left on is reset here.
        StopAllCoroutines();
        StartCoroutine(DelayTrigger());
        
        // Re-tinted on every enable, so the current garden mask colour is picked up.
        _spriteRenderer.color = Garden.Instance.gardenMaskColor;
    }

    private IEnumerator DelayTrigger()
    {
        _collider2D.isTrigger = true;
        yield return new WaitForSeconds(1f);
        _collider2D.isTrigger = false;
    }
    
    private void OnDestroy()
    {
        if (Garden.Instance == null)
            return;
        
        Garden.Instance.otherSpriteRenderersInScene.Remove(_spriteRenderer);
    }
}
