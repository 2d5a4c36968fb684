/*
 * Shakes an ornament vertically for a short time when it is clicked, as long as it is not already
 * shaking and is not in move mode. If an audio name is set, it also plays that sound with a
 * cooldown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.PlayerLoop;

public class OrnamentClickShakeComponent : MonoBehaviour
{
    private Ornament _ornament;
    /// <summary>
    /// Negative, so each frame moves the object down.
    /// </summary>
    [SerializeField] private float maxShakeIntensity = -0.002f;
    [SerializeField] private float shakeDuration = 0.15f;
    public bool isShaking = false;
    public string clickOrnamentAudioName;
    public bool isRandomAudio = false;
    private void Start()
    {
        _ornament = GetComponent<Ornament>();
    }

    private void OnMouseDown()
    {
        if(GameManager.Instance.cameraController.gameObjectCheck.isPointerOverUI)
            return;
        if (!isShaking && !_ornament.dragObjectController._canMove)
        {
            StartCoroutine(Shake(shakeDuration));
            if(string.IsNullOrEmpty(clickOrnamentAudioName))
                return;
            if (isRandomAudio)
            {
                // Random mode passes 0.9 and 1.2 as the last range, where fixed mode passes 1 and
                // 1.
                AudioManager.Instance.PlaySFXWithColdDown(clickOrnamentAudioName,0.1f,0.9f,1.2f,null);
            }
            else
            {
                AudioManager.Instance.PlaySFXWithColdDown(clickOrnamentAudioName,0.1f,1,1,null);
            }
        }
    }

    private IEnumerator Shake(float duration)
    {
        isShaking = true;
        Vector3 originalPos = transform.localPosition;
        float elapsedTime = 0f;

        // Each frame adds maxShakeIntensity times progress to y, so the offset grows as it
        // accumulates. For example, at progress 0.5 a frame adds -0.001. The saved position is
        // then restored exactly.
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;

            ApplyShakeEffect(elapsedTime / duration);
            
            yield return null;
        }
        transform.localPosition = originalPos;
        isShaking = false;
    }

    public void ApplyShakeEffect(float progress)
    {
        float shakeIntensity = maxShakeIntensity * progress;
        transform.localPosition += new Vector3(0,shakeIntensity, 0);
    }
}
