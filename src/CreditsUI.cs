/*
 * Holds four button and four doll prefab references assigned in the Inspector, with no behaviour
 * of its own.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI控制器 - 负责管理感谢名单系统的界面交互
/// </summary>
public class CreditsUI : MonoBehaviour
{
    [Header("UI组件")]
    [SerializeField] private Button credits_Button1;
    [SerializeField] private Button credits_Button2;
    [SerializeField] private Button credits_Button3;
    [SerializeField] private Button credits_Button4;

    [SerializeField] private GameObject creditsDoll1_prefab;
    [SerializeField] private GameObject creditsDoll2_prefab;
    [SerializeField] private GameObject creditsDoll3_prefab;
    [SerializeField] private GameObject creditsDoll4_prefab;
}
