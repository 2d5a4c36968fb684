using UnityEngine;

//튜토리얼 내 OK 버튼 제어에 사용된 스크립트입니다.
public class tutorialOK : MonoBehaviour
{
    private Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    //애니메이션 재생 후 오브젝트 비활성화
    public void OkAnimateFinish()
    {
        // Rewind layer 0's current state so the next activation replays from the start.
        animator.Play(animator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, 0f);
        gameObject.SetActive(false);
    }
}
