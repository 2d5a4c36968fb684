/*
 * Shows a letter button that runs a caller-supplied action, unless the saved data says message
 * tips should never be shown; in that case the object hides itself on enable and ShowLetter does
 * nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LetterMessage : MonoBehaviour
{
    public Button letterButton;
    
    private void OnEnable()
    {
        // Before the save data exists, the object keeps its current state.
        if (MonoSingleton<SaveManager>.Instance.gameData == null)
        {
            return;
        }
        
        if (MonoSingleton<SaveManager>.Instance.gameData.neverShowMessageTip)
        {
            gameObject.SetActive(false);
        }
    }

    public void ShowLetter(UnityAction action)
    {
        if (MonoSingleton<SaveManager>.Instance.gameData.neverShowMessageTip)
        {
            return;
        }

        letterButton.gameObject.SetActive(true);
        // Clearing old listeners first means only the latest action runs on click.
        letterButton.onClick.RemoveAllListeners();
        letterButton.onClick.AddListener(action);
    }
}
