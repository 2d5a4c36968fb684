/*
 * Clickable badge that starts hidden. Clicking it plays its pressed state, then one frame later
 * opens the wood box and shows the mushroom list scrolled to the most recently found mushroom.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BoxNew : MonoBehaviour
{
    public MushroomUI mushroomUI;
    Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
        gameObject.SetActive(false);
    }

    private void OnMouseDown()
    {
        animator.SetBool("onMouse", true);
        StartCoroutine(Delay());
    }

    private IEnumerator Delay()
    {
        yield return null;
        MonoSingleton<WoodBox>.Instance.OpenBox();
        mushroomUI.OpenMushroomList();
        mushroomUI.mushroomPage.ScrollTo(MonoSingleton<SaveManager>.Instance.gameData.recentNewMushroomIndex);
    }

    public void InvisibleNew()
    {
        gameObject.SetActive(false);
    }

    public void ShowNew()
    {
        gameObject.SetActive(true);
        // Clears the pressed flag so a badge shown again does not stay in its clicked state.
        animator.SetBool("onMouse", false);
    }
}
