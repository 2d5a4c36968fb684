/*
 * One falling star piece. Awake picks a random sprite and keeps its index, tints it, launches it
 * up to 30° off vertical with a random spin, and lights its Light2D at night when hasLight is set.
 * A collision freezes the body where it hit, enables the animators and fires the trigger that
 * matches the sprite index. DestroyStars switches the light off and destroys the object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Light = UnityEngine.Rendering.Universal.Light2D;

public class mushroom_4level_10_stars : MonoBehaviour
{
    [SerializeField]private Light _light;
    [SerializeField]private Animator lightDestroyAnimator;
    
    public List<Sprite> sprites = new List<Sprite>();
    
    public bool hasLight;
    
    public SpriteRenderer spriteRenderer;
    public Rigidbody2D _rb2d;

    public float maxForce = 6f;
    public float minForce = 3f;
    public float rotateMultiple = 1f;
    
    private Animator _animator;
    private int _spritesIndex;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        // The index is kept because the collision handler maps it to trigger1–trigger8; an index
        // of 8 or above matches no case, so no trigger fires.
        _spritesIndex = UnityEngine.Random.Range(0,sprites.Count);
        spriteRenderer.sprite = sprites[_spritesIndex];
        spriteRenderer.color = Garden.Instance.gardenMaskColor;
        _rb2d.AddForce(GenerateRandomUpwardDirection() * UnityEngine.Random.Range(minForce, maxForce), ForceMode2D.Impulse);
        // The torque range is only positive, so every piece spins the same way: 3 to 6 with the
        // default values.
        _rb2d.AddTorque(UnityEngine.Random.Range(minForce * rotateMultiple, maxForce * rotateMultiple),ForceMode2D.Impulse);
        // The light is only ever switched on here, so a piece spawned by day stays dark.
        if (hasLight && Garden.Instance.IsAtNight())
        {
            _light.enabled = true;
        }
    }

    /// <summary>
    /// This runs on every new contact, so a later collision fires the same trigger again.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D other)
    {
        if (hasLight)
        {
            lightDestroyAnimator.enabled = true;
        }
        _animator.enabled = true;
        _rb2d.linearVelocity = Vector2.zero;
        _rb2d.angularVelocity = 0f;
        // Zero velocity and zero gravity keep the piece still at the contact point while it
        // animates.
        _rb2d.gravityScale = 0;
        switch (_spritesIndex)
        {
            case 0:
                _animator.SetTrigger(Trigger1);
                break;
            case 1:
                _animator.SetTrigger(Trigger2);
                break;
            case 2:
                _animator.SetTrigger(Trigger3);
                break;
            
            case 3:
                _animator.SetTrigger(Trigger4);
                break;
            
            case 4:
                _animator.SetTrigger(Trigger5);
                break;
            
            case 5:
                _animator.SetTrigger(Trigger6);
                break;
            
            case 6:
                _animator.SetTrigger(Trigger7);
                break;
            
            case 7:
                _animator.SetTrigger(Trigger8);
                break;
        }
    }

    Vector2 GenerateRandomUpwardDirection()
    {
        Vector2 baseDir = Vector2.up;
        float maxAngle = 30f; // 最大偏移角度30度
        return Quaternion.AngleAxis(UnityEngine.Random.Range(-maxAngle, maxAngle), Vector3.forward) * baseDir;
    }

    public void DestroyStars()
    {
        if (hasLight)
        {
            // The light is switched off before the object is destroyed.
            _light.enabled = false;
        }
        
        Destroy(this.gameObject);
    }
    
    /// <summary>
    /// Hashed once so SetTrigger avoids a string lookup each time; index 0 maps to trigger1.
    /// </summary>
    private static readonly int Trigger1 = Animator.StringToHash("trigger1");
    private static readonly int Trigger2 = Animator.StringToHash("trigger2");
    private static readonly int Trigger3 = Animator.StringToHash("trigger3");
    private static readonly int Trigger4 = Animator.StringToHash("trigger4");
    private static readonly int Trigger5 = Animator.StringToHash("trigger5");
    private static readonly int Trigger6 = Animator.StringToHash("trigger6");
    private static readonly int Trigger7 = Animator.StringToHash("trigger7");
    private static readonly int Trigger8 = Animator.StringToHash("trigger8");
}
