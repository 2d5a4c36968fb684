using System;

using UnityEngine;
using UnityEngine.EventSystems;

public class UINew : MonoBehaviour, IPointerEnterHandler
{
    public Animator animator;
    private static readonly int OnMouse = Animator.StringToHash("onMouse");
    public Action onEnterNew;
    private bool isClickedNew;

    /// <summary>
    /// Each time the marker is enabled it can be clicked once more.
    /// </summary>
    private void OnEnable()
    {
        isClickedNew = false;
    }

    public void InvisibleNew()
    {
        gameObject.SetActive(false);
    }

    public void ShowNew()
    {
        gameObject.SetActive(true);
        animator.SetBool(OnMouse, false);
    }

    public void ClickNew()
    {
        // Only the first click plays the sound and callback.
        if (isClickedNew) return;
        MonoSingleton<AudioManager>.Instance.PlaySFX("UINewDisappear");
        animator.SetBool(OnMouse, true);
        onEnterNew?.Invoke();
        isClickedNew = true;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    /// <summary>
    /// A marker that was clicked is hidden when its page closes, so it does not appear again when the
    /// page reopens. SetActive is refused while the page deactivates, so the hide is invoked for just
    /// after; a marker that hid itself needs none.
    /// </summary>
    private void OnDisable()
    {
        if(isClickedNew && gameObject.activeSelf)
            Invoke(nameof(InvisibleNew), 0);
    }
}
