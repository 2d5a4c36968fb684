/*
 * Counts waterings in a PlayerPrefs int, one per RecordWatering call. When the manager checks this
 * achievement, it first pushes GetRunTimeValue into the Steam stat with StoreValue and then calls
 * OnCheck, which unlocks at requiredNum. OnUserStatsReceived, run at Start, loads the Steam stat
 * over the local count while the achievement is locked, so progress made elsewhere on the account
 * is kept.
 */
using UnityEngine;

namespace SteamSDK.SO
{

    /// <summary>
    /// 浇水累计X(Int)次，(变量名WateringCountNew)
    /// </summary>
    [CreateAssetMenu(fileName = "WateringCountAchievementSO", menuName = "创建Steam成就SO/浇水X次", order = 2)]
    public class WateringCountAchievementSO : SteamAchievementDataSO
    {
        /// <summary>
        /// 本地存储PlayerPrefs的Key（新版本）
        /// </summary>
        private const string PREFS_KEY = "WateringCountNew";

        /// <summary>
        /// 触发成就的检查方法
        /// </summary>
        public override bool OnCheck()
        {
            // The IsAchieved guard makes OnCheck return true only on the unlocking call.
            if (achievementData.IsAchieved)
            {
                return false;
            }
            //读取本地存储的数值
            int currentValue = StorageSystem.LoadIntFromPlayerPrefs(PREFS_KEY);
            // With requiredNum 20 and 19 waterings this is false; the twentieth RecordWatering
            // brings the count to 20, and the next check unlocks.
            if (currentValue >= requiredNum)
            {
                OnTriggerAchievement();
                return true;
            }

            return false;
        }

        public override float GetRunTimeValue()
        {
            int currentValue = StorageSystem.LoadIntFromPlayerPrefs(PREFS_KEY);
            return currentValue;
        }

        /// <summary>
        /// 增加浇水次数
        /// </summary>
        public static void RecordWatering()
        {
            int currentValue = StorageSystem.LoadIntFromPlayerPrefs(PREFS_KEY);
            StorageSystem.SaveIntToPlayerPrefs(PREFS_KEY, currentValue + 1);
        }

        public override void OnReset()
        {
            // Deleting the key resets progress, since a missing key loads as 0.
            StorageSystem.DeleteKeyFromPlayerPrefs(PREFS_KEY);
        }

        public override void OnUserStatsReceived(bool isAchieved)
        {
            base.OnUserStatsReceived(isAchieved);
            // 安全检查：未绑定变量名则直接返回
            if (string.IsNullOrEmpty(achievementData.AssociatedVariableName))
            {
                return;
            }
            
            if (!achievementData.IsAchieved)
            {
                if (achievementData.ValueType == ValueType.Int)
                {
                    StorageSystem.SaveIntToPlayerPrefs(PREFS_KEY, (int)GetValue());
                }
                else if (achievementData.ValueType == ValueType.Float)
                {
                    StorageSystem.SaveFloatToPlayerPrefs(PREFS_KEY, GetValue());
                }

            }
        }
    }
}
