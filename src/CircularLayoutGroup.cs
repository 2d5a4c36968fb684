/*
 * Lays out the RectTransforms in logicalOrder on an ellipse: item i sits at itemAngle*i minus
 * currentRotation degrees, with 0 degrees at the top, since sine drives x and cosine drives y.
 * Each item is also scaled and tinted by how near it is to the top. currentRotation changes in
 * three ways: Update eases it toward targetRotation, coroutines interpolate it over a set
 * duration, and JumpToIndex and SetRotation set it at once. Those two methods and the end of each
 * coroutine also write targetRotation, so Update does not pull the ring back afterwards.
 * UpdateSiblingOrder restacks the children so the chosen center item draws on top of the others.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class CircularLayoutGroup : LayoutGroup
{
    public delegate void RotationCompleteHandler(int centerIndex);
    
    public event RotationCompleteHandler OnRotationComplete;

    [Header("圆形布局设置")] [SerializeField] private float radiusX = 200f;
    [SerializeField] private float radiusY = 200f;
    /// <summary>
    /// Degrees between neighbouring items along the ellipse; index i rests at the top when
    /// currentRotation equals i*itemAngle.
    /// </summary>
    [SerializeField] private float itemAngle = 30f;
    [SerializeField] private float minScale = 0.5f;
    [SerializeField] private float maxScale = 1f;

    [Header("旋转控制")] [SerializeField] private float rotationSpeed = 5f;
    [SerializeField] private float lerpSpeed = 10f;
    [SerializeField] private AnimationCurve rotationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    private float currentRotation;
    /// <summary>
    /// Only Rotate accumulates into this value; Update then eases currentRotation toward it along
    /// the shortest arc.
    /// </summary>
    private float targetRotation;
    private bool isAnimating;
    
    // 这是用于存储每个元素原始索引的字典
    private Dictionary<RectTransform, int> originalIndexMap = new Dictionary<RectTransform, int>();
    
    // 用于存储所有 Mushroom 子元素的列表
    [SerializeField] private List<RectTransform> logicalOrder = new List<RectTransform>();
    
    [Header("颜色设置")]
    [SerializeField] private Image[] logicalOrderImages = new Image[5];
    
    private Color defaultColor = new Color(1f, 1f, 1f, 1f);
    
    [SerializeField] private Color darkColor;
    
    /// <summary>
    /// Lets the first InitializeOrder call restack the siblings; later calls from size changes only
    /// rebuild the index map.
    /// </summary>
    private bool _isFirstOpen = true;

    public float ItemAngle => itemAngle;
    public float CurrentRotation => currentRotation;
    
    /// <summary>
    /// The layout system calls this, so item positions are recomputed here on every layout pass.
    /// </summary>
    public override void CalculateLayoutInputVertical()
    {
        CalculateCircularLayout();
    }

    public override void SetLayoutHorizontal() { }
    public override void SetLayoutVertical() { }

    protected override void Start()
    {
        InitializeOrder();
    }

    /// <summary>
    /// Empty override, so LayoutGroup's own enable handling is not run.
    /// </summary>
    protected override void OnEnable() { }

    protected override void OnRectTransformDimensionsChange()
    {
        base.OnRectTransformDimensionsChange();
        InitializeOrder();
    }
    
    private void InitializeOrder()
    {
        originalIndexMap.Clear();
        for (int i = 0; i < logicalOrder.Count; i++)
        {
            RectTransform child = logicalOrder[i];
            originalIndexMap[child] = i;
        }
        
        if (_isFirstOpen)
        {
            // 确保初始化时执行一次完整布局
            UpdateSiblingOrder(0);
            _isFirstOpen = false;
        }
    }

    /// <summary>
    /// Returns the index recorded by InitializeOrder, otherwise the item's position in
    /// logicalOrder, which is -1 when the item is not in the list.
    /// </summary>
    private int GetLogicalIndex(RectTransform child)
    {
        if (originalIndexMap.ContainsKey(child))
        {
            return originalIndexMap[child];
        }
        
        return logicalOrder.IndexOf(child);
    }

    private void CalculateCircularLayout()
    {
        if (rectChildren.Count == 0) return;
        
        for(int i = 0; i < logicalOrder.Count; i++)
        {
            RectTransform child = logicalOrder[i];
            // Example with itemAngle 30 and currentRotation 30: item 2 gets 30 degrees, so x =
            // sin30*200 = 100 and y = cos30*200 ≈ 173.
            float angle = (itemAngle * i) - currentRotation;
            angle *= Mathf.Deg2Rad;
            
            Vector3 pos = new Vector3(
                Mathf.Sin(angle) * radiusX,
                Mathf.Cos(angle) * radiusY,
                0
            );
            
            if (child.localPosition != pos)
            {
                child.localPosition = pos;
            }
            
            // Cosine is 1 at the top and -1 at the bottom, so (scale+1)/2 maps it to 0..1; for 30
            // degrees that gives 0.933 and a scale of 0.5 + 0.5*0.933 ≈ 0.97.
            float scale = Mathf.Cos(angle);
            float scaleValue = Mathf.Lerp(minScale, maxScale, (scale + 1) / 2);
            logicalOrderImages[i].color = Color.Lerp(darkColor, defaultColor, (scale + 1) / 2f);
            
            if (child.localScale != Vector3.one * scaleValue)
            {
                child.localScale = Vector3.one * scaleValue;
            }
        }
    }

    public int GetCenterIndex()
    {
        if (rectChildren.Count == 0) return 0;

        float minAngleOffset = float.MaxValue;
        int nearestIndex = 0;

        for (int i = 0; i < logicalOrder.Count; i++)
        {
            float itemAngleWithRotation = (itemAngle * i) - currentRotation;
            // DeltaAngle wraps the difference into -180..180, so an item at 390 degrees counts as
            // 30 degrees from the top. Because the comparison is strict, a tie keeps the lower
            // index.
            float angleToCenter = Mathf.Abs(Mathf.DeltaAngle(itemAngleWithRotation, 0));
            
            if (angleToCenter < minAngleOffset)
            {
                minAngleOffset = angleToCenter;
                nearestIndex = i;
            }
        }
        
        return nearestIndex;
    }

    /// <summary>
    /// Restacks the items so that siblings farther from centerIndex draw lower and the center draws
    /// last. Unless isUseCustomIndexCenter is true, the centerIndex argument is replaced by the
    /// item currently nearest the top.
    /// </summary>
    public void UpdateSiblingOrder(int centerIndex = 0, bool isUseCustomIndexCenter = false)
    {
        if (!isUseCustomIndexCenter)
        {
            centerIndex = GetCenterIndex();
        }
        
        int itemCount = logicalOrder.Count;
        
        // 首先将所有项目设置为底层
        foreach (RectTransform item in logicalOrder)
        {
            // Moves every logicalOrder item to the front of the sibling list, beneath any other
            // children, so the loop below can assign them layers counting up from 0.
            item.SetSiblingIndex(0);
        }
        
        int currentLayer = 0;
        
        // 从离中心最远的项目开始，向中间交替放置
        for (int step = itemCount / 2; step > 0; step--)
        {
            // With 5 items and center 0: step 2 places item 2 and then item 3 (from -2 + 5); step
            // 1 places items 1 and 4; item 0 lands on layer 4. With an even count, the first step
            // names the same item on both sides.
            int leftIndex = centerIndex - step;
            int rightIndex = centerIndex + step;
            
            // 处理左边索引越界
            if (leftIndex < 0) leftIndex = itemCount + leftIndex;
            
            // 处理右边索引越界
            if (rightIndex >= itemCount) rightIndex -= itemCount;
            
            // 将右侧项目移到当前层
            logicalOrder[rightIndex].SetSiblingIndex(currentLayer);
            currentLayer++;
            
            // 将左侧项目移到当前层
            logicalOrder[leftIndex].SetSiblingIndex(currentLayer);
            currentLayer++;
        }
        
        // 最后将中心项目放在最顶层
        logicalOrder[centerIndex].SetSiblingIndex(currentLayer);
    }

    public void Rotate(float amount)
    {
        // Only sets the target; Update performs the motion, so repeated calls within a frame add
        // up.
        targetRotation += amount * rotationSpeed;
    }

    public void RotateToIndex(int index, float duration = 0.5f)
    {
        // Clamped rather than wrapped, so an index past the end rotates to the last item.
        index = Mathf.Clamp(index, 0, rectChildren.Count - 1);
        
        // 获取目标角度
        float targetAngle = index * itemAngle;
        
        // 先将当前角度规范化到0-360度之间
        float normalizedCurrentRotation = NormalizeAngle(currentRotation);
        float normalizedTargetAngle = NormalizeAngle(targetAngle);
        
        // 计算最短路径的角度差（-180到+180度之间）
        float shortestAngleDiff = Mathf.DeltaAngle(normalizedCurrentRotation, normalizedTargetAngle);
        
        // 计算实际要达到的角度（当前角度加上最短路径的差值）
        float actualTargetAngle = currentRotation + shortestAngleDiff;
        
        // 使用实际目标角度进行旋转
        // A rotation still running is stopped, so the new one carries on from where it is.
        StopAllCoroutines();
        // Passes the index along so the coroutine can restack around that item before the turn
        // finishes.
        StartCoroutine(RotateToAngleCoroutine(actualTargetAngle, duration, index));
    }

    /// <summary>
    /// 瞬间跳转到指定索引位置，无动画
    /// </summary>
    /// <param name="index">目标元素的索引</param>
    public void JumpToIndex(int index)
    {
        if (rectChildren.Count == 0) return;
        
        // The jump goes the shortest way: from 350 to index 1 at 30 degrees per item the
        // difference is +40, so currentRotation becomes 390 instead of unwinding back to 30.
        index = Mathf.Clamp(index, 0, rectChildren.Count - 1);
        
        // 获取目标角度
        float targetAngle = index * itemAngle;
        
        // 先将当前角度规范化到0-360度之间
        float normalizedCurrentRotation = NormalizeAngle(currentRotation);
        float normalizedTargetAngle = NormalizeAngle(targetAngle);
        
        // 计算最短路径的角度差（-180到+180度之间）
        float shortestAngleDiff = Mathf.DeltaAngle(normalizedCurrentRotation, normalizedTargetAngle);
        
        // 计算实际要达到的角度（当前角度加上最短路径的差值）
        float actualTargetAngle = currentRotation + shortestAngleDiff;
        
        // 直接设置旋转角度，不使用动画
        currentRotation = actualTargetAngle;
        targetRotation = actualTargetAngle; // 同时更新目标角度，防止SmoothRotate覆盖
        
        // 强制更新布局
        CalculateCircularLayout();
    }
    
    public void RotateToAngle(float angle, float duration = 0.5f)
    {
        // Only this entry point refuses while animating; RotateToIndex stops a running one and
        // starts its own.
        if (isAnimating) return;
        StartCoroutine(RotateToAngleCoroutine(angle, duration));
    }
    
    public void SetRotation(float rotation)
    {
        currentRotation = rotation;
        targetRotation = rotation;
        CalculateCircularLayout();
    }

    /// <summary>
    /// Version used by RotateToIndex: it restacks once, around targetIndex, as soon as the eased
    /// progress passes 0.5, so the incoming item moves to the front halfway through the turn.
    /// </summary>
    private IEnumerator RotateToAngleCoroutine(float targetAngle, float duration, int targetIndex)
    {
        bool isUpdated = false;
        
        isAnimating = true;
        
        float startRotation = currentRotation;
        float endRotation = targetAngle;
        float elapsedTime = 0f;

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            // Once duration has passed, elapsedTime can exceed it, so on the last frame t can be
            // just above 1 before the curve is applied.
            float t = elapsedTime / duration;
            
            // 使用动画曲线控制缓动
            t = rotationCurve.Evaluate(t);
            
            if (t > 0.5f && !isUpdated)
            {
                UpdateSiblingOrder(targetIndex, true);
                isUpdated = true;
            }

            // 直接使用插值后的角度
            currentRotation = Mathf.Lerp(startRotation, endRotation, t);
            
            // 更新布局
            CalculateCircularLayout();
            
            yield return null;
        }

        // 确保最终精确落在目标角度
        currentRotation = endRotation;
        // Matches the target to the end angle so Update does not ease the ring toward an older
        // target.
        targetRotation = endRotation;
        
        isAnimating = false;
        CalculateCircularLayout();
        
        // 旋转完成时触发事件
        OnRotationComplete?.Invoke(GetCenterIndex());
    }

    /// <summary>
    /// Version used by RotateToAngle: it has no known destination index, so it restacks only after
    /// the motion ends, around whichever item is then nearest the top.
    /// </summary>
    private IEnumerator RotateToAngleCoroutine(float targetAngle, float duration)
    {
        isAnimating = true;
        
        float startRotation = currentRotation;
        float endRotation = targetAngle;
        float elapsedTime = 0f;

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / duration;
            
            // 使用动画曲线控制缓动
            t = rotationCurve.Evaluate(t);

            // 直接使用插值后的角度
            currentRotation = Mathf.Lerp(startRotation, endRotation, t);
            
            // 更新布局
            CalculateCircularLayout();
            
            yield return null;
        }

        // 确保最终精确落在目标角度
        currentRotation = endRotation;
        targetRotation = endRotation;
        
        isAnimating = false;
        CalculateCircularLayout();
        
        // 动画完成时更新一次层级
        UpdateSiblingOrder(0, false);
        
        // 旋转完成时触发事件
        OnRotationComplete?.Invoke(GetCenterIndex());
    }

    /// <summary>
    /// Returns the signed shortest rotation, between -180 and 180 degrees, that would bring the
    /// clamped index to the top; it is 0 when there are no children.
    /// </summary>
    public float GetAngleOffset(int index)
    {
        if (rectChildren.Count == 0) return 0;
        index = Mathf.Clamp(index, 0, rectChildren.Count - 1);
        
        // 计算目标角度
        float targetAngle = index * itemAngle;
        
        // 规范化两个角度
        float normalizedCurrentRotation = NormalizeAngle(currentRotation);
        float normalizedTargetAngle = NormalizeAngle(targetAngle);
        
        // 返回最短角度差
        return Mathf.DeltaAngle(normalizedCurrentRotation, normalizedTargetAngle);
    }

    public int GetNearestCenterIndex()
    {
        return GetCenterIndex();
    }
    
    private float NormalizeAngle(float angle)
    {
        // 将角度规范化到 0-360 度之间
        angle %= 360f;
        
        // 确保角度是正值
        if (angle < 0)
        {
            // The % operator keeps the sign in C#, so -30 % 360 is -30, and adding 360 turns it
            // into 330.
            angle += 360f;
        }
        
        return angle;
    }

    private void Update()
    {
        // 平滑旋转
        if (Mathf.Abs(currentRotation - targetRotation) > 0.01f)
        {
            // Each frame covers the fraction Time.deltaTime*lerpSpeed of the remaining arc, so the
            // motion slows down as it nears the target and stops once within 0.01 degrees.
            currentRotation = Mathf.LerpAngle(currentRotation, targetRotation, Time.deltaTime * lerpSpeed);
            CalculateCircularLayout();
        }
    }

    public void RotateToNext(float duration = 0.5f)
    {
        int nextIndex = (GetCenterIndex() + 1) % rectChildren.Count;
        RotateToIndex(nextIndex, duration);
    }

    public void RotateToPrevious(float duration = 0.5f)
    {
        // Adding the count before the modulo keeps the result non-negative: with 5 items and
        // center 0 this gives (0 - 1 + 5) % 5 = 4.
        int previousIndex = (GetCenterIndex() - 1 + rectChildren.Count) % rectChildren.Count;
        RotateToIndex(previousIndex, duration);
    }

    public RectTransform GetItemAt(int index)
    {
        // Returns null for an out-of-range index instead of throwing.
        if (index < 0 || index >= logicalOrder.Count)
            return null;
            
        return logicalOrder[index];
    }
}
