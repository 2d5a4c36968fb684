/*
 * Passes InvisibleErrorCross calls on to OnAnimationEnd, which ErrorCross uses to hide itself.
 */
using System;
using UnityEngine;

public class ErrorCrossHideAnimEvent : MonoBehaviour
{
    public Action OnAnimationEnd;

    public void InvisibleErrorCross()
    {
        OnAnimationEnd?.Invoke();
    }
}
