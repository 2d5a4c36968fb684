using Steamworks;
using UnityEngine;

namespace SteamSDK
{
    /// <summary>
    /// Base of the achievement assets. A subclass keeps its own progress (GetRunTimeValue) and
    /// unlocks the achievement in OnCheck once requiredNum is met; the Steam stat named by
    /// AssociatedVariableName carries the progress across installs.
    /// </summary>
    public abstract class SteamAchievementDataSO : ScriptableObject
    {
        public AchievementData achievementData = new AchievementData();

        public int requiredNum;

        /// <summary>
        /// True only on the call that unlocks the achievement.
        /// </summary>
        public abstract bool OnCheck();

        public abstract float GetRunTimeValue();

        public virtual void OnReset()
        {
        }

        /// <summary>
        /// Takes the unlocked state Steam holds for this achievement.
        /// </summary>
        public virtual void OnUserStatsReceived(bool isAchieved)
        {
            achievementData.IsAchieved = isAchieved;
        }

        /// <summary>
        /// The value of the associated Steam stat.
        /// </summary>
        public float GetValue()
        {
            if (achievementData.ValueType == ValueType.Int)
            {
                SteamUserStats.GetStat(achievementData.AssociatedVariableName, out int intValue);
                return intValue;
            }

            SteamUserStats.GetStat(achievementData.AssociatedVariableName, out float floatValue);
            return floatValue;
        }

        /// <summary>
        /// Writes the local progress into the associated Steam stat.
        /// </summary>
        public void StoreValue()
        {
            if (string.IsNullOrEmpty(achievementData.AssociatedVariableName)) return;
            if (achievementData.ValueType == ValueType.Int)
            {
                SteamUserStats.SetStat(achievementData.AssociatedVariableName, (int)GetRunTimeValue());
            }
            else
            {
                SteamUserStats.SetStat(achievementData.AssociatedVariableName, GetRunTimeValue());
            }
        }

        protected void OnTriggerAchievement()
        {
            achievementData.IsAchieved = true;
            SteamUserStats.SetAchievement(achievementData.AchievementID);
            Debug.Log("Steam成就达成: " + achievementData.AchievementID);
        }
    }
}
