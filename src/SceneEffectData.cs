/*
 * Asset describing one scene effect: its prefab, sort order, local position and a night-only flag.
 */
using UnityEngine;

//场景特效数据
[CreateAssetMenuAttribute(menuName = "ScriptObject/Scenes/SceneEffectData")]
public class SceneEffectData : ScriptableObject
{
    public GameObject effectPrefab;
    public int layerSortOrder;        // 特效层级
    public Vector2 localPosition;
    public bool isOnlyPlayAtNight;
}
