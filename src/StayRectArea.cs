/*
 * Serializable settings for one rectangular area: its stay-point type, a disable flag, the Rect,
 * and a tolerance for the stacking check.
 */
using UnityEngine;

[System.Serializable]
public class StayRectArea
{
    public AnimalStayPoint.StayPointType pointType; // 坐标点类型
    public bool isDisable;
    public Rect rect;
        
    // 叠加检测允许的偏移量 (单位：米)
    // 检测时只检测中心点，如果误差小于此值，视为同一个位置
    public float stackCheckOffset = 0.1f; 
}
