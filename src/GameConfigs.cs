/*
 * Config asset holding the default reference resolution.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptObject/Single/OrnamentSO")]
public class GameConfigs : ScriptableObject
{
    [Header("默认分辨率")]
    public Vector2 defaultReference;
}
