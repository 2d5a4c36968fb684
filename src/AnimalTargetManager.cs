/*
 * Central registry of stay points that turns an animal type into a world target position. Stay
 * points add and remove themselves, and GetRandomTargetPosition filters them by active state, area
 * type and disabled flag. It picks one at random, asks it for a point inside a matching rectangle,
 * then adjusts z. For Top areas, a physics point test above the rectangle's centre rejects
 * ornaments that have another stay point stacked on them. When nothing qualifies, the target falls
 * back to a random spot in the air above the ground band reported by AnimalManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimalTargetManager : MonoSingleton<AnimalTargetManager>
{
    /// <summary>
    /// Filled only through RegisterStayPoint and UnregisterStayPoint; Register ignores duplicates,
    /// so each point appears at most once.
    /// </summary>
    private List<AnimalStayPoint> allStayPoints = new List<AnimalStayPoint>();

    /// <summary>
    /// 根据动物类型获取可用的停靠点
    /// </summary>
    public List<AnimalStayPoint> GetAvailableStayPoints(AnimalType animalType, bool preferTop = false)
    {
        List<AnimalStayPoint> result = new List<AnimalStayPoint>();

        // 优先 Top 时使用 Top，否则根据动物类型确定需要的停靠点类型
        AnimalStayPoint.StayPointType targetType = preferTop
            ? AnimalStayPoint.StayPointType.Top
            : GetStayPointTypeForAnimal(animalType);

        foreach (var point in allStayPoints)
        {
            // 只要父节点有一个未激活，动物就会判定该点失效
            if (!point.gameObject.activeInHierarchy) continue;

            // A point qualifies as soon as one of its areas passes HasValidStayArea; the result
            // can be empty.
            if (HasValidStayArea(point, targetType))
            {
                result.Add(point);
            }
        }

        return result;
    }

    /// <summary>
    /// 检查停靠点是否有指定类型的有效区域
    /// </summary>
    private bool HasValidStayArea(AnimalStayPoint point, AnimalStayPoint.StayPointType targetType)
    {
        foreach (var area in point.stayRectAreas)
        {
            if (area.pointType != targetType) continue;
            if (area.isDisable) continue;

            // 如果需要 Top 类型，进行空中检测
            if (targetType == AnimalStayPoint.StayPointType.Top)
            {
                // The test point is the rect centre in world space, raised by stackCheckOffset.
                // For example, a centre at local (0, 1) on an unrotated, unscaled point at (2, 0)
                // lands at (2, 1); with an offset of 0.5 it becomes (2, 1.5).
                Vector2 checkPos = (Vector2)point.transform.TransformPoint(
                    new Vector3(area.rect.center.x, area.rect.center.y, 0)
                ) + Vector2.up * area.stackCheckOffset;

                // A Top area that has another stay point's collider over it is skipped, but other
                // Top areas on the same point can still qualify.
                if (!IsTopOfStack(point, checkPos)) continue;
            }

            return true; // 找到至少一个有效区域
        }

        return false;
    }

    /// <summary>
    /// 获取动物类型对应的停靠点类型
    /// </summary>
    private AnimalStayPoint.StayPointType GetStayPointTypeForAnimal(AnimalType animalType)
    {
        // Only Bird maps to Top; Butterfly, Bee, Frog and every other type map to Inside.
        switch (animalType)
        {
            case AnimalType.Butterfly:
            case AnimalType.Bee:
            case AnimalType.Frog:
                return AnimalStayPoint.StayPointType.Inside;

            case AnimalType.Bird:
                return AnimalStayPoint.StayPointType.Top;

            default:
                return AnimalStayPoint.StayPointType.Inside;
        }
    }

    /// <summary>
    /// 获取随机目标点
    /// </summary>
    public Vector3 GetRandomTargetPosition(AnimalType animalType, out bool isEmptyPoint)
    {
        // preferTop is left false here, so the type used for filtering is the same one recomputed
        // for GetRandomPosition below, and the chosen point is known to have an area of that type.
        var availablePoints = GetAvailableStayPoints(animalType);

        if (availablePoints.Count == 0)
        {
            // isEmptyPoint tells the caller that the position is open ground rather than a stay
            // point.
            isEmptyPoint = true;
            return GetGroundRandomPosition();
        }

        AnimalStayPoint selectedPoint = availablePoints[Random.Range(0, availablePoints.Count)];
        StayRectArea selectedArea;

        AnimalStayPoint.StayPointType targetType = GetStayPointTypeForAnimal(animalType);
        // GetRandomPosition can still pick an area that HasValidStayArea rejected (disabled, or
        // covered for Top), because it filters by type only.
        Vector3 pos = selectedPoint.GetRandomPosition(targetType, out selectedArea);

        // zOffset shifts depth per ornament; butterflies then overwrite z completely so they are
        // drawn in front of every registered point.
        pos.z += selectedPoint.zOffset;

        if (animalType == AnimalType.Butterfly)
        {
            pos.z = GetFrontmostZ();
        }

        isEmptyPoint = false;
        return pos;
    }

    /// <summary>
    /// 获取随机目标点（preferTop 参数）
    /// </summary>
    public Vector3 GetRandomTargetPosition(AnimalType animalType, bool preferTop)
    {
        var availablePoints = GetAvailableStayPoints(animalType, preferTop);

        if (availablePoints.Count == 0)
        {
            return GetGroundRandomPosition();
        }

        AnimalStayPoint selectedPoint = availablePoints[Random.Range(0, availablePoints.Count)];
        // The same type GetAvailableStayPoints filtered the points by.
        AnimalStayPoint.StayPointType targetType = preferTop
            ? AnimalStayPoint.StayPointType.Top
            : GetStayPointTypeForAnimal(animalType);

        StayRectArea selectedArea;
        Vector3 pos = selectedPoint.GetRandomPosition(targetType, out selectedArea);

        pos.z += selectedPoint.zOffset;

        if (animalType == AnimalType.Butterfly)
        {
            pos.z = GetFrontmostZ();
        }

        return pos;
    }

    /// <summary>
    /// 检查是否是摆件顶部
    /// </summary>
    private bool IsTopOfStack(AnimalStayPoint point, Vector2 checkPos)
    {
        Collider2D[] hitColliders = Physics2D.OverlapPointAll(checkPos);
        // Called on the point itself, GetComponentInParent returns that same component, so only
        // colliders belonging to a different stay point's hierarchy count as covering it;
        // colliders with no AnimalStayPoint above them are ignored.
        AnimalStayPoint selfStayPoint = point.GetComponentInParent<AnimalStayPoint>();

        foreach (var col in hitColliders)
        {
            AnimalStayPoint hitPoint = col.GetComponentInParent<AnimalStayPoint>();
            if (hitPoint != null && hitPoint != selfStayPoint)
            {
                return false;
            }
        }

        return true;
    }

    private Vector3 GetGroundRandomPosition()
    {
        Vector2 xRange = MonoSingleton<AnimalManager>.Instance.GetGroundXRange();
        // Keeps one unit away from each ground edge: a range of (-10, 10) gives x in [-9, 9].
        float randomX = Random.Range(xRange.x + 1f, xRange.y - 1f);
        float randomY = GetRandomScreenYPoint();
        return new Vector3(randomX, randomY, 0);
    }

    public float GetRandomScreenYPoint()
    {
        Camera cam = Camera.main;
        // The band starts one unit above ground and is at most five units high; with ground at 0
        // and the camera's top edge at y 4, minY is 1 and maxY is min(6, 3) = 3.
        float minY = MonoSingleton<AnimalManager>.Instance.GetGroundHeight() + 1;

        // 默认的最大 Y（如果没有相机，给一个保底值）
        float maxY = minY + 5f;
        if (cam != null)
        {
            // 获取屏幕顶部的世界坐标高度 (Viewport Y = 1)
            float screenTopY = cam.ViewportToWorldPoint(new Vector3(0f, 1f, 0f)).y;
            // 限制最大高度为屏幕顶部往下偏移 1 单位，防止飞出屏幕
            maxY = Mathf.Min(maxY, screenTopY - 1f);
        }

        return Random.Range(minY, maxY);
    }

    private float GetFrontmostZ()
    {
        // Starting from 0 means the result is at least 0.1 even if every point has negative z;
        // with points at z -1 and 0.5 it returns 0.6.
        float maxZ = 0f;
        foreach (var point in allStayPoints)
        {
            if (point.transform.position.z > maxZ)
                maxZ = point.transform.position.z;
        }
        return maxZ + 0.1f;
    }

    /// <summary>
    /// Called from AnimalStayPoint.Start; the Contains check keeps repeat registrations from adding
    /// duplicates.
    /// </summary>
    public void RegisterStayPoint(AnimalStayPoint point)
    {
        if (!allStayPoints.Contains(point))
            allStayPoints.Add(point);
    }

    public void UnregisterStayPoint(AnimalStayPoint point)
    {
        allStayPoints.Remove(point);
    }
}
