/*
 * On spawn, pushes the doll along +x with a force of 20 and keeps its box collider as a trigger
 * for 0.4 seconds, so it passes through colliders before turning solid.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrnamentBigSofBearDoll : MonoBehaviour
{
    private Vector2 forceDirection = new Vector2(1f, 0f);
    private Rigidbody2D rigidBody2D;
    private BoxCollider2D boxCollider2D;

    private void Awake()
    {
        boxCollider2D = GetComponent<BoxCollider2D>();
        rigidBody2D = GetComponent<Rigidbody2D>();
        rigidBody2D.AddForce(20 * forceDirection);
        StartCoroutine(DelayTrigger());
    }

    IEnumerator DelayTrigger()
    {
        boxCollider2D.isTrigger = true;
        yield return new WaitForSeconds(0.4f);
        boxCollider2D.isTrigger = false;
    }
}
