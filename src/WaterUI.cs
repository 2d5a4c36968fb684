/*
 * Drives a hover effect on a water UI element. Pointer enter sets the Animator's isShow flag,
 * shows the frame Image and plays a sound effect through the AudioManager singleton. Pointer exit
 * and disabling both clear the flag and hide the frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
public class WaterUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Image waterFrame;
    public Material _waterMaterial;
    private readonly int _shadowMask = Shader.PropertyToID("_ShadowMask");
    /// <summary>
    /// The parameter name is hashed once here, so SetBool calls skip a string lookup.
    /// </summary>
    private readonly int _isShow = Animator.StringToHash("isShow");
    private Animator _waterAnimator;
    void Awake()
    {
        _waterAnimator = GetComponent<Animator>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _waterAnimator.SetBool(_isShow, true);
        waterFrame.enabled = true;
        MonoSingleton<AudioManager>.Instance.PlaySFX("EnterWaterBottle", false, null);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        waterFrame.enabled = false;
        _waterAnimator.SetBool(_isShow, false);
    }

    private void OnDisable()
    {
        waterFrame.enabled = false;
        _waterAnimator.SetBool(_isShow, false);
    }
}
