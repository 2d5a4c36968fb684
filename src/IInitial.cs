/*
 * Base component whose Initialize GameManager calls during its Awake.
 */
using UnityEngine;

public abstract class IInitial : MonoBehaviour
{
    public abstract void Initialize();
}
