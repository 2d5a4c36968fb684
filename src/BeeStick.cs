/*
 * Launches a sticking projectile with a random upward impulse and keeps it pointed along its
 * flight path. On its first collision it pins itself to whatever it hit and starts a countdown to
 * destroy itself. From Awake until it is destroyed, its sprite is tinted with the garden mask
 * colour and kept in the garden's list of renderers.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BeeStick : MonoBehaviour
{
    public float _destroyTime;
    private float _destroyTimer;
    private bool _isFlying = true;
    private bool _canDestroy;
    public Rigidbody2D rb2d;
    private readonly Vector2 _upDir = Vector2.up;
    private readonly Vector2 _rightDir = Vector2.right;
    SpriteRenderer _spriteRenderer;

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _spriteRenderer.color = MonoSingleton<Garden>.Instance.gardenMaskColor;
        MonoSingleton<Garden>.Instance.otherSpriteRenderersInScene.Add(_spriteRenderer);
        float upForce = Random.Range(3f, 2f);
        float rightForce = Random.Range(-0.5f, 0.5f);
        rb2d.AddForce(_upDir * upForce + _rightDir * rightForce, ForceMode2D.Impulse);
    }

    private void Update()
    {
        if (_isFlying)
        {
            // Adding the normalized velocity and then subtracting the position leaves only the
            // velocity's direction, so the sprite's up axis faces the way it is moving.
            Vector2 pos = (Vector2)transform.position + rb2d.linearVelocity.normalized;
            transform.up = pos - (Vector2)transform.position;
        }

        if (!_canDestroy)
        {
            return;
        }

        _destroyTimer += Time.deltaTime;

        if (_destroyTimer >= _destroyTime)
        {
            Destroy(gameObject);
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        _isFlying = false;
        _canDestroy = true;

        // Parenting to the hit object and switching off simulation makes the stick ride along with
        // that object instead of falling.
        transform.SetParent(other.gameObject.transform);
        rb2d.simulated = false;
    }

    private void OnDestroy()
    {
        // Skips the removal when no Garden instance exists at destruction time.
        if(MonoSingleton<Garden>.Instance == null)
            return;
        MonoSingleton<Garden>.Instance.otherSpriteRenderersInScene.Remove(_spriteRenderer);
    }
}
