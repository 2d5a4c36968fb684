/*
 * Handles right-clicks on empty space as distinct from clicks on fixed placed objects, and checks
 * whether there is room to place an object by casting horizontal rays. It nudges the position away
 * from an obstacle on one side and tints the preview sprite to show the result. The manager's
 * scale follows GameObjectScaleControl.CurrentScale whenever the camera size changes. Other
 * scripts subscribe to the empty-space actions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class DragInputManager : MonoSingleton<DragInputManager>
{
    /// <summary>
    /// Scanned on each right-click to find a fixed object under the mouse.
    /// </summary>
    public List<DragObjectController> placeObjectsList=new List<DragObjectController>(); // 可以摆放的物件列表
    public SpriteRenderer targetObjectSpriteRenderer; // 当前目标对象
    private Collider2D _colliderHit; // 当前射线击中的碰撞体
    private LayerMask _placeObjectLayer; // 摆放物体的层级
    protected override void Awake()
    {
        base.Awake();
        CameraSizeAdapter.OnCameraSizeChanged += OnScaleChange;
        // This layer mask is used only by IsMouseOverThisObject.
        _placeObjectLayer = LayerMask.GetMask("PlaceObject");
        transform.localScale = new Vector3(1, 1, 1) * GameObjectScaleControl.CurrentScale;
    }

    private void OnScaleChange()
    {
        transform.localScale = new Vector3(1, 1, 1)*GameObjectScaleControl.CurrentScale;
    }

    private void OnDestroy()
    {
        // The event is static, so it must be removed or it keeps calling this destroyed manager.
        CameraSizeAdapter.OnCameraSizeChanged -= OnScaleChange;
    }

    private bool _isRightClickHolding;  // 是否正在右键按住状态


    public Action OnRightClickDownEmpty;    // 右键按下时触发(点击空白区域)
    public Action OnRightClickHoldingEmpty; // 右键按住时触发(长按空白区域)
    public Action OnRightClickUpEmpty; // 右键松开时触发(点击空白区域)
    
    public Color canPlaceColor;
    public Color canNotPlaceColor;


    /// <summary>
    /// Moves this transform to the possibly adjusted hitPosition and colors the preview.
    /// targetObjectSpriteRenderer must be assigned.
    /// </summary>
    public bool CheckEnoughWidthWithTips(ref Vector2 hitPosition,float checkLength, LayerMask colliderLayer)
    {
        if(CheckIsEnoughWidth(ref hitPosition,checkLength,colliderLayer))
        {
            // 如果左右两边都没有碰撞体，说明可以摆放
            targetObjectSpriteRenderer.color = canPlaceColor;
            transform.position = hitPosition;
            return true;
        }
        else
        {
            // 如果左右两边都有碰撞体，说明不能摆放
            targetObjectSpriteRenderer.color = canNotPlaceColor;
            transform.position = hitPosition;
            return false;
        }
    }

    /// <summary>
    /// Casts a ray of checkLength in each direction. If only one side is blocked, it shifts the
    /// point away so that side's hit is just beyond checkLength, then checks both sides again. If
    /// both sides are blocked, it returns false without moving the point.
    /// </summary>
    public bool CheckIsEnoughWidth(ref Vector2 hitPosition, float checkLength, LayerMask colliderLayer)
    {
        var raycastHit2DRight = Physics2D.Raycast(hitPosition, Vector2.right, checkLength, colliderLayer);
        var raycastHit2DLeft = Physics2D.Raycast(hitPosition, Vector2.left, checkLength, colliderLayer);

        if (raycastHit2DRight == false && raycastHit2DLeft == false)
        {
            return true;
        }
        else if (raycastHit2DRight == false && raycastHit2DLeft != false)
        {
            // With checkLength 1 and a left hit 0.4 away, the point moves right by 1 - 0.4 + 0.01
            // = 0.61, leaving the left obstacle 1.01 away.
            hitPosition = hitPosition + Vector2.right * (checkLength-(hitPosition-raycastHit2DLeft.point).magnitude+0.01f);

            // The shift can bring the right side into range, in which case the result is false.
            return CheckSidesAreClear(hitPosition, checkLength, colliderLayer);
        }
        else if (raycastHit2DLeft == false && raycastHit2DRight != false)
        {
            hitPosition = hitPosition + Vector2.left * (checkLength - (hitPosition - raycastHit2DRight.point).magnitude + 0.01f);

            return CheckSidesAreClear(hitPosition, checkLength, colliderLayer);
        }
        else
        {
            // Both rays hit, so there is no room and hitPosition is unchanged.
            return false;
        }
    }
    
    private bool CheckSidesAreClear(Vector2 position,float checkLength, LayerMask colliderLayer)
    {
        var raycastHit2DRight = Physics2D.Raycast(position, Vector2.right, checkLength, colliderLayer);
        var raycastHit2DLeft = Physics2D.Raycast(position, Vector2.left, checkLength, colliderLayer);

        if (raycastHit2DRight == false && raycastHit2DLeft == false)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    void Update()
    {
        // 右键按下时检查
        if (Input.GetMouseButtonDown(1))
        {
            // 检查是否点击在不可移动的PlaceObject上
            foreach (var placeObject in placeObjectsList)
            {
                // Only objects that cannot move are checked. The first one under the mouse gets
                // OnBeginHold, and the method returns before the holding flag is set, so no
                // empty-space down or up event fires.
                if (IsMouseOverThisObject(placeObject.gameObject) && !placeObject._canMove)
                {
                    placeObject.OnBeginHold?.Invoke();
                    return; // 不触发空白区域事件
                }
            }
            
            // 未点击任何不可移动的PlaceObject，触发空白区域事件
            _isRightClickHolding = true;
            // Setting the flag lets the matching button-up event fire later.
            OnRightClickDownEmpty?.Invoke();
        }

        // 右键松开检测
        if (_isRightClickHolding && Input.GetMouseButtonUp(1))
        {
            // The up event fires only after an empty-space down event.
            OnRightClickUpEmpty?.Invoke();
            _isRightClickHolding = false;
        }
    }
    
    /// <summary>
    /// 检查鼠标是否悬浮在当前物体上
    /// </summary>
    /// <returns></returns>
    public bool IsMouseOverThisObject(GameObject gameObject)
    {
        // 获取鼠标的世界坐标
        Vector3 mouseWorldPos = MonoSingleton<GameManager>.Instance.mainCamera.ScreenToWorldPoint(Input.mousePosition);
        // Z is zeroed to put the point on the 2D plane. OverlapPoint returns one collider on the
        // PlaceObject layer, which matches if it is the object itself or a direct child of it.
        mouseWorldPos.z = 0; // 强制 Z 轴为 0
        
        // 进行 2D 射线检测 (仅检测指定 LayerMask)
        _colliderHit = Physics2D.OverlapPoint(mouseWorldPos, _placeObjectLayer);

        // 判断是否悬浮在当前物体上
        return _colliderHit &&
               (_colliderHit.gameObject == gameObject || _colliderHit.gameObject.transform.parent == gameObject.transform);
    }
}
