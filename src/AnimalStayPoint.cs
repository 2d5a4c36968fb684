/*
 * Gives an ornament rectangles where animals can land, and keeps it registered with
 * AnimalTargetManager until it is sold or destroyed. Each StayRectArea is a rectangle in this
 * transform's local space and is tagged Top or Inside. Random landing points are drawn inside one
 * matching rectangle and then turned into world positions. The drag hooks set isDisable on every
 * area, and the manager's search skips disabled areas, so animals are not sent to an ornament
 * while it is being dragged.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimalStayPoint : MonoBehaviour
{
    [Header("区域配置")]
    [Tooltip("配置多个矩形区域，动物会在这些区域内随机取点")]
    public List<StayRectArea> stayRectAreas = new List<StayRectArea>();

    [Header("层级设置")]
    public float zOffset = 0f;
    public int orderLayerOffset = 0;

    /// <summary>
    /// Taken from the same GameObject in Start and subscribed to its sell event; OnSell and
    /// OnDestroy unsubscribe and null it, so whichever runs second finds nothing to detach.
    /// </summary>
    private Ornament m_Ornament;

    public enum StayPointType
    {
        Top,
        Inside
    }

    private void Start()
    {
        // If the manager does not exist yet when Start runs, this point is never registered and
        // the manager will never offer it.
        if (MonoSingleton<AnimalTargetManager>.HasInstance)
        {
            MonoSingleton<AnimalTargetManager>.Instance.RegisterStayPoint(this);
        }

        m_Ornament = GetComponent<Ornament>();
        if (m_Ornament)
        {
            m_Ornament.OnSellOrnament += OnSell;
        }
    }

    /// <summary>
    /// Unregisters as soon as the ornament is sold, so it stops being a target before the object is
    /// gone; OnDestroy repeats the call, and List.Remove on an item already removed just returns
    /// false.
    /// </summary>
    private void OnSell()
    {
        if (MonoSingleton<AnimalTargetManager>.HasInstance)
        {
            MonoSingleton<AnimalTargetManager>.Instance.UnregisterStayPoint(this);
        }

        if(m_Ornament)
        {
            m_Ornament.OnSellOrnament -= OnSell;
            m_Ornament = null;
        }
    }

    private void OnDestroy()
    {
        if (MonoSingleton<AnimalTargetManager>.HasInstance)
        {
            MonoSingleton<AnimalTargetManager>.Instance.UnregisterStayPoint(this);
        }

        if (m_Ornament)
        {
            m_Ornament.OnSellOrnament -= OnSell;
            m_Ornament = null;
        }
    }

    /// <summary>
    /// 获取随机矩形内的点（用于动物停靠）
    /// </summary>
    public Vector3 GetRandomPosition(StayPointType targetType)
    {
        // With no areas, or none of the requested type, the fallback is the object's own pivot.
        if (stayRectAreas.Count == 0) return transform.position;

        // 筛选出匹配的区域
        List<StayRectArea> validAreas = stayRectAreas.FindAll(a => a.pointType == targetType);
        if (validAreas.Count == 0) return transform.position;

        // 随机选择一个区域
        StayRectArea randomArea = validAreas[Random.Range(0, validAreas.Count)];

        // 在该区域内随机取点
        float randomX = Random.Range(randomArea.rect.xMin, randomArea.rect.xMax);
        float randomY = Random.Range(randomArea.rect.yMin, randomArea.rect.yMax);
        Vector3 localPos = new Vector3(randomX, randomY, 0f);

        // 转换为世界坐标
        return transform.TransformPoint(localPos);
    }

    /// <summary>
    /// 获取可探索区域的随机位置
    /// </summary>
    public Vector3 GetRandomPosition(StayPointType targetType, out StayRectArea selectedArea)
    {
        // selectedArea stays null on both fallback returns, so callers get the pivot with no area.
        selectedArea = null;
        if (stayRectAreas.Count == 0) return transform.position;

        List<StayRectArea> validAreas = stayRectAreas.FindAll(a => a.pointType == targetType);
        if (validAreas.Count == 0) return transform.position;

        selectedArea = validAreas[Random.Range(0, validAreas.Count)];

        float randomX = Random.Range(selectedArea.rect.xMin, selectedArea.rect.xMax);
        float randomY = Random.Range(selectedArea.rect.yMin, selectedArea.rect.yMax);
        Vector3 localPos = new Vector3(randomX, randomY, 0f);

        return transform.TransformPoint(localPos);
    }

    public bool HasStayPointType(StayPointType targetType)
    {
        // Checks the type only; isDisable is not looked at here, unlike the manager's
        // HasValidStayArea.
        if (stayRectAreas.Count == 0) return false;
        return stayRectAreas.Exists(a => a.pointType == targetType);
    }

    /// <summary>
    /// Disables every area whatever its type, which removes this point from AnimalTargetManager's
    /// results until OnCancelDrag or OnPlace clears the flags again.
    /// </summary>
    public void OnBeginDrag() // 标记为开始拖拽
    {
        for (int i = 0; i < stayRectAreas.Count; i++)
        {
            stayRectAreas[i].isDisable = true;
        }
    }

    public void OnCancelDrag() // 标记为取消拖拽
    {
        for (int i = 0; i < stayRectAreas.Count; i++)
        {
            stayRectAreas[i].isDisable = false;
        }
    }
    
    /// <summary>
    /// Does the same as OnCancelDrag: every area becomes selectable again once the ornament is put
    /// down.
    /// </summary>
    public void OnPlace() // 标记为放下
    {
        for (int i = 0; i < stayRectAreas.Count; i++)
        {
            stayRectAreas[i].isDisable = false;
        }
    }
}
