/*
 * Error marker that follows the mouse. Show activates the animator object, plays the Error2 sound
 * and restarts from the beginning the animator state cached in Awake. When the child event's
 * OnAnimationEnd fires, it calls Hide.
 */
using UnityEngine;

public class ErrorCross : MonoBehaviour
{
    [SerializeField] private Animator animator;
    private ErrorCrossHideAnimEvent _errorCrossHideAnimEvent;
    int _animationNameHash;
    private readonly Vector3 _showOffset = new Vector3(10, 30, 0);
    private bool _isShowing;

    private void Awake()
    {
        _errorCrossHideAnimEvent = GetComponentInChildren<ErrorCrossHideAnimEvent>();
        _errorCrossHideAnimEvent.OnAnimationEnd += Hide;
        _animationNameHash = animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
        _errorCrossHideAnimEvent.gameObject.SetActive(false);
    }

    public void Show()
    {
        animator.gameObject.SetActive(true);
        MonoSingleton<AudioManager>.Instance.PlaySFX("Error2");
        _isShowing = true;
        animator.Play(_animationNameHash, 0, 0);
    }

    public void Hide()
    {
        animator.gameObject.SetActive(false);
        _isShowing = false;
    }

    private void Update()
    {
        if (!_isShowing) return;
        // Uses screen pixel coordinates directly, 10 to the right of and 30 above the cursor.
        transform.position = Input.mousePosition + _showOffset;
    }
}
