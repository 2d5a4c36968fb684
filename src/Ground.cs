/*
 * Base for 2D ground objects: Awake caches the required EdgeCollider2D, and subclasses override
 * Awake or the getter.
 */
using UnityEngine;

[RequireComponent(typeof(EdgeCollider2D))]
public class Ground : MonoBehaviour {
    protected EdgeCollider2D groundEdgeCollider;

    protected virtual void Awake() {
        groundEdgeCollider = GetComponent<EdgeCollider2D>();
    }

    public virtual EdgeCollider2D GetGroundEdgeCollider() {
        return groundEdgeCollider;
    }
}
