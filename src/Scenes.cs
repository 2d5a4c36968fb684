/*
 * Scene asset grouping time-of-day data, back and front grass sprites, scene effect assets and a
 * plant prefab.
 */
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu(menuName = "ScriptObject/Scenes/ScenesSO")]
public class Scenes : ScriptableObject
{
    public List<SceneDayTimeData> dayTimeData;
    public List<Sprite> backGrass;
    public List<Sprite> frontGrass;

    //场景特效
    [Header("场景特效")]
    public SceneEffectData[] sceneEffects;
    public GameObject scenePlantPrefab;
}
