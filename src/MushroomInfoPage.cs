/*
 * Fills a detail page for a catalog mushroom: a name plate styled by rarity, a localized name and
 * description, three sprites and one icon per attribute flag. ShowMushroomInfoPage fills all three
 * image slots. ShowMushroomInfoPageForOneImage instead loads three sprites into a list that is
 * shown one at a time in the first slot and stepped through by the next and previous methods. The
 * last shown name ID is kept so a language change can reload the texts, and the page hides itself
 * when the wood box closes.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class MushroomInfoPage : MonoBehaviour
{
    [SerializeField] private Image image1;
    [SerializeField] private Image image2;
    [SerializeField] private Image image3;
    [SerializeField] private TextMeshProUGUI mushroomNameText;
    [SerializeField] private TextMeshProUGUI mushroomInfoText;
    [SerializeField] private Image mushroomNameBackground;
    /// <summary>
    /// Name text ID of the last shown mushroom; its description uses this ID + 100000, as the
    /// lookups below do.
    /// </summary>
    private uint _currentMushroomNameID;
    
    [SerializeField] private Image LightIcon;
    [SerializeField] private Image EffectIcon;
    [SerializeField] private Image YummyIcon;
    [SerializeField] private Image GrossIcon;
    [SerializeField] private Image ToxicIcon;
    [SerializeField] private Image LethallyToxicIcon;
    [SerializeField] private Image Real;
    [SerializeField] private Image UnKnownToxicity;
    
    [Header("名字背景图片")]
    [SerializeField] private Sprite normalSprite;
    [SerializeField] private Sprite raritySprite;
    [SerializeField] private Sprite epicSprite;
    [SerializeField] private Sprite legendarySprite;
    [Header("名字颜色")]
    [SerializeField] private Color normalColor;
    [SerializeField] private Color rarityColor;
    [SerializeField] private Color epicColor;
    [SerializeField] private Color legendaryColor;
    /// <summary>
    /// Index into mushroomSprites; it is not reset when a new mushroom is loaded.
    /// </summary>
    private int _currentSpriteIndex;

    /// <summary>
    /// Filled with three sprites by ShowMushroomInfoPageForOneImage.
    /// </summary>
    private List<Sprite> mushroomSprites = new List<Sprite>(2);
    
    public void ShowMushroomInfoPage(MushRoomSO mushroomSO)
    {
        switch (mushroomSO.rarity)
        {
            case MushRoomRarity.Normal:
                mushroomNameBackground.sprite = normalSprite;
                mushroomNameText.color = normalColor;
                break;
            case MushRoomRarity.Rarity:
                mushroomNameBackground.sprite = raritySprite;
                mushroomNameText.color = rarityColor;
                break;
            case MushRoomRarity.Epic:
                mushroomNameBackground.sprite = epicSprite;
                mushroomNameText.color = epicColor;
                break;
            case MushRoomRarity.Legendary:
                mushroomNameBackground.sprite = legendarySprite;
                mushroomNameText.color = legendaryColor;
                break;
            // Dlc mushrooms use the legendary plate and color; a rarity not listed keeps whatever
            // the previous mushroom set.
            case MushRoomRarity.Dlc:
                mushroomNameBackground.sprite = legendarySprite;
                mushroomNameText.color = legendaryColor;
                break;
        }
        gameObject.SetActive(true);
        if (mushroomSO.isBigMushroom)
        {
            // Big mushrooms need at least three sprites in bigMushroomListSprite.
            image1.sprite = mushroomSO.bigMushroomListSprite[0];
            image2.sprite = mushroomSO.bigMushroomListSprite[1];
            image3.sprite = mushroomSO.bigMushroomListSprite[2];
        }
        else
        {
            // Other mushrooms use the first sprite of levels 0 and 1 and the catalog sprite, so
            // mushroomPerLevels needs at least two entries.
            image1.sprite = mushroomSO.mushroomPerLevels[0].sprites[0];
            image2.sprite = mushroomSO.mushroomPerLevels[1].sprites[0];
            image3.sprite = mushroomSO.spriteInLibrary;
        }
        // Resizes each image to its sprite's own pixel size, since the three sprites can differ.
        image1.SetNativeSize();
        image2.SetNativeSize();
        image3.SetNativeSize();
        _currentMushroomNameID = mushroomSO.objectNameID;
        mushroomNameText.text =
             MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization(_currentMushroomNameID);
        // The description ID is the name ID plus 100000; for example, 2001 reads text 102001.
        // Double quotes are removed from the result.
        mushroomInfoText.text =
            MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization(_currentMushroomNameID+100000).Replace("\"","");
        // Attributes are bit flags, so any number of these icons can show together; each icon
        // shows only when its own bit is set.
        LightIcon.gameObject.SetActive((mushroomSO.mushroomAttributeTypes & MushroomAttributeTypes.Light) != 0);
        EffectIcon.gameObject.SetActive((mushroomSO.mushroomAttributeTypes & MushroomAttributeTypes.UnReal) != 0);
        YummyIcon.gameObject.SetActive((mushroomSO.mushroomAttributeTypes & MushroomAttributeTypes.Yummy) != 0);
        GrossIcon.gameObject.SetActive((mushroomSO.mushroomAttributeTypes & MushroomAttributeTypes.Gross) != 0);
        ToxicIcon.gameObject.SetActive((mushroomSO.mushroomAttributeTypes & MushroomAttributeTypes.Toxic) != 0);
        LethallyToxicIcon.gameObject.SetActive((mushroomSO.mushroomAttributeTypes & MushroomAttributeTypes.LethallyToxic) != 0);
        Real.gameObject.SetActive((mushroomSO.mushroomAttributeTypes & MushroomAttributeTypes.Real) != 0);
        UnKnownToxicity.gameObject.SetActive((mushroomSO.mushroomAttributeTypes & MushroomAttributeTypes.UnKnownToxic) != 0);
    }

    public void ShowMushroomNextMushroomSprite()
    {
        _currentSpriteIndex++;
        // Wraps forward: with three sprites, index 2 goes to 3, which equals Count, and back to 0.
        if (_currentSpriteIndex >= mushroomSprites.Count)
        {
            _currentSpriteIndex = 0;
        }
        image1.sprite = mushroomSprites[_currentSpriteIndex];
        image1.SetNativeSize();
    }
    
    public void ShowMushroomPrevMushroomSprite()
    {
        _currentSpriteIndex--;
        if (_currentSpriteIndex<0)
        {
            // Wraps backward to 2, the last of the three sprites the list is filled with.
            _currentSpriteIndex = 2;
        }
        image1.sprite = mushroomSprites[_currentSpriteIndex];
        image1.SetNativeSize();
    }

    public void ShowMushroomInfoPageForOneImage(MushRoomSO mushroomSO)
    {
        gameObject.SetActive(true);
        // The list is rebuilt on each call, so it holds exactly this mushroom's three sprites.
        mushroomSprites.Clear();
        mushroomSprites.Add(mushroomSO.mushroomPerLevels[0].sprites[0]);
        mushroomSprites.Add(mushroomSO.mushroomPerLevels[1].sprites[0]);
        mushroomSprites.Add(mushroomSO.spriteInLibrary);
        // Shows the sprite at the current index of the list just filled.
        image1.sprite = mushroomSprites[_currentSpriteIndex];
        image1.SetNativeSize();
        _currentMushroomNameID = mushroomSO.objectNameID;
        // Only the description text is updated here, without removing quotes.
        mushroomInfoText.text =
            MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization(_currentMushroomNameID+100000);
    }

    private void Awake()
    {
        // Both subscriptions are made once in Awake and stay in place while the page is hidden, so
        // these handlers run even when the page is not active.
        MonoSingleton<GameManager>.Instance.localizationMgr.OnLanguageChangeCallback
            +=RefreshMushroomInfoOnLanguageChange;
        MonoSingleton<WoodBox>.Instance.OnWoodBoxClose += CloseInfoPage;
    }

    private void RefreshMushroomInfoOnLanguageChange(Z.Core.Localization.LocalizationManager.ELanguageType languageType)
    {
        // Re-reads both texts from the stored ID in the new language, with quotes stripped from
        // the description as in ShowMushroomInfoPage.
        mushroomNameText.text =
            MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization(_currentMushroomNameID);
        mushroomInfoText.text =
            MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization(_currentMushroomNameID+100000).Replace("\"","");
    }

    private void CloseInfoPage()
    {
        gameObject.SetActive(false);
    }
}
