/*
 * Reads its progress straight from GameManager's library total, so it keeps no count of its own
 * and has no reset or Steam read-back. The manager stores that total in the Steam stat and then
 * checks it against requiredNum.
 */
using UnityEngine;

namespace SteamSDK.SO
{

    /// <summary>
    /// 图鉴中普通蘑菇累计X(Int)个：the progress is the library itself
    /// (GameManager.currentLibraryNormalMushroomTotalNums, refreshed by the callers before the check).
    /// </summary>
    [CreateAssetMenu(fileName = "LibraryMushroomCountAchievementSO", menuName = "创建Steam成就SO/收集X个蘑菇", order = 2)]
    public class LibraryMushroomCountAchievementSO : SteamAchievementDataSO
    {
        public override bool OnCheck()
        {
            if (achievementData.IsAchieved)
            {
                return false;
            }

            if (GetRunTimeValue() >= requiredNum)
            {
                OnTriggerAchievement();
                return true;
            }

            return false;
        }

        public override float GetRunTimeValue()
        {
            return MonoSingleton<GameManager>.Instance.currentLibraryNormalMushroomTotalNums;
        }
    }
}
