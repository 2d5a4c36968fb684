using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Z.UI;

/// <summary>
/// The shopping page (ShoppingPage of the wood-box panel: the egg wheel with its detail, the
/// ornament catalogue with its detail panel), the egg prices and odds, and the ornaments with
/// their prefabs.
/// </summary>
public static partial class GameScene
{
    private static void BuildShop()
    {
        var page = gameUI.transform.Find("ShoppingPage").gameObject;
        page.AddComponent<UIReferenceComponent>();
        Parts(page, "OrnamentListToogle_Toggle", "eggBtn_Toggle", "OrnamentShop_RectTransform", "Eggs_RectTransform",
            "ScrollBar_RectTransform");

        var shop = page.transform.Find("OrnamentShop").gameObject;
        Parts(shop, "OrnamentList_ListView", "OrnamentList_ToggleGroup");
        ItemList(shop.transform.Find("OrnamentList").gameObject, "Ornament", "OrnamentSprite_Image", "Ornament_Toggle",
            "Selected_Image", "Background_Image");
        var detail = UI(shop, "Detail", typeof(UIReferenceComponent));
        Parts(detail, "OrnamentName_TextMeshProUGUI", "LayerIcon_Image", "OrnamentImage_Image",
            "OrnamentDescription_TextMeshProUGUI", "OrnamentButton_Button", "OrnamentButton_Image",
            "OrnamentButton_LongPressButton", "OrnamentPrice_TextMeshProUGUI", "progress_Image");

        var eggs = page.transform.Find("Eggs").gameObject;
        Parts(eggs, "LeftArrow_Button", "RightArrow_Button", "eggs_CircularLayoutGroup", "eggs_ToggleGroup");
        var wheel = eggs.transform.Find("eggs").gameObject;
        var tiers = new[] { "egg_normal", "egg_rarity", "egg_superRarity", "egg_epic", "egg_legendary", "egg_dlc" };
        Parts(wheel, System.Array.ConvertAll(tiers, tier => tier + "_Toggle"));
        Parts(wheel, System.Array.ConvertAll(tiers, tier => tier + "_Image"));
        var eggImages = new Image[tiers.Length];
        var order = new List<RectTransform>();
        for (int i = 0; i < tiers.Length; i++)
        {
            var egg = wheel.transform.Find(tiers[i]);
            egg.GetComponent<Toggle>().group = wheel.GetComponent<ToggleGroup>();
            eggImages[i] = egg.GetComponent<Image>();
            order.Add((RectTransform)egg);
        }

        Set(wheel.GetComponent<CircularLayoutGroup>(), ("logicalOrder", order), ("logicalOrderImages", eggImages));

        var eggDetail = UI(eggs, "EggDetail");
        Parts(eggDetail, "Get1_Button", "Get1_LongPressButton", "Fill_Image", "Get10_Button", "Egg_Image", "Mushroom_Image",
            "OpenLight_Animator", "OpenStars_Animator", "OpenLeaf_Animator", "Price_TextMeshProUGUI",
            "MushroomName_TextMeshProUGUI", "Normal_TextMeshProUGUI", "Rarity_TextMeshProUGUI", "Epic_TextMeshProUGUI",
            "Legendary_TextMeshProUGUI", "Dlc_TextMeshProUGUI");
        Set(eggDetail.AddComponent<EggDetail>(), ("get1EggButton", Get<Button>(eggDetail, "Get1")),
            ("get1EggLongPressButton", Get<LongPressButton>(eggDetail, "Get1")), ("get1EggFillImage", Get<Image>(eggDetail, "Fill")),
            ("get10EggButton", Get<Button>(eggDetail, "Get10")), ("currentEggImage", Get<Image>(eggDetail, "Egg")),
            ("currentMushroomImage", Get<Image>(eggDetail, "Mushroom")), ("openLightAnimator", Get<Animator>(eggDetail, "OpenLight")),
            ("openStarsAnimator", Get<Animator>(eggDetail, "OpenStars")), ("openLeafAnimator", Get<Animator>(eggDetail, "OpenLeaf")),
            ("priceText", Get<TMPro.TextMeshProUGUI>(eggDetail, "Price")), ("mushroomNameText", Get<TMPro.TextMeshProUGUI>(eggDetail, "MushroomName")),
            ("normalChangeText", Get<TMPro.TextMeshProUGUI>(eggDetail, "Normal")), ("rarityChangeText", Get<TMPro.TextMeshProUGUI>(eggDetail, "Rarity")),
            ("epicChangeText", Get<TMPro.TextMeshProUGUI>(eggDetail, "Epic")), ("legendaryChangeText", Get<TMPro.TextMeshProUGUI>(eggDetail, "Legendary")),
            ("dlcChangeText", Get<TMPro.TextMeshProUGUI>(eggDetail, "Dlc")));

        var config = new OrnamentPageUIScriptableObject
        {
            name = "OrnamentPageUI",
            normalEggPrice = 50, rarityEggPrice = 100, superRarityEggPrice = 200, epicEggPrice = 400,
            legendaryEggPrice = 800, dlcEggPrice = 800,
            purchaseButton = BlankSprite("Purchase"), purchaseButtonPressDown = BlankSprite("PurchasePressed"),
            placeButton = BlankSprite("Place"), placeButtonPressDown = BlankSprite("PlacePressed"),
            frontLayerIcon = BlankSprite("FrontLayer"), midLayerIcon = BlankSprite("MidLayer"), backLayerIcon = BlankSprite("BackLayer"),
            eggRarities = new List<eggRarity>
            {
                new eggRarity { normalRange = 80, rarityRange = 15, epicRange = 4, legendaryRange = 1 },
                new eggRarity { normalRange = 60, rarityRange = 30, epicRange = 8, legendaryRange = 2 },
                new eggRarity { normalRange = 40, rarityRange = 40, epicRange = 15, legendaryRange = 5 },
                new eggRarity { normalRange = 20, rarityRange = 40, epicRange = 30, legendaryRange = 10 },
                new eggRarity { normalRange = 0, rarityRange = 30, epicRange = 45, legendaryRange = 25 },
                new eggRarity { normalRange = 0, rarityRange = 30, epicRange = 45, legendaryRange = 25, dlcRange = 100 },
            },
        };
        Set(page.AddComponent<ShoppingPage>(), ("ui", page.GetComponent<UIReferenceComponent>()),
            ("detailui", detail.GetComponent<UIReferenceComponent>()), ("ornamentConfig", config),
            ("normalBack", BlankSprite("NormalBack")), ("demoLockBack", BlankSprite("DemoLockBack")),
            ("egg_normal_sprite", BlankSprite("EggNormal")), ("egg_rarity_sprite", BlankSprite("EggRarity")),
            ("egg_superrarity_sprite", BlankSprite("EggSuperRarity")), ("egg_epic_sprite", BlankSprite("EggEpic")),
            ("egg_legendary_sprite", BlankSprite("EggLegendary")), ("egg_dlc_sprite", BlankSprite("EggDlc")));
    }

