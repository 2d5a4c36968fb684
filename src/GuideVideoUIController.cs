/*
 * Shows and hides the guide video canvas, sets its description text, and lets the player drag the
 * canvas while keeping the offset from where it was grabbed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class GuideVideoUIController : MonoBehaviour,IBeginDragHandler,IDragHandler
{
    public GameObject VideoCanvas;  // 视频播放Canvas
    public TextMeshProUGUI VideoDescriptionText;  // 视频描述文本

    private RectTransform _rectTransform;  // 视频Canvas的RectTransform
    private Vector3 _pointerOffset;  // 鼠标指向偏移量

    private void Awake()
    {
        if(VideoCanvas)
        {
            _rectTransform = VideoCanvas.GetComponent<RectTransform>();
            // The canvas starts hidden until GuideVideoController toggles it on.
            VideoCanvas.SetActive(false);  // 初始状态下隐藏视频Canvas
        }
    }

    private void OnEnable()
    {

    }

    public void ToggleVideoCanvas(bool active)
    {
        if (VideoCanvas != null)
        {
            VideoCanvas.SetActive(active);
        }
    }

    public void UpdateVideoDescription(string description)
    {
        if (VideoDescriptionText != null)
        {
            VideoDescriptionText.text = description;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // A null camera makes the conversion treat the canvas as screen-space overlay.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_rectTransform, eventData.position, null,
                out var pointerPosition))
        {
            // Storing the grab offset keeps the panel from jumping so its pivot sits under the
            // pointer.
            _pointerOffset = _rectTransform.position - pointerPosition;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_rectTransform, eventData.position, null,
                out var pointerPosition))
        {
            _rectTransform.position = _pointerOffset + pointerPosition;
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        if (focus) return;
        // Losing application focus hides the canvas.
        VideoCanvas?.SetActive(false);
    }

    private void OnDisable()
    {
        VideoCanvas.SetActive(false);
    }
}
