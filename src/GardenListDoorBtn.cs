/*
 * Plays the "GardenOpenDoor" sound when the pointer enters this object and "GardenEnterDoor" when
 * it is pressed on it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GardenListDoorBtn : MonoBehaviour,IPointerEnterHandler,IPointerDownHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        MonoSingleton<AudioManager>.Instance.PlaySFX("GardenOpenDoor");
    }
    
    public void OnPointerDown(PointerEventData eventData)
    {
        MonoSingleton<AudioManager>.Instance.PlaySFX("GardenEnterDoor");
    }
    
    
}
