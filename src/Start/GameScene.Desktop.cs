/*
 * Adds the desktop components to the shared managers object and builds a second window under the
 * main camera, with its own camera. It hands that window and the wallpaper setter to the wallpaper
 * camera. It then gives the Steam achievement manager seven achievement assets, each made by
 * Achievement<T>, which names the asset by its key, ties it to an int stat and stores the count
 * that stat must reach.
 */
using System.Collections.Generic;
using SteamSDK;
using SteamSDK.SO;
using UnityEngine;

/// <summary>
/// The desktop side: window modes, the transparent window, the wallpaper window, the tray icon,
/// and the Steam achievements.
/// </summary>
public static partial class GameScene
{
    private static void BuildDesktop()
    {
        managers.AddComponent<WindowController>();
        gameManager.transparentWindows = managers.AddComponent<TranspareWindows>();
        var wallpaper = managers.AddComponent<SetWindowWallPaper>();
        managers.AddComponent<UnityContextMenu>().icon = BlankTexture("TrayIcon");

        var secondWindow = Child(mainCamera, "SecondWindow");
        var secondWindowCreate = secondWindow.AddComponent<SecondWindowCreate>();
        // The secondary camera is created and then disabled, so it renders nothing until something
        // enables it; SecondWindowCreate holds it as secondaryCamera.
        secondWindowCreate.secondaryCamera = Child(secondWindow, "Camera").AddComponent<Camera>();
        secondWindowCreate.secondaryCamera.enabled = false;
        // Both fields are filled by name, so the second window and the wallpaper setter must
        // already exist, which is why they are made first.
        Set(wallPaperCamera, ("secondWindow", secondWindowCreate), ("setWindowWallPaper", wallpaper));

        Set(steam.AddComponent<SteamAchievementManager>(), ("achievements", new List<SteamAchievementDataSO>
        {
            Achievement<WateringCountAchievementSO>("Achievement_Watering_Count", "WateringCountNew", 50),
            Achievement<OpenMoundCountAchievementSO>("Achievement_Open_Mound_Count", "OpenMoundCountNew", 10),
            Achievement<LibraryMushroomCountAchievementSO>("Achievement_Library_Mushroom_Count", "LibraryMushroomCountNew", 50),
            Achievement<OrnamentMushroomCountAchievementSO>("Achievement_Ornament_Mushroom_Count", "OrnamentMushroomCountNew", 3),
            Achievement<LegendaryMushroomEffectAchievementSO>("Achievement_Legendary_Mushroom_Effect_Count", "LegendaryMushroomEffectCountNew", 10),
            Achievement<AnimalClickCountAchievementSO>("Achievement_Animal_Click_Count", "AnimalClickCountNew", 20),
            Achievement<FindCreditsDollAchievementSO>("Achievement_Find_Doll", "IsFoundDollNew", 1),
        }));
    }

    /// <summary>An achievement asset: the key the game checks it by, its Steam stat (an int) and the count it needs.</summary>
    private static T Achievement<T>(string id, string stat, int requiredNum) where T : SteamAchievementDataSO
    {
        var achievement = ScriptableObject.CreateInstance<T>();
        // The asset's name and its AchievementID are both id, with the stat name kept apart:
        // Achievement_Find_Doll reads IsFoundDollNew and needs 1.
        achievement.name = id;
        achievement.achievementData = new AchievementData { AchievementID = id, AssociatedVariableName = stat, ValueType = SteamSDK.ValueType.Int };
        achievement.requiredNum = requiredNum;
        return achievement;
    }
}
