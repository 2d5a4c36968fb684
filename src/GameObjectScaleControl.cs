/*
 * Rescales its object whenever the camera size changes. The visible world width divided by a
 * 38.4-unit reference width gives a ratio. Scene objects turn that ratio into the shared
 * CurrentScale, or reset it to 1 below 1; other objects apply the ratio directly only when it is
 * at least 1.
 */
using UnityEngine;

public class GameObjectScaleControl : MonoBehaviour
{
    public float originalWidth = 19.2f; // 原始宽度，它物品初始设置的宽度
    public bool isScene = false;
    [SerializeField] private ScreenBoundCollider bottomCollider;
    public Sprite groundSprite;

    public static float CurrentScale = 1f; // 当前缩放大小
    public static float RatioOfWidth = 1f; // 游戏物体缩放倍率与物体初始宽度的比值

    protected void Awake()
    {
        // Replaces whatever width was set in the inspector.
        originalWidth = 38.4f;
        CameraSizeAdapter.OnCameraSizeChanged += AdjustScale;
        AdjustScale();
    }

    /// <summary>
    /// Example: an orthographic size of 20 on a 16:9 screen gives a visible width of about 71.1 and
    /// a ratio of about 1.85.
    /// </summary>
    public void AdjustScale()
    {
        // 根据游戏当前窗口手动计算当前游戏画面宽高比
        float screenAspect = (float)Screen.width / Screen.height;

        // 根据当前游戏画面宽高比，计算游戏当前运行的宽度
        float newWidth = 2f * MonoSingleton<GameManager>.Instance.mainCamera.orthographicSize * screenAspect;

        // 根据当前游戏当前运行的宽度和物体指定视角宽度的比值计算缩放大小
        var ratio = newWidth / originalWidth;
        RatioOfWidth = ratio;
        if (ratio/CurrentScale/2 > 1 && isScene)
        {
            CurrentScale *= 2;
            transform.localScale = new Vector3(CurrentScale, CurrentScale, 1);
        }
        if(!isScene){
            // Ratios below 1 leave non-scene objects at their current scale.
            if (ratio >= 1)
            {
                // 当缩放大小大于等于1进行游戏物体缩放
                transform.localScale = new Vector3(ratio, ratio, 1);
            }
        } 
        else
        {
            if(ratio < 1)
            {
                // Resets the scene and the shared CurrentScale to 1.
                CurrentScale = 1;
                transform.localScale = new Vector3(1, 1, 1);
                return;
            }

            CurrentScale = SceneScale(ratio);
            transform.localScale = new Vector3(CurrentScale, CurrentScale, 1);
            Debug.Log("屏幕宽度为："+Screen.width+" 倍率大小为: " + ratio + " 应用缩放: "+ CurrentScale);
        }
    }
    
    private float SceneScale(float scale)
    {
        float integerPart = Mathf.Floor(scale);

        // Drops a fractional part between 0 and 0.4 and keeps larger ones: 2.3 becomes 2, while
        // 2.5 stays 2.5.
        if (scale > integerPart && scale < integerPart + 0.4)
            return integerPart;
        else
            return scale;
    }

    /// <summary>
    /// Unsubscribes from the static event, which would otherwise keep calling AdjustScale on this
    /// destroyed object.
    /// </summary>
    void OnDestroy()
    {
        // 取消订阅
        CameraSizeAdapter.OnCameraSizeChanged -= AdjustScale;
    }
}
