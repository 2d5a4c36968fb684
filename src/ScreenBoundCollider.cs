using System;
using UnityEngine;

/// <summary>
/// The bottom bound of the screen that the garden stands on: the EdgeCollider2D of the main ground,
/// raised above the taskbar by taskbarInfoOffset pixels (set from the settings page). UpdateCollider
/// moves the edge and raises OnColliderChange.
/// </summary>
[RequireComponent(typeof(EdgeCollider2D))]
public class ScreenBoundCollider : MonoBehaviour
{
    /// <summary>
    /// Screen pixels per world unit of the scene art: 1920 pixels span 19.2 units.
    /// </summary>
    private const float PixelsPerUnit = 100f;

    public int taskbarInfoOffset;
    public Action OnColliderChange;

    private EdgeCollider2D _edgeCollider;
    private float _bottomHeight;

    private void Awake()
    {
        _edgeCollider = GetComponent<EdgeCollider2D>();
        // The edge as built lies on the screen bottom; the offset is counted from there.
        _bottomHeight = _edgeCollider.points[0].y;
    }

    public void UpdateCollider()
    {
        // Keeps each point's x; an offset of 40 lifts the edge 0.4 units above the screen bottom.
        Vector2[] points = _edgeCollider.points;
        for (int i = 0; i < points.Length; i++)
        {
            points[i].y = _bottomHeight + taskbarInfoOffset / PixelsPerUnit;
        }

        _edgeCollider.points = points;
        OnColliderChange?.Invoke();
    }
}
