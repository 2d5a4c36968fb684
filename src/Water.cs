using UnityEngine;

/// <summary>
/// The watering bottle. ShowWater puts it on the mouse; holding the left button pours (the drops
/// play), and once it has poured for wateringDuration in all, every mushroom in the garden gets
/// water and the bottle is put away. A right click puts it away without watering.
/// </summary>
public class Water : MonoBehaviour
{
    public SpriteRenderer waterSprite;
    [SerializeField] private ParticleSystem waterParticle;
    [SerializeField] private float wateringDuration = 3f;

    private float _wateringTimer;

    private void Awake()
    {
        // The garden tints the bottle with the day and scene colour like its other sprites.
        MonoSingleton<Garden>.Instance.bottleSpriteRenderer = waterSprite;
        waterSprite.gameObject.SetActive(false);
    }

    public void ShowWater()
    {
        _wateringTimer = 0f;
        FollowMouse();
        waterSprite.gameObject.SetActive(true);
    }

    private void Update()
    {
        if (!waterSprite.gameObject.activeSelf) return;

        FollowMouse();

        if (Input.GetMouseButtonDown(1))
        {
            HideWater();
            return;
        }

        if (!Input.GetMouseButton(0))
        {
            // Letting go stops the pour; the time poured so far still counts.
            if (waterParticle.isPlaying) waterParticle.Stop();
            return;
        }

        if (!waterParticle.isPlaying) waterParticle.Play();
        _wateringTimer += Time.deltaTime;
        if (_wateringTimer < wateringDuration) return;

        foreach (var mushroom in MonoSingleton<Garden>.Instance.currentMushrooms)
        {
            mushroom.GetWater();
        }

        HideWater();
    }

    private void FollowMouse()
    {
        Vector3 mousePosition = MonoSingleton<GameManager>.Instance.mainCamera.ScreenToWorldPoint(Input.mousePosition);
        // ScreenToWorldPoint keeps the camera's z, so z is reset to keep the bottle on the 2D plane.
        mousePosition.z = 0;
        transform.position = mousePosition;
    }

    private void HideWater()
    {
        waterParticle.Stop();
        waterSprite.gameObject.SetActive(false);
    }
}
