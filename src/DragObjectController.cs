/*
 * Lets a placed object be picked up and moved. Once OnBeginHold has armed it, holding the right
 * mouse button over the object fills a grab indicator, and after rightMouseHoldTimeDuration a drag
 * starts. While dragging, the object follows the cursor, a downward ray finds the ground below it,
 * and DragInputManager checks that there is room. Left click snaps the object to that point and
 * raises OnPlace; right click puts it back where the drag began and raises OnCancel.
 * GameManager.IsDragging is true for the length of each drag.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class DragObjectController : MonoBehaviour
{
    public GameObject hitObject;
    public Sprite targetSprite;
    public BoxCollider2D placeCollider;
    [SerializeField] private LayerMask groundLayer;
    [SerializeField] public LayerMask colliderLayer;
    public float rightMouseHoldTimeDuration = 0.5f;
    public float raycastLength = 50f;
    [SerializeField] private float _holdRightButtonTimer;
    public bool _canMove;
    [SerializeField] private Vector3 _startPosition;
    private Vector3 _dragPos;
    private Vector2 _targetPosition;
    private float _sidesCheckLength;
    private Vector2 _zeroVector = Vector2.zero;
    private readonly Vector2 _defaultPos = new Vector2(0, -1000);
    private bool isRightClickHolding;

    public System.Action<GameObject> OnCancel;
    public System.Action<GameObject> OnPlace;
    public System.Action OnRightClick;
    public System.Action OnBeginHold;
    public System.Action OnHolding;
    public System.Action OnCancelHold;
    public System.Action OnBeginDrag;
    public System.Action OnRotateObject;

    private void Awake()
    {
        UpdateRange();
        // Hold detection stays off until some caller invokes OnBeginHold, which sets
        // isRightClickHolding.
        OnBeginHold += OnBeginHoldFunc;
        MonoSingleton<DragInputManager>.Instance.targetObjectSpriteRenderer.flipX = IsFlipped();
    }

    private void Update()
    {
        // Runs before the drag check, so a hold that completes this frame lets the code below move
        // the object in the same frame.
        HandleRightMouseButtonHold();

        if (!_canMove)
            return;

        _dragPos = MonoSingleton<GameManager>.Instance.mainCamera.ScreenToWorldPoint(Input.mousePosition);
        _dragPos.z = transform.position.z;
        transform.position = _dragPos;

        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, raycastLength, groundLayer);

        // A ray that hits nothing reports a zero point, which is read as no ground and sends the
        // target to the far-off default.
        if (hit.point == _zeroVector)
            _targetPosition = _defaultPos;
        else
            _targetPosition = hit.point;

        // 将checkEnough移动到update中，为了能实时根据鼠标位置判断当前位置是否能放下物品
        MonoSingleton<DragInputManager>.Instance.CheckEnoughWidthWithTips(ref _targetPosition, _sidesCheckLength,
            colliderLayer);

        if (Input.GetKeyDown(KeyCode.R))
        {
            // Flips the horizontal scale between 1 and -1; y and z are reset to 1 each time.
            transform.localScale = new Vector3(IsFlipped() ? 1 : -1, 1, 1);
            MonoSingleton<DragInputManager>.Instance.targetObjectSpriteRenderer.flipX = IsFlipped();
            OnRotateObject?.Invoke();
        }

        if (Input.GetMouseButtonDown(1))
        {
            MonoSingleton<DragInputManager>.Instance.targetObjectSpriteRenderer.sprite = null;
            CancelDrag();
        } //右键取消拖拽并撤回物品
        else if (Input.GetMouseButtonDown(0))
        {
            // The width check also runs every frame above to show tips; here its result decides
            // whether placement happens. It takes the target by ref, so it may move the point
            // before the object is snapped there.
            if (!MonoSingleton<DragInputManager>.Instance.CheckEnoughWidthWithTips(ref _targetPosition,
                    _sidesCheckLength,
                    colliderLayer))
                return;

            // A ground collider is required because OnPlace passes on the object the ray hit.
            if (hit.collider == null)
                return;

            hitObject = hit.collider.gameObject;
            transform.position = new Vector3(_targetPosition.x, _targetPosition.y, transform.position.z);

            _canMove = false;
            MonoSingleton<GameManager>.Instance.IsDragging = false;
            _holdRightButtonTimer = 0;
            MonoSingleton<DragInputManager>.Instance.targetObjectSpriteRenderer.sprite = null;
            OnPlace?.Invoke(hitObject);
        } //左键确认拖拽
    }

    private void OnBeginHoldFunc()
    {
        isRightClickHolding = true;
    }

    private void HandleRightMouseButtonHold()
    {
        if (!isRightClickHolding)
        {
            return;
        }
        // The !_canMove condition stops the hold from counting during a drag, so DragItem is not
        // called again on the frames after it starts one.
        if (Input.GetMouseButton(1) && !_canMove &&
            MonoSingleton<DragInputManager>.Instance.IsMouseOverThisObject(this.gameObject))
        {
            if (_holdRightButtonTimer >= 0.1f)
            {
                MonoSingleton<IconTip>.Instance.isShowing = true;
            }

            _holdRightButtonTimer += Time.deltaTime;

            // 图片更新
            MonoSingleton<IconTip>.Instance.grabProcess.fillAmount = _holdRightButtonTimer / rightMouseHoldTimeDuration;
            // Example: with the default 0.5 s duration, a timer of 0.25 s gives a fill of 0.5; the
            // tip is shown from the frame after the timer passes 0.1 s.
            MonoSingleton<IconTip>.Instance.ApplyShakeEffect(_holdRightButtonTimer / rightMouseHoldTimeDuration);

            if (_holdRightButtonTimer >= rightMouseHoldTimeDuration)
            {
                DragItem();
                MonoSingleton<IconTip>.Instance.HideGrabArrow();
            }
        }
        else
        {
            // 右键点击完成条件之后进行重置
            if (Input.GetMouseButtonUp(1))
            {
                // Releasing the right button disarms hold detection, so OnBeginHold must be raised
                // again before the next grab.
                isRightClickHolding = false;
                _holdRightButtonTimer = 0;
                MonoSingleton<IconTip>.Instance.HideGrabArrow();
                OnCancelHold?.Invoke();
            }
        }
    }

    public void DragItem()
    {
        OnBeginDrag?.Invoke();
        _canMove = true;
        MonoSingleton<GameManager>.Instance.IsDragging = true;
        // The start position is captured here so that CancelDrag can put the object back.
        _startPosition = transform.position;
        MonoSingleton<DragInputManager>.Instance.targetObjectSpriteRenderer.sprite = targetSprite;
        MonoSingleton<DragInputManager>.Instance.targetObjectSpriteRenderer.flipX = IsFlipped();
    }

    private void CancelDrag()
    {
        transform.position = _startPosition;
        _canMove = false;
        MonoSingleton<GameManager>.Instance.IsDragging = false;
        _holdRightButtonTimer = 0;
        OnCancel?.Invoke(hitObject);
    }

    public void UpdateRange()
    {
        // Half the placement collider's width times the shared scene scale; for example, a width
        // of 3 at scale 2 gives 3. Within this class it is called only from Awake, so it has to be
        // called again after the scale changes.
        _sidesCheckLength = placeCollider.size.x / 2 * GameObjectScaleControl.CurrentScale;
    }

    public bool IsFlipped()
    {
        return Mathf.Approximately(transform.localScale.x, -1f);
    }

    private void OnDrawGizmos()
    {
    }
}
