namespace SteamSDK
{
    /// <summary>
    /// How an achievement's Steam stat is stored.
    /// </summary>
    public enum ValueType
    {
        Int,
        Float
    }
}
