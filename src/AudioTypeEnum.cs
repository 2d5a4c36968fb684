/// <summary>
/// Kind tag of an Audio entry; AudioManager sorts its sounds by its bgm and sfx arrays instead.
/// </summary>
public enum AudioTypeEnum
{
}
