/*
 * Click handler that fires the Click trigger on the main and tub animators together. Depending on
 * the main animator's current state, it then starts the bubbles and water sounds or stops the
 * bubbles. The water loop is faded out on a timer, or at once on destroy if it is still marked as
 * playing.
 */
using UnityEngine;

public class OrnamentTub : MonoBehaviour
{
    private static readonly int Click = Animator.StringToHash("Click");

    [SerializeField]
    private Animator mainAnimator;

    [SerializeField]
    private Animator tubAnimator;

    [SerializeField]
    private Animator bubbleAnimator;

    private bool isPlayingWater;

    private void OnMouseDown()
    {
        if (GameManager.Instance.cameraController.gameObjectCheck.isPointerOverUI) return;

        mainAnimator.SetTrigger(Click);
        tubAnimator.SetTrigger(Click);

        // A click while water is marked playing plays the close sound and clears the flag before
        // the state checks below run.
        if (isPlayingWater)
        {
            AudioManager.Instance.PlaySFX("TubClose");
            isPlayingWater = false;
        }

        // The trigger set above does not change the current state within this call, so these
        // checks see the state from before this click.
        if (mainAnimator.GetCurrentAnimatorStateInfo(0).IsName("Ornament_Tub_Default"))
        {
            bubbleAnimator.SetBool("isBubble", true);
            AudioManager.Instance.PlaySFX("TubOpen");
            AudioManager.Instance.StartFadeLoopSFX("TubWaterLoop", 2.5f);
            // The loop fades in over 2.5 s but starts fading out after 2 s, over 1.5 s, so it
            // never reaches a steady level.
            Invoke(nameof(OnAnimStopTubWaterLoopAudio), 2f);
            isPlayingWater = true;
        }
        else if (mainAnimator.GetCurrentAnimatorStateInfo(0).IsName("Ornament_Tub_ClosedLoop"))
        {
            bubbleAnimator.SetBool("isBubble", false);
        }
    }

    public void OnAnimStopTubWaterLoopAudio()
    {
        AudioManager.Instance.StopFadeLoopSFX("TubWaterLoop", 1.5f);
    }


    private void OnDestroy()
    {
        // Cuts the loop almost instantly, but only if it was started and an audio manager instance
        // still exists.
        if (isPlayingWater && AudioManager.Instance != null)
            AudioManager.Instance.StopFadeLoopSFX("TubWaterLoop", 0.01f);
    }
}
