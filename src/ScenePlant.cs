/*
 * Fills the list with every SpriteRenderer on this object and its children at Awake, and tints
 * them all with one color on request.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScenePlant : MonoBehaviour
{
    public List<SpriteRenderer> plantSprites = new();

    void Awake()
    {
        GetComponentsInChildren(plantSprites);
    }

    public void SetPlantMask(Color color)
    {
        foreach (var t in plantSprites)
        {
            t.color = color;
        }
    }

}
