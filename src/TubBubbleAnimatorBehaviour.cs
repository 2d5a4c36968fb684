/*
 * Each time its state is entered, sets the animator's Default1Speed to a random value between
 * minFloat and maxFloat.
 */
using UnityEngine;

public class TubBubbleAnimatorBehaviour : StateMachineBehaviour
{
    [SerializeField]
    private float minFloat;

    [SerializeField]
    private float maxFloat;
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetFloat("Default1Speed", Random.Range(minFloat, maxFloat));
    }
}
