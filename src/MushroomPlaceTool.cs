/*
 * Lets the player drag a mushroom from the collection over the garden and place it on the ground.
 * While dragging is on, each frame moves the tool to the cursor, casts a ray down to find the
 * ground, and checks the width there. A left click spawns a mushroom from the pool, sets it up
 * through a callback, and spends one from the saved count. A right click, or running out of that
 * count, ends the drag. DragItem must run first, with targetSprite, mushroomSO and
 * sidesCheckLength already set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class MushroomPlaceTool : MonoSingleton<MushroomPlaceTool>
{
    public TextMeshPro textMeshPro;                         //用于提示玩家放置位置是否符合的文本
    [HideInInspector] public Sprite targetSprite;
    [SerializeField] LayerMask groundLayer;
    [SerializeField] public LayerMask colliderLayer;
    public float raycastLength = 50f;
    //是否可以拖动并设置物体位置
    [HideInInspector]
    public bool _canMove = false;                           
    [HideInInspector]
    public float sidesCheckLength;                          //物体两端长度的一半，用于检测摆放位置时检测左右有没有障碍物
    /// <summary>
    /// Ground point under the cursor. The width check may change it before a mushroom is spawned
    /// there.
    /// </summary>
    Vector2 _targetPosition;
    Vector3 _dragPos;
    /// <summary>
    /// Ground object hit on the last click. HandleSpawnMushroom reads it, so it must be set before
    /// SpawnMushroom is called.
    /// </summary>
    GameObject _hitObject;
    //物体的渲染组件脚本
    [HideInInspector]
    public SpriteRenderer spriteRenderer;
    //摆放的物体信息
    [HideInInspector]
    public MushRoomSO mushroomSO;
    //初始化时设置当前物体
    [HideInInspector]
    public MushRoom currentMushroom;

    protected override void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if(!_canMove)
            return;
        // Turns the mouse position into a world point and sets z to 0 so the tool stays on the 2D
        // plane.
        _dragPos = MonoSingleton<GameManager>.Instance.mainCamera.ScreenToWorldPoint(Input.mousePosition);
        _dragPos.z = 0;
        transform.position = _dragPos;
        // Casts down from the cursor against groundLayer only. If nothing is hit within
        // raycastLength, hit.collider is null and the click below does nothing.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, raycastLength, groundLayer);
        _targetPosition = hit.point;
        MonoSingleton<DragInputManager>.Instance.CheckEnoughWidthWithTips(ref _targetPosition, sidesCheckLength, colliderLayer);
        //按R键翻转放置方向
        if(Input.GetKeyDown(KeyCode.R))
        {
            // Each R press switches the yaw between 0 and 180 degrees. The preview sprite's flipX
            // is then set to match the new facing.
            transform.rotation = Quaternion.Euler(0, IsFlipped() ? 0 : 180, 0);
            MonoSingleton<DragInputManager>.Instance.targetObjectSpriteRenderer.flipX = IsFlipped();
        }
        if (Input.GetMouseButtonDown(1))
        {
            //右键点击发送取消情况
            CancelDrag();
            return;
        }else if(Input.GetMouseButtonDown(0))
        {
            // Once the garden is at maxMushroom, a click only shows a tip. Nothing is spawned and
            // no count is spent.
            if(MonoSingleton<Garden>.Instance.currentMushroom >= MonoSingleton<Garden>.Instance.maxMushroom)
            {
                MonoSingleton<Tips>.Instance.ArrowMushroom();
                return;
            }
            
            //如果当前没有可摆放的位置，则直接返回
            // No ground under the cursor within raycastLength is no place either.
            if(hit.collider == null || !MonoSingleton<DragInputManager>.Instance.CheckEnoughWidthWithTips(ref _targetPosition, sidesCheckLength, colliderLayer))
            {
                return;
            }
            _hitObject = hit.collider.gameObject;
            //在目标位置生成实物对象
            MonoSingleton<MushRoomPool>.Instance.SpawnMushroom(_targetPosition, HandleSpawnMushroom);
            
            //该ID对应藏品使用数值-1
            LibraryMushroomData data = MonoSingleton<SaveManager>.Instance.gameData.LibraryMushroomDataDic[mushroomSO.objectID];
            // The saved count goes down after the spawn is asked for. When it drops below 1,
            // CancelDrag ends the drag, and the label shows the new number, for example 0.
            data.nums--;
            //藏品使用量小于1则关闭放置功能
            if(data.nums < 1)
            {
                //如果背包内可使用数量只有一，使用后自动关闭该功能
                CancelDrag();
            }
            //更新显示在物体上的数字文本
            textMeshPro.text = data.nums.ToString();

            //播放摆放物体声音
            MonoSingleton<AudioManager>.Instance.PlaySFX("PlaceMushroom");
        }
    }

    /// <summary>
    /// Called by the pool with the spawned mushroom. It turns the mushroom to match the tool, sets
    /// it up from mushroomSO, links it to the ground in _hitObject, and adds it to the garden.
    /// </summary>
    void HandleSpawnMushroom(MushRoom mushroom)
    {
        //让菇子面向正确方向
        if(IsFlipped()) mushroom.transform.rotation = Quaternion.Euler(0f, 180f, 0f);

        currentMushroom = mushroom;
        mushroom.InitMushroomData(mushroomSO);
        mushroom.GrowUp();
        // The second GrowUp runs with the growth type forced to Sapling.
        mushroom.growthType = MushroomGrowthType.Sapling;
        mushroom.GrowUp();
        mushroom.dragObjectController.UpdateRange();
        mushroom.OnPlaceOrnamentGround(_hitObject);
        //设置菇子碰撞信息，主要是地面碰撞信息
        mushroom.dragObjectController.hitObject = _hitObject;
        // A newly placed mushroom starts with its water at 60.
        mushroom.currentWater = 60f;
        //摆放时不能为阴影，所以激活光效
        mushroom.LightMushroom();
        //当前菇子数自增1
        MonoSingleton<Garden>.Instance.AddCurrentMushroom(mushroom);
        // Listeners on OnMushroomChanged get the count after this increment.
        MonoSingleton<Garden>.Instance.currentMushroom++;
        //通知花园当前菇子数量已变化
        MonoSingleton<Garden>.Instance.OnMushroomChanged?.Invoke(MonoSingleton<Garden>.Instance.currentMushroom);
    }

    //当传入物体时启用
    public void DragItem()
    {
        //启用文本和可拖动性
        gameObject.SetActive(true);
        textMeshPro.gameObject.SetActive(true);
        _canMove = true;
        //显示需要摆放的物体
        MonoSingleton<DragInputManager>.Instance.targetObjectSpriteRenderer.sprite = targetSprite;
        //设置转向
        MonoSingleton<DragInputManager>.Instance.targetObjectSpriteRenderer.flipX = IsFlipped();
    }
    void CancelDrag()
    {
        MonoSingleton<DragInputManager>.Instance.targetObjectSpriteRenderer.sprite = null;
        _canMove = false;
        transform.rotation = Quaternion.Euler(0, 0, 0);
        //取消时先关闭本工具
        gameObject.SetActive(false);
        textMeshPro.gameObject.SetActive(false);
        // Tells the status bar about this objectID, on a right click and also when the count runs
        // out.
        MonoSingleton<StatusBar>.Instance.OnCollect.Invoke(mushroomSO.objectID);
    }

    //传入范围行为
    public void UpdateRange(float sizeX)
    {
        // Half the width, so the check looks that far each side of the point. For example, sizeX 2
        // gives 1.
        sidesCheckLength = sizeX / 2;
    }

    //是否翻转
    private bool IsFlipped()
    {
        // DeltaAngle handles the wrap at 360. A yaw of 179.95 gives 0.05, which counts as flipped;
        // a yaw of 0 gives 180, which does not.
        return Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, 180f)) < 0.1f;
    }

    void OnDrawGizmos()
    {
        //设置颜色为黄色
        Gizmos.color = Color.yellow;

        //计算射线的终点
        Vector3 endPoint = transform.position + Vector3.down * raycastLength;

        //绘制射线
        Gizmos.DrawLine(transform.position, endPoint);
        //仅在运行时检测
        if (!Application.isPlaying) return;
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, raycastLength, groundLayer);
        // In play mode, the cyan lines show the width that is checked on each side of the ground
        // point.
        if (hit.collider != null)
        {
            Gizmos.color = Color.cyan;
            Vector3 rightEnd = hit.point + Vector2.right * sidesCheckLength;
            Gizmos.DrawLine(hit.point, rightEnd);
            Vector3 leftEnd = hit.point + Vector2.left * sidesCheckLength;
            Gizmos.DrawLine(hit.point, leftEnd);
            if(_canMove)
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawWireSphere(hit.point + Vector2.right * sidesCheckLength, 0.01f);
                Gizmos.DrawWireSphere(hit.point + Vector2.left * sidesCheckLength, 0.01f);
            }
        }
    }
}
