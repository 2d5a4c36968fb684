/*
 * Shows highlightImage only while the Toggle on this GameObject is on, by listening for its value
 * changes from Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class EggScript : MonoBehaviour {
    public Image highlightImage;
    [HideInInspector] public Toggle eggToggle;

    void Awake()
    {
        eggToggle = GetComponent<Toggle>();
        eggToggle.onValueChanged.AddListener(OnToggleChanged);
    }

    void OnToggleChanged(bool isOn)
    {
        highlightImage.enabled = isOn;
    }

}
