/*
 * Toggles a garden-name input field between read-only and editable through one button that appears
 * only while the pointer is over the area. isActivating records which mode the field is in. Each
 * click switches the mode and swaps the button's normal and pressed sprites to match.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GardenNameChangeArea:MonoBehaviour,IPointerEnterHandler,IPointerExitHandler
{
     public Sprite normalSprite;
     public Sprite normalPressSprite;
     public Sprite editingButtonSprite;
     public Sprite pressEditingButtonSprite;
     public Button changeButton;
     /// <summary>
     /// True while the field is editable; EditText reads it to decide which way to switch.
     /// </summary>
     public bool isActivating = false;

     private void Awake()
     {
         changeButton.onClick.AddListener(EditText);
     }

     private void EditText()
     {
         if (!isActivating)
         {
             inputField.interactable = true;
             OnEditText();
             inputField.Select();
             inputField.ActivateInputField();
         }
         else
         {
             OnEndEdit();
             inputField.DeactivateInputField();
             inputField.interactable = false;
         }
     }

     private void OnEditText()
     {
         isActivating = true;
         changeButton.image.sprite = editingButtonSprite;
         // SpriteState is a struct, so it is copied, changed and assigned back for the new pressed
         // sprite to take effect.
         var spritestate= changeButton.spriteState;
         spritestate.pressedSprite = pressEditingButtonSprite;
         changeButton.spriteState = spritestate;
     }
     private void OnEndEdit()
     {
         isActivating = false;
         changeButton.image.sprite = normalSprite;
         var spritestate= changeButton.spriteState;
         spritestate.pressedSprite = normalPressSprite;
         changeButton.spriteState = spritestate;
     }

     public void OnPointerEnter(PointerEventData eventData)
     {
         changeButton.gameObject.SetActive(true);
     }
     public void OnPointerExit(PointerEventData eventData)
     {
         changeButton.gameObject.SetActive(false);
     }

     public TMP_InputField inputField;
}
