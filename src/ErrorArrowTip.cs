/*
 * Shows one of two error arrows at a given position for two seconds, then hides it again. Both
 * arrows start hidden in Awake, and each show method is a coroutine that does nothing until it is
 * run, for example with StartCoroutine.
 */
using System.Collections;
using UnityEngine;

public class ErrorArrowTip : MonoBehaviour
{
    /// <summary>
    /// First Animator found on this object or its children; its game object is the arrow that
    /// ShowErrorTip toggles.
    /// </summary>
    private Animator errorArrowAnimator;

    public Animator errorArrowAnimator2;

    //等待时间
    private WaitForSeconds arrowWaitForSeconds = new WaitForSeconds(2f);

    /// <summary>
    /// 当脚本实例被载入时调用
    /// </summary>
    void Awake()
    {
        //初始化组件
        errorArrowAnimator = GetComponentInChildren<Animator>();
        //将物体设定为不可见
        errorArrowAnimator.gameObject.SetActive(false);
        //将物体设定为不可见
        errorArrowAnimator2.gameObject.SetActive(false);
    }

    /// <summary>
    /// 显示错误提示
    /// </summary>
    public IEnumerator ShowErrorTip(Vector3 position)
    {
        //将物体设定为可见
        errorArrowAnimator.gameObject.SetActive(true);
        // The first arrow is placed by moving this whole object, while ShowSecondErrorTip moves
        // only the second arrow.
        transform.position = position;
        yield return arrowWaitForSeconds;
        HideErrorTip();
    }

    public void HideErrorTip()
    {
        //将物体设定为不可见
        errorArrowAnimator.gameObject.SetActive(false);
    }

    /// <summary>
    /// 显示错误提示
    /// </summary>
    public IEnumerator ShowSecondErrorTip(Vector3 position)
    {
        //将物体设定为可见
        errorArrowAnimator2.gameObject.SetActive(true);
        errorArrowAnimator2.transform.position = position;
        yield return arrowWaitForSeconds;
        HideErrorTip2();
    }

    public void HideErrorTip2()
    {
        //将物体设定为不可见
        errorArrowAnimator2.gameObject.SetActive(false);
    }
}
