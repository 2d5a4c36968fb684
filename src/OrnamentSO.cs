/*
 * Authoring data for an ornament: name ID, price, catalogue and in-scene sprites, prefab, and its
 * sorting layer and position within that layer.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptObject/OrnamentSO")]
public class OrnamentSO : ScriptableObject
{
    [Header("摆件名字ID")]
    public uint objectNameID;
    [Header("摆件价格")]
    public int objectPrice;
    /// <summary>
    /// No header, unlike the other fields.
    /// </summary>
    public string objectID;
    [Header("图鉴摆件图标")]
    public Sprite ornamentCatalogSprite;
    [Header("摆件大图图片")]
    public Sprite ornamentCatalogBigSprite;
    [Header("摆件Sprites")]
    public List<Sprite> objectBaseSprite;
    [Header("摆件预制体")]
    public GameObject prefab;
    [Header("摆件所在层级")]
    public OrnamentLayer ornamentLayer;
    [Header("所在层级中的排序 越大越后面")]
    public int layerIndex;
    [Header("是否不可以购买")]
    public bool cantBuy;
}
