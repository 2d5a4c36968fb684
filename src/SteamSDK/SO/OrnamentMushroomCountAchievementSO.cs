/*
 * Recounts, on each call, the mushrooms placed on an ornament across every garden of the save, and
 * keeps no count of its own. The manager writes that count to the Steam stat and then checks it
 * against requiredNum.
 */
using UnityEngine;

namespace SteamSDK.SO
{

    /// <summary>
    /// 摆件上的蘑菇达到X(Int)个：the progress is the number of mushrooms sitting on an ornament,
    /// over all gardens of the save.
    /// </summary>
    [CreateAssetMenu(fileName = "OrnamentMushroomCountAchievementSO", menuName = "创建Steam成就SO/摆件上放X个蘑菇", order = 2)]
    public class OrnamentMushroomCountAchievementSO : SteamAchievementDataSO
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
            int count = 0;
            foreach (var garden in MonoSingleton<SaveManager>.Instance.gameData.GardenDataDic.Values)
            {
                foreach (var mushroom in garden.currentMushrooms.Values)
                {
                    // A mushroom counts when its parentOrnamentID is set; with 3 such mushrooms in
                    // one garden and 2 in another, the result is 5.
                    if (!string.IsNullOrEmpty(mushroom.parentOrnamentID)) count++;
                }
            }

            return count;
        }
    }
}
