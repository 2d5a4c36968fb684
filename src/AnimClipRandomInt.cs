/*
 * When the animator enters the state, writes Random.Range(minInt, maxInt) into the
 * DefaultIntRandom integer parameter.
 */
using UnityEngine;

public class AnimClipRandomInt : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The integer overload excludes maxInt, so minInt 0 and maxInt 3 give 0, 1 or 2, and equal
        // bounds always give minInt.
        animator.SetInteger(DefaultIntRandom, Random.Range(minInt, maxInt));
    }

    [SerializeField] private int minInt = 0;
    [SerializeField] private int maxInt = 0;
    
    private static readonly int DefaultIntRandom = Animator.StringToHash("DefaultIntRandom");
}
