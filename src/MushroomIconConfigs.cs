/*
 * Asset holding the three mushroom status icon sprites, created from the
 * ScriptObject/UI/MushroomIcon menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptObject/UI/MushroomIcon")]
public class MushroomIconConfigs : ScriptableObject
{
    public Sprite wateringIcon;
    public Sprite wiltIcon;
    public Sprite lackOfWaterIcon;
}
