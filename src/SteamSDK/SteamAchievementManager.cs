using System.Collections.Generic;
using Steamworks;
using UnityEngine;

namespace SteamSDK
{
    /// <summary>
    /// Holds the achievement assets. At Start it takes each one's unlocked state and stat from
    /// Steam; when the game reports progress it checks the achievement with that key and stores
    /// its progress in Steam. Does nothing while Steam is not initialized.
    /// </summary>
    public class SteamAchievementManager : MonoSingleton<SteamAchievementManager>
    {
        [SerializeField] private List<SteamAchievementDataSO> achievements = new List<SteamAchievementDataSO>();

        private void Start()
        {
            if (!SteamManager.Initialized) return;
            foreach (var achievement in achievements)
            {
                SteamUserStats.GetAchievement(achievement.achievementData.AchievementID, out bool isAchieved);
                achievement.OnUserStatsReceived(isAchieved);
            }
        }

        public void TriggerAchievementCheck(string achievementID)
        {
            if (!SteamManager.Initialized) return;
            foreach (var achievement in achievements)
            {
                if (achievement.achievementData.AchievementID != achievementID) continue;
                achievement.StoreValue();
                achievement.OnCheck();
                SteamUserStats.StoreStats();
            }
        }
    }
}
