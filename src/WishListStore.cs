/*
 * Wires one button to the game manager's store-page handler and the close button to hiding this
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class WishListStore : MonoBehaviour
{
    [SerializeField] private Button wishListButton;
    [SerializeField] private Button closeButton;

    private void Start()
    {
        wishListButton.onClick.AddListener(MonoSingleton<GameManager>.Instance.OnOpenStorePageClicked);
        closeButton.onClick.AddListener(CloseButton);
    }

    private void CloseButton()
    {
        gameObject.SetActive(false);
    }
}
