using System;

namespace SteamSDK
{
    /// <summary>
    /// One achievement as Steam knows it: its API name (the key the game checks it by), the Steam
    /// stat that shows its progress, and whether it is unlocked.
    /// </summary>
    [Serializable]
    public class AchievementData
    {
        public string AchievementID;
        public string AssociatedVariableName;
        public ValueType ValueType;
        public bool IsAchieved;
    }
}
