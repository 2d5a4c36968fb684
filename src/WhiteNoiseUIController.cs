/*
 * A draggable panel that connects per-sound toggles and volume sliders, plus an optional master
 * slider, to a WhiteNoiseManager. The panel hides itself in Awake, so something else must activate
 * it. Init must run before any slider or toggle is used: it stores the manager, adds the
 * listeners, then calls RefreshUI to pull the current state. Dragging moves the panel, and losing
 * application focus hides it.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

public class WhiteNoiseUIController : MonoBehaviour, IBeginDragHandler, IDragHandler
{
    [System.Serializable]
    public class WhiteNoiseItem
    {
        public string audioName;
        public Toggle toggle;
        public Slider volumeSlider;
    }

    public WhiteNoiseItem[] whiteNoiseItems;
    public Slider masterVolumeSlider;

    private WhiteNoiseManager whiteNoiseManager;
    private RectTransform _rectTransform;
    private Vector3 _pointerOffset;

    void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        gameObject.SetActive(false);
    }

    public void Init(WhiteNoiseManager manager)
    {
        whiteNoiseManager = manager;

        foreach (var item in whiteNoiseItems)
        {
            // Each foreach iteration has its own item variable, so each lambda keeps its own
            // audioName.
            item.toggle.onValueChanged.AddListener((value) => OnToggleChanged(item.audioName, value));
            item.volumeSlider.onValueChanged.AddListener((value) => OnVolumeChanged(item.audioName, value));
        }

        if (masterVolumeSlider != null)
        {
            masterVolumeSlider.onValueChanged.AddListener(OnMasterVolumeChanged);
        }

        RefreshUI();
    }

    public void RefreshUI()
    {
        foreach (var item in whiteNoiseItems)
        {
            // The WithoutNotify setters leave the listeners silent, so refreshing neither plays
            // the SFX nor writes back to the manager; a stored 0.5 shows as 5.
            item.volumeSlider.SetValueWithoutNotify(whiteNoiseManager.GetWhiteNoiseVolume(item.audioName) * 10.0f);
            item.toggle.SetIsOnWithoutNotify(whiteNoiseManager.IsPlaying(item.audioName));
        }
        
        if (masterVolumeSlider != null)
        {
            masterVolumeSlider.SetValueWithoutNotify(whiteNoiseManager.GetMasterVolume() * 10.0f);
        }
    }

    private void OnToggleChanged(string audioName, bool isOn)
    {
        whiteNoiseManager.ToggleWhiteNoise(audioName, isOn);
    }

    private void OnVolumeChanged(string audioName, float volume)
    {
        MonoSingleton<AudioManager>.Instance.PlaySFX("AudioSetting");
        whiteNoiseManager.SetWhiteNoiseVolume(audioName, volume);
    }

    private void OnMasterVolumeChanged(float volume)
    {
        MonoSingleton<AudioManager>.Instance.PlaySFX("AudioSetting");
        // A master slider value of 7 is sent to the manager as 0.7.
        whiteNoiseManager.SetMasterVolume(volume / 10.0f);
    }
    
    public float GetUIMasterVolume()
    {
        if (masterVolumeSlider != null)
        {
            return masterVolumeSlider.value / 10.0f;
        }
        // Returns 0 when no master slider is assigned.
        return 0f;
    }

    void OnDestroy()
    {
        foreach (var item in whiteNoiseItems)
        {
            // RemoveAllListeners removes only the listeners added at runtime, such as the ones
            // added in Init.
            item.toggle.onValueChanged.RemoveAllListeners();
            item.volumeSlider.onValueChanged.RemoveAllListeners();
        }
        
        if (masterVolumeSlider != null)
        {
            masterVolumeSlider.onValueChanged.RemoveAllListeners();
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // The null camera treats the event position as screen-space overlay input. The stored
        // offset keeps the grabbed point under the pointer, so a panel at (100,100) grabbed at
        // (120,90) gets an offset of (-20,10).
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_rectTransform, eventData.position, null, out Vector3 localPoint))
        {
            _pointerOffset = _rectTransform.position - localPoint;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_rectTransform, eventData.position, null, out Vector3 localPoint))
        {
            _rectTransform.position = _pointerOffset + localPoint;
        }
    }

    void OnApplicationFocus(bool focus)
    {
        // Only a loss of focus hides the panel.
        if (focus) return;

        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        gameObject.SetActive(false);
    }
}
