/*
 * Drives one card in the mushroom catalog. Awake resolves the card's widgets by name and gives the
 * picture its own material copy, so ShowInCatalog and HideInCatalog can tint one card through a
 * shader color without affecting others. Hovering shows a lock button and the card's tip, which
 * Update keeps positioned beside the card. While enabled, the card listens to its "new" marker.
 * EnterNew clears the mushroom's new flag in the save and moves the save's recent-new index to
 * another mushroom still marked new.
 */
#region

using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Z.UI;
using Image = UnityEngine.UI.Image;
using Button = UnityEngine.UI.Button;
using Animator = UnityEngine.Animator;
using TMPro;

#endregion

public class MushroomCard : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public UIReferenceComponent ui;

    /// <summary>
    ///     在图鉴里点亮的颜色
    /// </summary>
    public Color show;

    /// <summary>
    ///     在图鉴里没点亮的颜色（现在是黑色）
    /// </summary>
    public Color hide;

    /// <summary>
    ///     蘑菇简介
    /// </summary>
    public MushroomTip mushroomTip;

    /// <summary>
    ///     蘑菇提示的相对位置
    /// </summary>
    public Vector3 mushroomTipLocalPos;

    /// <summary>
    /// 蘑菇在图鉴中的位置，以便后续的删除按钮的设置
    /// </summary>
    public int listIndex;
    
    public Animator numsAnimator;

    public Animator mushroomCardButtonAnimator;

    public TextMeshProUGUI numText;

    /// <summary>
    ///     蘑菇图鉴图片的材质球
    /// </summary>
    [HideInInspector] public Material mushroomImageMaterial;

    [HideInInspector] public string mushroomID;

    [HideInInspector] public MushRoomSO mushRoomSo;

    /// <summary>
    /// 图鉴卡片的边框
    /// </summary>
    [HideInInspector] public Image mushroomcard_image;

    /// <summary>
    /// 图鉴卡片框的的按钮
    /// </summary>
    [HideInInspector] public Button mushroomcard_button;

    /// <summary>
    /// 图鉴卡片的数量的组件
    /// </summary>
    [HideInInspector] public TextMeshProUGUI nums_textmeshprougui;

    /// <summary>
    /// 图鉴卡片的蘑菇图片
    /// </summary>
    [HideInInspector] public Image mushroomimage_image;
    [HideInInspector] public Image nums_image;
    
    /// <summary>
    /// 新蘑菇的感叹号
    /// </summary>
    [HideInInspector] public UINew new_uinew;

    /// <summary>
    /// 图鉴中实实在在点亮的icon的组件
    /// </summary>
    [HideInInspector] public Image haslighticon_image;

    /// <summary>
    /// 删除蘑菇按钮的功能
    /// </summary>
    [HideInInspector] public Action tempClickFunc;

    [Header("两个伸缩按钮")]
    public Animator informationButtonAnimator;
    public Animator sellButtonAnimator;
    public RuntimeAnimatorController normalMushroomButtonAnimator;
    public RuntimeAnimatorController bigMushroomButtonAnimator;
    public UnityEngine.UI.Button sellButton;
    public UnityEngine.UI.Button informationButton;
    public UnityEngine.UI.Button lockButton;
    public UnityEngine.UI.Image lockButtonImage;

    /// <summary>
    /// The shader property ID is looked up once and shared by all cards.
    /// </summary>
    private static readonly int CatalogColor = Shader.PropertyToID("_CatalogColor");
    private MaterialPropertyBlock _propertyBlock;

    private void Awake()
    {
        mushroomcard_image = ui.GetUI<Image>("MushRoomCard_Image");
        mushroomcard_button = ui.GetUI<Button>("MushRoomCard_Button");
        nums_textmeshprougui = ui.GetUI<TextMeshProUGUI>("nums_TextMeshProUGUI");
        mushroomimage_image = ui.GetUI<Image>("mushroomImage_Image");
        haslighticon_image = ui.GetUI<Image>("hasLightIcon_Image");
        new_uinew = ui.GetUI<UINew>("new_UINew");
        nums_image = ui.GetUI<Image>("nums_Image");
        // Gives the marker its Animator, read from the marker's own object.
        new_uinew.animator = new_uinew.GetComponent<Animator>();
        numsAnimator.enabled = false;

        // Each card gets a new Material; setting the color on the shared material would tint every
        // card that uses it.
        mushroomImageMaterial = new Material(mushroomimage_image.material);
        mushroomimage_image.material = mushroomImageMaterial;
        _propertyBlock = new MaterialPropertyBlock();
    }


    private void OnEnable()
    {
        new_uinew.onEnterNew += EnterNew;
    }
    
    private void Update()
    {
        // Moves the tip only while it is showing; the offset is added in world space each frame so
        // the tip follows the card when the card moves.
        if (mushroomTip.isShowing)
        {
            mushroomTip.rect.position = transform.position + mushroomTipLocalPos;
        }
    }

    /// <summary>
    /// 点亮，在图鉴中的combo完成表现
    /// </summary>
    public void ShowInCatalog()
    {
        mushroomImageMaterial.SetColor(CatalogColor, show);
        // The count badge appears only on lit cards.
        nums_image.gameObject.SetActive(true);
    }

    public void HideInCatalog()
    {
        mushroomImageMaterial.SetColor(CatalogColor, hide);
        nums_image.gameObject.SetActive(false);
    }

    /// <summary>
    ///     退出New的消息
    /// </summary>
    public void EnterNew()
    {
        // mushroomID must be a key in LibraryMushroomDataDic, since the indexer is used directly.
        MonoSingleton<SaveManager>.Instance.gameData.LibraryMushroomDataDic[mushroomID].isNew = false;
        var firstNewItemIndex = FindFirstNewItemIndex();
        nums_image.gameObject.SetActive(true);
        // When no mushroom is still new, FindFirstNewItemIndex returns -1 and the saved index is
        // left unchanged.
        if (firstNewItemIndex != -1) MonoSingleton<SaveManager>.Instance.gameData.recentNewMushroomIndex = firstNewItemIndex;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        MonoSingleton<AudioManager>.Instance.PlaySFX("GetCatalogMushroom");
        //设置锁的效果
        lockButton.gameObject.SetActive(true);
        mushroomTip.ShowMushroomTip();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        //设置锁的效果
        lockButton.gameObject.SetActive(false);
        mushroomTip.HideMushroomTip();
    }

    /// <summary>
    ///     处理广播时序问题
    /// </summary>
    /// <returns></returns>
    private int FindFirstNewItemIndex()
    {
        // Returns the listIndex of the first entry still flagged new in the dictionary's
        // enumeration order, which is not necessarily the lowest listIndex.
        foreach (var item in MonoSingleton<SaveManager>.Instance.gameData.LibraryMushroomDataDic)
            if (item.Value.isNew)
                return item.Value.listIndex;

        return -1;
    }

    private void OnDisable()
    {
        // Leaves the card in a known state for its next enable: black count text and a stopped
        // count animator.
        numText.color = Color.black;
        // Pairs with the subscription in OnEnable so that a disabled card does not react to the
        // marker.
        new_uinew.onEnterNew -= EnterNew;
        numsAnimator.enabled = false;
    }
}
