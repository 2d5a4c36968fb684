/*
 * A clickable umbrella ornament that steps through four sprites on each click, playing an open,
 * close or telescopic sound for each. OnMouseDown advances a wrapping index, and SetSpriteByIndex
 * maps it to a sprite and sound. The index starts at 0, but no sprite is set until the first
 * click. Until then the renderer keeps its existing sprite, and the first click shows
 * umbrellaSprite2.
 */
using UnityEngine;

public class OrnamentUmbrella : MonoBehaviour
{
    private int umbrellaIndex;
    private SpriteRenderer spriteRenderer;
    [SerializeField] private Sprite umbrellaSprite1;
    [SerializeField] private Sprite umbrellaSprite2;
    [SerializeField] private Sprite umbrellaSprite3;
    [SerializeField] private Sprite umbrellaSprite4;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void OnMouseDown()
    {
        // Ignores clicks over UI elements.
        if (MonoSingleton<GameManager>.Instance.cameraController.gameObjectCheck.isPointerOverUI)
        {
            return;
        }
        umbrellaIndex++;
        // Wraps the cycle 0→1→2→3→0, keeping the index within the four cases below.
        if (umbrellaIndex > 3)
        {
            umbrellaIndex = 0;
        }
        SetSpriteByIndex(umbrellaIndex);
    }

    private void SetSpriteByIndex(int index)
    {
        switch (index)
        {
            // Values outside 0–3 change neither the sprite nor the sound.
            default:
                break;
            case 0:
                spriteRenderer.sprite = umbrellaSprite1;
                // Indices 0 and 2 share the telescopic sound, while 1 closes and 3 opens.
                MonoSingleton<AudioManager>.Instance.PlaySFX("SunumbrellaTelescopic");
                break;
            case 1:
                spriteRenderer.sprite = umbrellaSprite2;
                MonoSingleton<AudioManager>.Instance.PlaySFX("SunumbrellaClose");
                break;
            case 2:
                spriteRenderer.sprite = umbrellaSprite3;
                MonoSingleton<AudioManager>.Instance.PlaySFX("SunumbrellaTelescopic");
                break;
            case 3:
                spriteRenderer.sprite = umbrellaSprite4;
                MonoSingleton<AudioManager>.Instance.PlaySFX("SunumbrellaOpen");
                break;
        }
    }
}
