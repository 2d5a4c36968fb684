using System.Collections;
using StateMachineSystem;
using UnityEngine;

/// <summary>
/// Base of the visiting animals: a pooled object driven by its StateMachine. A left click (press
/// and release without a drag) counts for the animal click achievement and goes to OnMouse_Down;
/// pressing and moving the mouse drags the animal while CanDrag allows it, and the release ends
/// the drag in OnDragEnd. Fades and the garden's mask colour tint its sprites.
/// </summary>
public class AnimalBase : MonoBehaviour, IReusableObject
{
    [HideInInspector] public string instanceId;        // 本次生成的实例ID
    [HideInInspector] public AnimalDataSO animalData;  // 生成时由AnimalManager设置

    public AnimalType animalType => animalData.animalType;

    public StateMachine StateMachine { get; private set; }

    public bool IsDragging { get; private set; }

    /// <summary>
    /// Whether the animal is over an object it can stay on; the states set it from the triggers.
    /// </summary>
    public bool IsInObject { get; set; }

    private const float DragStartDistance = 5f;    // 开始拖拽的鼠标移动距离（像素）

    private SpriteRenderer[] _spriteRenderers;
    private Color _maskColor = Color.white;
    private float _alpha = 1f;
    private Coroutine _fadeCoroutine;
    private Vector3 _mouseDownPosition;
    private Vector3 _dragOffset;

    private void Awake()
    {
        StateMachine = GetComponent<StateMachine>();
        _spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
    }

    public void OnSpawn()
    {
        instanceId = System.Guid.NewGuid().ToString();
        IsDragging = false;
        IsInObject = false;
        // 与摆件一样，生成时使用花园当前的遮罩颜色
        ApplyColor(Garden.Instance.gardenMaskColor);
    }

    public void OnRecycle()
    {
        IsDragging = false;
        IsInObject = false;
        _fadeCoroutine = null;
    }

    #region Fade and colour
    public void FadeIn(float duration)
    {
        Fade(0f, 1f, duration);
    }

    public void FadeOut(float duration)
    {
        Fade(_alpha, 0f, duration);
    }

    /// <summary>
    /// The mask colour (day and night) of the sprites; the fade's alpha is kept on top of it.
    /// </summary>
    public void ApplyColor(Color color)
    {
        _maskColor = color;
        UpdateSpriteColor();
    }

    private void Fade(float from, float to, float duration)
    {
        if (_fadeCoroutine != null)
        {
            StopCoroutine(_fadeCoroutine);
        }
        _fadeCoroutine = StartCoroutine(FadeCoroutine(from, to, duration));
    }

    private IEnumerator FadeCoroutine(float from, float to, float duration)
    {
        float timer = 0f;
        _alpha = from;
        UpdateSpriteColor();
        while (timer < duration)
        {
            yield return null;
            timer += Time.deltaTime;
            _alpha = Mathf.Lerp(from, to, timer / duration);
            UpdateSpriteColor();
        }
        _fadeCoroutine = null;
    }

    private void UpdateSpriteColor()
    {
        foreach (SpriteRenderer spriteRenderer in _spriteRenderers)
        {
            spriteRenderer.color = new Color(_maskColor.r, _maskColor.g, _maskColor.b, _maskColor.a * _alpha);
        }
    }
    #endregion

    #region Triggers
    protected virtual void OnTriggerEnter2D(Collider2D collision)
    {
    }

    protected virtual void OnTriggerExit2D(Collider2D collision)
    {
    }
    #endregion

    #region Click and drag
    /// <summary>
    /// 动物被点击
    /// </summary>
    public virtual void OnMouse_Down()
    {
    }

    public virtual bool CanDrag()
    {
        return false;
    }

    public virtual void OnDragEnd()
    {
    }

    private void OnMouseDown()
    {
        _mouseDownPosition = Input.mousePosition;
        _dragOffset = transform.position - Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    private void OnMouseDrag()
    {
        if (!IsDragging)
        {
            // 鼠标移动超过阈值且当前状态允许时才开始拖拽
            if (Vector3.Distance(Input.mousePosition, _mouseDownPosition) < DragStartDistance || !CanDrag())
            {
                return;
            }
            IsDragging = true;
        }

        Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition) + _dragOffset;
        position.z = transform.position.z;
        transform.position = position;
    }

    private void OnMouseUp()
    {
        if (IsDragging)
        {
            IsDragging = false;
            OnDragEnd();
            return;
        }

        SteamSDK.SO.AnimalClickCountAchievementSO.RecordAnimalClickCount();
        MonoSingleton<SteamSDK.SteamAchievementManager>.Instance.TriggerAchievementCheck("Achievement_Animal_Click_Count");
        OnMouse_Down();
    }
    #endregion
}
