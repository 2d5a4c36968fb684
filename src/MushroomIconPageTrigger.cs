/*
 * Shows the mushroom icon description page while the pointer is over this element, and hides it
 * when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MushroomIconPageTrigger : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler
{
    [SerializeField] private GameObject mushroomIconDescriptionPage;

    public void OnPointerEnter(PointerEventData eventData)
    {
        mushroomIconDescriptionPage.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        mushroomIconDescriptionPage.SetActive(false);
    }
}
