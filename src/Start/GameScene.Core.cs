using System.Collections.Generic;

/// <summary>
/// The core of the scene: Steam, GameManager (coins, cursor textures, add-ons), SaveManager, and the
/// data channel with the three registries that answer the lookups by id, rarity and list.
/// </summary>
public static partial class GameScene
{
    private static GameManager gameManager;

    private static void BuildCore()
    {
        steam.AddComponent<SteamManager>();

        gameManager = managers.AddComponent<GameManager>();
        gameManager.UISprite = BlankTexture("Cursor_UI");
        gameManager.UIMouseDownSprite = BlankTexture("Cursor_UIDown");
        gameManager.HandSprite = BlankTexture("Cursor_Hand");
        gameManager.DragSprite = BlankTexture("Cursor_Drag");
        gameManager.NoMoneySprite = BlankTexture("Cursor_NoMoney");
        // DLC1 always counts as owned; the others ask Steam.
        gameManager.dlc = new List<DlcClass>
        {
            new DlcClass { dlcGroup = DLCGroup.DLC1 },
            new DlcClass { dlcGroup = DLCGroup.DLC0, dlcAppId = 1000010 },
        };
        managers.AddComponent<GardenCalculator>();

        saves.AddComponent<SaveManager>();
    }

    /// <summary>The data channel and its listener, holding the registries filled by the areas.</summary>
    private static void BuildData()
    {
        data.AddComponent<DataEventChannel>();
        var mushrooms = new MushRoomSORegistry { allMushrooms = Mushrooms() };
        mushrooms.Initialize(mushrooms.allMushrooms);
        var gardens = new GardenSORegistry { allGardens = Gardens() };
        gardens.Initialize(gardens.allGardens);
        var ornaments = new OrnamentSORegistry { allOrnamentSOs = Ornaments() };
        ornaments.Initialize(ornaments.allOrnamentSOs);
        Set(data.AddComponent<GenericEventListener>(),
            ("_mushRoomSORegistry", mushrooms), ("_gardenSORegistry", gardens), ("_ornamentSORegistry", ornaments));
    }
}