    /// <summary>The ornaments, in catalogue order.</summary>
    private static List<OrnamentSO> Ornaments() => new List<OrnamentSO>
    {
        Ornament<Ornament>("ORNAMENT_Fence", 2000, 100, OrnamentLayer.Front, 200, 120, true),
    };

    /// <summary>An ornament asset and its prefab (with a ground for mushrooms when holdsMushrooms).</summary>
    private static OrnamentSO Ornament<T>(string id, uint nameId, int price, OrnamentLayer layer, int width, int height,
        bool holdsMushrooms = false) where T : Component
    {
        var sprite = BlankSprite(id, width, height, true);
        var root = Child(prefabs, id, typeof(SpriteRenderer));
        root.layer = LayerMask.NameToLayer("PlaceObject");
        root.GetComponent<SpriteRenderer>().sprite = sprite;
        var size = new Vector2(width / 100f, height / 100f);
        var body = root.AddComponent<BoxCollider2D>();
        body.size = size;
        body.offset = new Vector2(0f, size.y / 2f);
        var placeable = Child(root, "Placeable").AddComponent<BoxCollider2D>();
        placeable.size = new Vector2(size.x, 0.1f);
        placeable.offset = new Vector2(0f, 0.05f);
        var rotateTip = Child(root, "RotateTip").AddComponent<SpriteRenderer>();
        rotateTip.enabled = false;
        var mushrooms = Child(root, "Mushrooms");
        if (holdsMushrooms)
        {
            var ground = Child(root, "Ground");
            ground.layer = LayerMask.NameToLayer("MainGround");
            ground.AddComponent<EdgeCollider2D>().points = new[] { new Vector2(-size.x / 2f, size.y), new Vector2(size.x / 2f, size.y) };
            ground.AddComponent<OrnamentGround>();
        }

        var drag = root.AddComponent<DragObjectController>();
        drag.placeCollider = placeable;
        Set(drag, ("groundLayer", (LayerMask)LayerMask.GetMask("MainGround")));
        var ornament = root.AddComponent<Ornament>();
        Set(ornament, ("placeableCollider", placeable), ("_ornamentRotateRenderer", rotateTip),
            ("mushroomParent", mushrooms.transform), ("ornamentSpriteRenderers", new List<SpriteRenderer>()));
        if (typeof(T) != typeof(Ornament)) root.AddComponent<T>();
        return new OrnamentSO
        {
            name = id,
            objectID = id,
            objectNameID = nameId,
            objectPrice = price,
            ornamentLayer = layer,
            ornamentCatalogSprite = sprite,
            ornamentCatalogBigSprite = sprite,
            objectBaseSprite = new List<Sprite> { sprite },
            prefab = root,
        };
    }
}
