/*
 * Keeps a running count of animal interactions in PlayerPrefs and uses it to check a Steam
 * achievement. Gameplay code calls the static recorder to raise the stored count, and OnCheck
 * compares that count with requiredNum. When stats arrive and the achievement is still locked,
 * OnUserStatsReceived replaces the local count with GetValue().
 */
using UnityEngine;

namespace SteamSDK.SO
{

    /// <summary>
    /// 累计X(Int)次，(变量名AnimalClickCountNew)
    /// </summary>
    [CreateAssetMenu(fileName = "AnimalClickCountAchievementSO", menuName = "创建Steam成就SO/交互了X次小动物", order = 2)]
    public class AnimalClickCountAchievementSO : SteamAchievementDataSO
    {
        /// <summary>
        /// 本地存储PlayerPrefs的Key（新版本）
        /// </summary>
        private const string PREFS_KEY = "AnimalClickCountNew";

        /// <summary>
        /// 触发成就的检查方法
        /// </summary>
        public override bool OnCheck()
        {
            // An achievement that is already unlocked is never triggered again, so later checks
            // return false without reading the count.
            if (achievementData.IsAchieved)
            {
                return false;
            }
            //读取本地存储的数值
            int currentValue = StorageSystem.LoadIntFromPlayerPrefs(PREFS_KEY);
            // Reaching the threshold is enough: with requiredNum 10, a stored count of 10 triggers
            // and returns true, while 9 does not.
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
        /// 增加交互次数（新版本）
        /// </summary>
        public static void RecordAnimalClickCount()
        {
            // The count is read and then written back one higher in two separate steps, so a
            // stored 4 becomes 5.
            int currentValue = StorageSystem.LoadIntFromPlayerPrefs(PREFS_KEY );
            StorageSystem.SaveIntToPlayerPrefs(PREFS_KEY, currentValue + 1);
        }

        public override void OnReset()
        {
            // The key is deleted instead of being set to zero, which removes the stored count.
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
            
            // The local count is replaced only while the achievement is locked. The Int branch
            // casts GetValue() to int, so 7.9 is stored as 7.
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
