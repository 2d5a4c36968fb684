/*
 * Ground variant that adds an inspector-set mushroom layer index to the inherited edge collider.
 */
using UnityEngine;

[RequireComponent(typeof(EdgeCollider2D))]
public class OrnamentGround : Ground {
    [SerializeField]
    public int mushroomLayerIndex;
}
