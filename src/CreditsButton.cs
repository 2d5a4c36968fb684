/*
 * One click runs two listeners in order: GenerateDoll, then ShowList. GenerateDoll plays a sound
 * and spawns a physics doll at the button on the first click, then relaunches that same doll on
 * later clicks. ShowList opens the thanks page with localized text and an optional list of names.
 * The doll, its Rigidbody2D and BoxCollider2D are cached on the first spawn, and isGenerated
 * selects between the spawn and relaunch paths. A coroutine makes the collider a trigger for one
 * second after each launch.
 */
using System.Collections;
using Z.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 感谢名单按钮 - 管理名单按钮的UI效果和交互
/// 负责处理按钮点击事件，包括：
/// - 生成名单物体并施加物理冲量，碰撞体临时设为触发器
/// - 展示感谢名单界面
/// </summary>
/// <remarks>
/// 使用示例：
/// 1. 将本组件挂载到感谢名单按钮GameObject上
/// 2. 通过Inspector设置名单Prefab与感谢页面
/// 3. 需要确保相关物理组件（Collider2D、Rigidbody2D）已正确配置
/// </remarks>
public class CreditsButton : MonoBehaviour
{
    /// <summary>
    /// UI提示文本（用于在点击时显示的提示信息）
    /// </summary>
    [SerializeField] private uint TitleID;
    /// <summary>
    /// TitleID and ContentID are localization keys that ShowList resolves into the page title and
    /// body.
    /// </summary>
    [SerializeField] private uint ContentID;

    /// <summary>
    /// When true, ShowList passes listName to the page's list view; when false, the list is hidden
    /// and listName is unused.
    /// </summary>
    [SerializeField] private bool hasListName;
    [SerializeField] private string[] listName;
    
    [SerializeField] private CreditsThanksPage thanksPage;
    
    /// <summary>
    /// 感谢名单父节点，生成的名单预制体将作为该物体的子节点
    /// </summary>
    [SerializeField] private Transform dollsParent;

    /// <summary>
    /// 启动时的向上冲量力度，控制名单生成时的初始跳跃高度
    /// </summary>
    [SerializeField] private float awakeForce = 10f;

    /// <summary>
    /// 感谢名单Prefab
    /// </summary>
    [SerializeField] private GameObject creditsDoll_prefab;

    /// <summary>
    /// Cached from the first spawned doll and reused by every relaunch.
    /// </summary>
    private Rigidbody2D creditsDoll_rigidbody2D;
    private BoxCollider2D boxCollider2D;

    /// <summary>
    /// 按钮组件引用
    /// </summary>
    private Button creditsButton;
    /// <summary>
    /// The single doll instance for this button; later clicks move it back instead of creating
    /// another.
    /// </summary>
    private GameObject temp_creditsDoll;
    
    /// <summary>
    /// Set once after the first spawn, so the tip, the doll count and the achievement check run
    /// only on that click.
    /// </summary>
    private bool isGenerated;

    /// <summary>
    /// 初始化组件
    /// </summary>
    private void Awake()
    {
        // 获取并绑定按钮点击事件
        creditsButton = GetComponent<Button>();
        // Listener order matters: the doll is spawned before the thanks page is shown.
        creditsButton.onClick.AddListener(GenerateDoll);
        creditsButton.onClick.AddListener(ShowList);
    }

    /// <summary>
    /// 执行名单生成，创建名单Prefab并施加物理冲量
    /// </summary>
    /// <remarks>
    /// 包含以下效果：
    /// 1. 在按钮位置实例化名单Prefab
    /// 2. 施加随机方向的冲量（向上跳起+轻微左右偏移）
    /// 3. 将碰撞体临时设为触发器1秒防止初始碰撞
    /// </remarks>
    private void GenerateDoll()
    {
        MonoSingleton<AudioManager>.Instance.PlaySFXWithColdDown("MushroomGrowUp",0.1f,1f,1f);
        // The button's transform position is treated as a screen point and converted through the
        // main camera into world space.
        Vector3 spawnPosition = MonoSingleton<GameManager>.Instance.mainCamera.ScreenToWorldPoint(transform.position);
        spawnPosition.z = 0; // 确保Z坐标为0，避免2D场景中的深度问题
        if (!isGenerated)
        {
            temp_creditsDoll = Instantiate(creditsDoll_prefab, spawnPosition, Quaternion.identity, dollsParent);
            
            creditsDoll_rigidbody2D = temp_creditsDoll.GetComponent<Rigidbody2D>();
            
            // Unity's Random.Range returns a value between its two bounds in either order, so x
            // falls in [-0.3, 0.3]. With awakeForce 10, the push ranges from (-3, 10) to (3, 10).
            Vector2 force = new Vector2(Random.Range(0.3f, -0.3f), 1);
            creditsDoll_rigidbody2D.AddForce(force * awakeForce);
            
            boxCollider2D = temp_creditsDoll.GetComponent<BoxCollider2D>();
            isGenerated = true;
            
            // The tip's callback stores the checkbox state, so ticking it sets
            // neverShowCreditsDollTip and suppresses the tip on later first spawns.
            if (!MonoSingleton<SaveManager>.Instance.gameData.neverShowCreditsDollTip)
            {
                MonoSingleton<Tips>.Instance.ShowTip( MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization(83),MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization((uint)TipUI.Common),0.1f,(isOn)=>
                {
                    MonoSingleton<SaveManager>.Instance.gameData.neverShowCreditsDollTip = isOn;
                });
            }
            // The achievement check is wrapped so an exception only logs a warning and does not
            // abort the rest of the click.
            SteamSDK.SO.FindCreditsDollAchievementSO.RecordDollCount();
            try
            {
                SteamSDK.SteamAchievementManager.Instance.TriggerAchievementCheck("Achievement_Find_Doll");
            }
            catch (System.Exception e)
            {
                Debug.LogWarning($"触发成就检查失败: {e.Message}");
            }
        }
        else
        {
            temp_creditsDoll.transform.position = spawnPosition;
            // Zeroing the velocity first keeps leftover motion from adding to the new upward push.
            creditsDoll_rigidbody2D.linearVelocity = Vector2.zero;
            Vector2 force = new Vector2(Random.Range(0.3f, -0.3f), 1);
            creditsDoll_rigidbody2D.AddForce(force * awakeForce);
        }
        // Stopping earlier coroutines keeps a previous DelayTrigger from ending the trigger window
        // early. With clicks at t=0 and t=0.6, the first coroutine would otherwise restore
        // collisions at t=1.0, only 0.4 s after the second launch.
        StopAllCoroutines();
        StartCoroutine(DelayTrigger());
    }

    private IEnumerator DelayTrigger()
    {
        // The collider ignores contacts for one second so the new doll can pass out of whatever it
        // spawned inside.
        boxCollider2D.isTrigger = true;
        yield return new WaitForSeconds(1);
        boxCollider2D.isTrigger = false;
    }

    private void ShowList()
    {
        // 显示感谢名单界面
        thanksPage.ShowThanksPage(MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization(TitleID), MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization(ContentID));
        // hasListName chooses the large layout with names or the small one without.
        if (hasListName)
        {
            thanksPage.SetListView(listName);
        }
        else
        {
            thanksPage.HideListView();
        }
    }
}
