/*
 * Ornament page config asset: egg prices per tier, purchase and place button sprites with their
 * pressed states, layer icons, and a list of per-tier egg rarity values.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptObject/UI/Ornament")]
public class OrnamentPageUIScriptableObject : ScriptableObject
{
    [Header("金蛋价格")]
    public int normalEggPrice;
    public int rarityEggPrice;
    public int superRarityEggPrice;
    public int epicEggPrice;
    public int legendaryEggPrice;
    public int dlcEggPrice;
        
    [Header("购买/放置按钮")]
    public Sprite purchaseButton;
    public Sprite purchaseButtonPressDown;
    public Sprite placeButton;
    public Sprite placeButtonPressDown;
        
    [Header("摆件层级图标")]
    public Sprite frontLayerIcon;
    public Sprite midLayerIcon;
    public Sprite backLayerIcon;
    
    [Header("金蛋稀有度列表，index越高蛋越好")]
    public List<eggRarity> eggRarities = new ();
}

/// <summary>
/// Five values, each limited to 0–100 in the inspector by Range; nothing here constrains their sum.
/// </summary>
[System.Serializable]
public class eggRarity
{
    [Range(0,100)]public int normalRange;
    [Range(0,100)]public int rarityRange;
    [Range(0,100)]public int epicRange;
    [Range(0,100)]public int legendaryRange;
    [Range(0,100)]public int dlcRange;
}
