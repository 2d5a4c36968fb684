/*
 * Declares a component with no members, so attaching it adds no behavior.
 */
using UnityEngine;
using UnityEngine.Events;

public class OrnamentCan : MonoBehaviour
{

    
}
