/*
 * Manages one placeable garden ornament: Awake caches its components and applies the garden's mask
 * color, then Start subscribes to the DragObjectController events for place, grab, rotate and
 * cancel. InitFromSo must run after Awake; it assigns a guid, maps the ornament's depth layer to a
 * collider mask, physics layer, sorting layer and z value, and writes a new save entry unless the
 * ornament is loading. Placing fixes z, marks the ornament placed, and copies its garden-local
 * position, flip state and mushrooms into the current garden's save entry. Before placement a
 * right-click deletes it. After placement a short right-click, tracked across Update and
 * FixedUpdate, opens the status bar.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class Ornament : MonoBehaviour
{
    public string guid = ""; // 每个摆件的唯一标识符

    public OrnamentSO ornamentSO;

    [HideInInspector] public int _colorIndex = 0;

    public bool isLoading = false;
    /// <summary>
    /// Set as a side effect of GetLayerMask and used as the z coordinate, from 1 for Front to 5 for
    /// Back; the default case leaves it unchanged.
    /// </summary>
    public int _placeIndexFromLayer = 0; //用于设置摆件的层级
    /// <summary>
    /// Set to true on the first OnPlace or when loading from save; while false, a right-click
    /// deletes the ornament.
    /// </summary>
    private bool isPlaced = false;
    public DragObjectController dragObjectController;
    private EdgeCollider2D _groundCollider;
    private Collider2D _OrnamentCollider;
    public Transform mushroomParent;

    [SerializeField] private BoxCollider2D placeableCollider;

    [HideInInspector] public SpriteRenderer ornamentSpriteRenderer;

    private Material _ornamentMaterial;

    /// <summary>
    /// Mushrooms sitting on this ornament; they shake on hover and placement and are saved with it.
    /// </summary>
    [HideInInspector] public List<MushRoom> mushRoomsOnOrnament = new List<MushRoom>(); //记录在摆件上的蘑菇

    public List<SpriteRenderer> ornamentSpriteRenderers;

    [SerializeField] private SpriteRenderer _ornamentRotateRenderer; //用于显示摆件旋转箭头
    private void Awake()
    {
        _OrnamentCollider = GetComponent<Collider2D>();
        dragObjectController = GetComponent<DragObjectController>();

        ornamentSpriteRenderer = GetComponent<SpriteRenderer>();
        // ornamentSpriteRenderer must be assigned before SetMaskColor below, which writes its
        // color.
        _ornamentMaterial = ornamentSpriteRenderer.material;
        
        // The color also reaches every renderer in ornamentSpriteRenderers and any
        // OnChangeMaskColor listener.
        SetMaskColor(Garden.Instance.gardenMaskColor);
        
    }

    private void Start()
    {
        dragObjectController.OnPlace += OnPlace;
        dragObjectController.OnPlace += OrnamentPlaceAudio;
        dragObjectController.OnBeginDrag += OrnamentGrabAudio;
        dragObjectController.OnRotateObject += OnRotateOrnament;
        dragObjectController.OnCancel += HideRotateTip;
    }
    
    private void HideRotateTip(GameObject hitObject)
    {
        _ornamentRotateRenderer.enabled = false;
    }

    public bool isStatusShow = false; //显示状态栏的条件

    private float _holdRightButtonTimer; //右键长按时间
    private bool _isPushRightButton; //用于判断是否是长按

    private bool _mouseButtonDownThisFrame; //下一帧检测鼠标按下事件
    private bool _mouseButtonUpThisFrame; //下一帧检测鼠标抬起事件
    void Update()
    {
        //右键删除未摆放的摆件
        if (!isPlaced && Input.GetMouseButtonDown(1))
        {
            // Movement is stopped first; then the ornament is removed from the Garden object, its
            // save entry is removed from the current garden's dictionary by guid, and the object
            // is destroyed.
            dragObjectController._canMove = false;
            Garden.Instance.RemoveCurrentOrnament(guid); //从实际Garden对象上移除
            SaveManager.Instance.gameData.GardenDataDic[SaveManager.Instance.gameData.currentGarden].currentOraments
                .Remove(guid); //从花园数据中移除
            Destroy(gameObject);
        }
        
        // Only counts a press that lands on this object while it is not being moved; the flag is
        // consumed in FixedUpdate, which owns the hold timing.
        if (Input.GetMouseButtonDown(1) && DragInputManager.Instance.IsMouseOverThisObject(this.gameObject) && !dragObjectController._canMove)
        {
            _mouseButtonDownThisFrame = true; //通知下一帧检测鼠标按下事件
        }

        if (Input.GetMouseButtonUp(1))
        {
            // Set on any right-button release, even one elsewhere; FixedUpdate clears it when no
            // hold is active.
            _mouseButtonUpThisFrame = true; //通知下一帧检测鼠标抬起事件
        }
    }
    void OnMouseEnter()
    {
        if (dragObjectController._canMove)
        {
            // Only shakes the mushrooms while the ornament is movable.
            InteractAllMushrooms();
        }
    }
    void InteractAllMushrooms()
    {
        foreach (var mushRoom in mushRoomsOnOrnament)
        {
            mushRoom.MushroomShake();
        }
    }
    
    void OnRotateOrnament()
    {
        
    }
    
    private void FixedUpdate()
    {
        if (_mouseButtonDownThisFrame)
        {
            _isPushRightButton = true;
            _mouseButtonDownThisFrame = false;
        }
        
        // The timer adds fixedDeltaTime each physics step. For example, with a 0.02 s step, a
        // release after 10 steps gives 0.2 s, which opens the status bar only if it is below
        // rightMouseHoldTimeDuration. Longer holds just reset the state.
        if (_isPushRightButton)
        {
            _holdRightButtonTimer += Time.fixedDeltaTime;
            if (_mouseButtonUpThisFrame)
            {
                if (_holdRightButtonTimer < dragObjectController.rightMouseHoldTimeDuration)
                {
                    StatusBar.Instance.ResetOrnament(this);
                    // The bar is placed at the ornament's y plus the collider's full height.
                    StatusBar.Instance.ShowOnOrnament(transform.position.y + _OrnamentCollider.bounds.size.y,
                        transform, isStatusShow);
                    
                }
                
                _holdRightButtonTimer = 0f;
                _isPushRightButton = false;
                _mouseButtonUpThisFrame = false;
            }
        }
        else
        {
            if (_mouseButtonUpThisFrame)
            {
                _mouseButtonUpThisFrame = false;
            }
        }
    }

    //用于初始化摆件与存档数据
    public void InitFromSo(OrnamentSO ornament)
    {
        // A guid set before this call, such as one restored from a save, is kept; a new one is
        // generated only when it is empty.
        if (guid == "")
        {
            guid = Guid.NewGuid().ToString(); // 生成一个新的唯一标识符
        }
        
        ornamentSO = ornament;
        // GetLayerMask also sets _placeIndexFromLayer, so it must run before the z value is used
        // in the loading branch.
        dragObjectController.colliderLayer = GetLayerMask(ornament.ornamentLayer) |
                                             LayerMask.GetMask("ScreenCollider");
        placeableCollider.gameObject.layer = GetLayer(ornament.ornamentLayer);
        ornamentSpriteRenderer.sortingLayerID = GetSortingLayer(ornament.ornamentLayer);
        if (ornament.layerIndex > 0)
        {
            // A positive layerIndex replaces the sorting layer just chosen with the one
            // FindBackSortingLayerID derives from it.
            ornamentSpriteRenderer.sortingLayerID =
                GameManager.Instance.FindBackSortingLayerID(ornamentSpriteRenderer.sortingLayerID, ornament.layerIndex);
        }

        dragObjectController.UpdateRange();
        if (isLoading)
        {
            // When loading, the saved entry already exists, so the ornament only gets its layer
            // depth and counts as placed. For example, a Middle ornament gets z = 3.
            transform.position = new Vector3(transform.position.x, transform.position.y, _placeIndexFromLayer);
            isPlaced = true;
            
        }
        else
        {
            // Positions are saved relative to the Garden transform, so the entry stays valid if
            // the garden moves.
            var localPos = Garden.Instance.transform.InverseTransformPoint(transform.position);
            OrnamentData ornamentData = new OrnamentData(ornamentSO.objectID, _colorIndex, localPos.x,
                localPos.y);
            SaveManager.Instance.gameData.GardenDataDic[SaveManager.Instance.gameData.currentGarden]
                .currentOraments[guid] = ornamentData; //将摆件数据添加到字典
        }
        


        dragObjectController.targetSprite = ornament.objectBaseSprite[0];
  
    }

    //获取摆放的层级
    int GetLayerMask(OrnamentLayer layer)
    {
        switch (layer)
        {
            case OrnamentLayer.Front:
                _placeIndexFromLayer = 1;
                return LayerMask.GetMask("OrnamentFrontCollider");

            case OrnamentLayer.FrontMiddle:
                _placeIndexFromLayer = 2;
                return LayerMask.GetMask("OrnamentFrontMiddleCollider");

            case OrnamentLayer.Middle:
                _placeIndexFromLayer = 3;
                return LayerMask.GetMask("OrnamentMiddleCollider");

            case OrnamentLayer.MiddleBack:
                _placeIndexFromLayer = 4;
                return LayerMask.GetMask("OrnamentMiddleBackCollider");

            case OrnamentLayer.Back:
                _placeIndexFromLayer = 5;
                return LayerMask.GetMask("OrnamentBackCollider");
            // An unlisted layer gets the Front mask, but unlike the Front case it does not change
            // _placeIndexFromLayer.
            default:
                return LayerMask.GetMask("OrnamentFrontCollider");
        }
    }

    int GetLayer(OrnamentLayer layer)
    {
        switch (layer)
        {
            case OrnamentLayer.Front:
                return LayerMask.NameToLayer("OrnamentFrontCollider");
            case OrnamentLayer.FrontMiddle:
                return LayerMask.NameToLayer("OrnamentFrontMiddleCollider");
            case OrnamentLayer.Middle:
                return LayerMask.NameToLayer("OrnamentMiddleCollider");
            case OrnamentLayer.MiddleBack:
                return LayerMask.NameToLayer("OrnamentMiddleBackCollider");
            case OrnamentLayer.Back:
                return LayerMask.NameToLayer("OrnamentBackCollider");
            default:
                return LayerMask.NameToLayer("OrnamentFrontCollider");
        }
    }
    int GetSortingLayer(OrnamentLayer layer)
    {
        switch (layer)
        {
            case OrnamentLayer.Front:
                return SortingLayer.NameToID("Ornament_Front");
            case OrnamentLayer.FrontMiddle:
                return SortingLayer.NameToID("Ornament_FrontMid");
            case OrnamentLayer.Middle:
                return SortingLayer.NameToID("Ornament_Mid");
            case OrnamentLayer.MiddleBack:
                return SortingLayer.NameToID("Ornament_MidBack");
            case OrnamentLayer.Back:
                return SortingLayer.NameToID("Ornament_Back");
            default:
                return SortingLayer.NameToID("Ornament_Front");
        }
    }
    
    private void OrnamentGrabAudio()
    {
        _ornamentRotateRenderer.enabled = true;
        AudioManager.Instance.PlaySFX("SelectOrnament", false, null);
    }
    private void OrnamentPlaceAudio(GameObject hitObject)
    {
        AudioManager.Instance.PlaySFX("PlaceOrnament", false, null);
    }
    
    //保存摆件数据
    void SaveOrnamentData()
    {
        // Reads the entry for this guid in the current garden; it must already exist, either from
        // InitFromSo's non-loading branch or from the loaded save.
        OrnamentData ornamentData = SaveManager.Instance.gameData.GardenDataDic[SaveManager.Instance.gameData.currentGarden].currentOraments[guid];

        var pos = Garden.Instance.transform.InverseTransformPoint(transform.position);
        ornamentData.positionX = pos.x;
        ornamentData.positionY = pos.y;
        ornamentData.isFlip = dragObjectController.IsFlipped();
        
        //保存蘑菇数据
        foreach (var mushRoom in mushRoomsOnOrnament)
        {
            // Each mushroom on the ornament saves its own data alongside the ornament.
            mushRoom.SaveMushroom(null);
        }
    }

    void OnPlace(GameObject hitObject)
    {
        // Restores the layer's z depth after the drag.
        transform.position = new Vector3(transform.position.x, transform.position.y, _placeIndexFromLayer);
        _ornamentRotateRenderer.enabled = false; //隐藏旋转箭头

        if (!isPlaced)
        {
            isPlaced = true;
            // On the first placement only, the library entry for this objectID is marked as no
            // longer in storage.
            SaveManager.Instance.gameData.OrnamentDatasInLibrary[ornamentSO.objectID].hasStorage = false;
        }
        
        // Assigning rather than adding drops every other handler on OnPlace, leaving exactly
        // OnPlace and OrnamentPlaceAudio.
        dragObjectController.OnPlace = OnPlace; //恢复摆放事件委托
        dragObjectController.OnPlace += OrnamentPlaceAudio;
        InteractAllMushrooms();
        SaveOrnamentData();
    }

    public void SetMaskColor(Color color)
    {
        foreach (var spriteRenderer in ornamentSpriteRenderers)
        {
            spriteRenderer.color = color;
        }
        ornamentSpriteRenderer.color = color;
        OnChangeMaskColor?.Invoke(color);
    }

    public Action<Color> OnChangeMaskColor;
    
    public Action OnSellOrnament;
    
    
    private void OnDestroy()
    {
        // 删除事件监听，防止内存泄漏
        if (!dragObjectController) return;
        dragObjectController.OnPlace -= OnPlace;
        dragObjectController.OnPlace -= OrnamentPlaceAudio;
        dragObjectController.OnBeginDrag -= OrnamentGrabAudio;
        dragObjectController.OnRotateObject -= OnRotateOrnament;
        dragObjectController.OnCancel -= HideRotateTip;
    }
}
