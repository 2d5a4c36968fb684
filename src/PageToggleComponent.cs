/*
 * Restyles a page tab whenever its Toggle changes: a selected tab gets the selected icon and
 * background sprites and is raised and enlarged, and an unselected tab gets the plain sprites and
 * its smaller size.
 */
using UnityEngine;
using UnityEngine.UI;
using Z.UI;

public class PageToggleComponent : MonoBehaviour
{
    UIReferenceComponent ui;
    Toggle toggle;

    private RectTransform _rect;

    public Sprite backUnSelectedSprite;
    public Sprite backSelectedSprite;

    public Sprite iconUnSelectedSprite;
    public Sprite iconSelectedSprite;

    Image background_image;
    Image icon_image;

    private void Awake()
    {
        _rect = GetComponent<RectTransform>();
        ui = GetComponent<UIReferenceComponent>();
        toggle = GetComponent<Toggle>();

        background_image = ui.GetUI<Image>("Background_Image");
        icon_image = ui.GetUI<Image>("Icon_Image");

        toggle.onValueChanged.AddListener(OnToggleChanged);
    }

    /// <summary>
    /// Selected tabs sit at y -12 with height 40 and unselected tabs at y -16 with height 32, so
    /// selection makes a tab 8 units taller and 4 units higher while x and width are kept.
    /// SetNativeSize then resizes both images to their new sprites.
    /// </summary>
    private void OnToggleChanged(bool isOn)
    {
        if (isOn)
        {
            icon_image.sprite = iconSelectedSprite;
            background_image.sprite = backSelectedSprite;


            _rect.anchoredPosition = new Vector2(_rect.anchoredPosition.x, -12);
            _rect.sizeDelta = new Vector2(_rect.sizeDelta.x, 40);
        }
        else
        {
            icon_image.sprite = iconUnSelectedSprite;
            background_image.sprite = backUnSelectedSprite;

            _rect.anchoredPosition = new Vector2(_rect.anchoredPosition.x, -16);
            _rect.sizeDelta = new Vector2(_rect.sizeDelta.x, 32);
        }

        background_image.SetNativeSize();
        icon_image.SetNativeSize();
    }
}
