/*
 * Stores whether the hidden doll was found as a PlayerPrefs flag and uses it to check a Steam
 * achievement. The static recorder sets the flag, and OnCheck triggers the achievement once the
 * flag is true. GetRunTimeValue reports the flag as 1 or 0. While the achievement is still locked,
 * OnUserStatsReceived writes GetValue() under the same key.
 */
using UnityEngine;

namespace SteamSDK.SO
{

    /// <summary>
    /// 拿到神秘公仔，(变量名IsFoundDollNew)
    /// </summary>
    [CreateAssetMenu(fileName = "FindCreditsDollAchievementSO", menuName = "创建Steam成就SO/获得神秘公仔", order = 2)]
    public class FindCreditsDollAchievementSO : SteamAchievementDataSO
    {
        /// <summary>
        /// 本地存储PlayerPrefs的Key（新版本）
        /// </summary>
        private const string PREFS_KEY = "IsFoundDollNew";

        /// <summary>
        /// 触发成就的检查方法
        /// </summary>
        public override bool OnCheck()
        {
            // An achievement that is already unlocked returns false without reading the flag.
            if (achievementData.IsAchieved)
            {
                return false;
            }
            //读取本地存储的数值
            bool currentValue = StorageSystem.LoadBoolFromPlayerPrefs(PREFS_KEY);
            if (currentValue)
            {
                OnTriggerAchievement();
                return true;
            }

            return false;
        }

        public override float GetRunTimeValue()
        {
            bool currentValue = StorageSystem.LoadBoolFromPlayerPrefs(PREFS_KEY);
            // Progress is reported as a float, so a found doll maps to 1 and a missing one to 0.
            return currentValue ? 1 : 0;
        }

        /// <summary>
        /// 记录是否拿到公仔（新版本）
        /// </summary>
        public static void RecordDollCount()
        {
            // This call takes the value before the key, unlike SaveIntToPlayerPrefs. The flag is
            // only ever set to true here, and OnReset is what clears it.
            StorageSystem.SaveBoolToPlayerPrefs(true, PREFS_KEY);
        }

        public override void OnReset()
        {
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
            
            // While the achievement is locked, the key is overwritten with GetValue(). The value
            // is cast to int for Int achievements and kept as a float for Float ones, and any
            // other value type leaves the key untouched.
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
