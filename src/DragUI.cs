/*
 * Moves a UI element with the pointer so that the spot first grabbed stays under the pointer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragUI : MonoBehaviour, IBeginDragHandler, IDragHandler
{
    private RectTransform _rectTransform;
    private Vector3 _pointerOffset;

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_rectTransform, eventData.position, null, out Vector3 pointer))
        {
            // The offset is stored once for each drag. Without it, the element's pivot would jump
            // to the pointer. A null camera suits a Screen Space Overlay canvas.
            _pointerOffset = _rectTransform.position - pointer;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_rectTransform, eventData.position, null, out Vector3 pointer))
        {
            _rectTransform.position = _pointerOffset + pointer;
        }
    }
}
