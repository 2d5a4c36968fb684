/*
 * Shows a mushroom's name tip by moving it onto a shared tip canvas, and hides it by moving it
 * back under its original parent. Each change of visibility sets the isShow bool on the animator.
 * On show, the background image is widened to the rendered name width plus offset. Awake must run
 * before ShowMushroomTip, because it caches the UI references and the original parent.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

using Z.UI;


using static UnityEngine.RectTransform;

public class MushroomTip : MonoBehaviour
{
    /// <summary>
    /// The parameter hash is computed once, so each SetBool call does not hash the name again.
    /// </summary>
    private static readonly int IsShow = Animator.StringToHash("isShow");
    public UIReferenceComponent ui;

    [HideInInspector] public RectTransform rect;
    /// <summary>
    /// This is padding added to the rendered text width. For example, a name rendered 100 wide
    /// gives a background 106 wide.
    /// </summary>
    public float offset = 6f;
    public bool isShowing;
    [HideInInspector] public Image tipimage_image;
    [HideInInspector] public TextMeshProUGUI mushroomname_textmeshprougui;
    private Image rope_image;
    public Animator animator;
    /// <summary>
    /// HideMushroomTip needs this parent to return the tip after ShowMushroomTip has moved it onto
    /// the tip canvas.
    /// </summary>
    private Transform _originalParent;

    private void Awake()
    {
        tipimage_image = ui.GetUI<Image>("TipImage_Image");
        mushroomname_textmeshprougui =
            ui.GetUI<TextMeshProUGUI>("MushroomName_TextMeshProUGUI");
        rope_image = ui.GetUI<Image>("Rope_Image");
        rect = GetComponent<RectTransform>();
        _originalParent = transform.parent;
    }

    public void ShowMushroomTip()
    {
        // Passing false keeps the tip's local layout values under the new parent, so it is laid
        // out relative to the tip canvas and not relative to its card.
        transform.SetParent(MonoSingleton<TipCanvas>.Instance.tipCanvas
            .transform, false);
        isShowing = true;

        // Only the width changes and the height is kept. The name text must be set beforehand, as
        // MushroomsPage does on render, or the width follows the old text.
        tipimage_image.rectTransform.sizeDelta = new Vector2(
            mushroomname_textmeshprougui.renderedWidth + offset,
            tipimage_image.rectTransform.sizeDelta.y);
        animator.SetBool(IsShow, true);
    }


    public void HideMushroomTip()
    {
        animator.SetBool(IsShow, false);
        transform.SetParent(_originalParent);
        isShowing = false;
    }

    /// <summary>
    /// 重置动画速度，退回初始状态
    /// </summary>
    public void ResetMushroomTips()
    {
        animator.SetFloat("speedFloat", 1);
        // MushroomsPage calls this on every card render, so a card reused by the list view
        // restarts from the default state and does not carry the previous entry's animation.
        animator.Play("MushroomTipDefault");
    }
    
    public void HideMushroomEvent()
    {
    }
}
