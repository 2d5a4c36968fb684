/*
 * Asset holding status bar sprites: enabled and disabled pairs for collect and sell, plus the sell
 * sprites for ornaments and mushrooms.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptObject/UI/StatusBar")]
public class StatusBarConfigs : ScriptableObject
{
    public Sprite collectEnable;
    public Sprite collectDisable;
    public Sprite sellEnable;
    public Sprite sellDisable;
    public Sprite ornamentSellSprite;
    public Sprite mushroomSellSprite;
}
