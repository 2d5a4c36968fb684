/*
 * Hands out and takes back MushRoom instances through a PoolBase built in Awake from the prefab
 * and parent set in the inspector. Before a spawn it may open a letter. That happens once Garden's
 * currentMushroom reaches 18 and the player hasn't opted out. The letter's callback assembles rich
 * text from localized strings and shows it as a tip, whose toggle stores the opt-out in save data.
 * The spawn itself goes ahead either way.
 */
using System.Text;
using UnityEngine.Events;
using UnityEngine;

public class MushRoomPool : MonoSingleton<MushRoomPool>
{
    public LetterMessage letterMessage;

    public MushRoom mushroomPrefab;
    public Transform mushroomParent; // 模板父节点

    private PoolBase<MushRoom> _pool; // 使用通用对象池
    /// <summary>
    /// Shared across calls and cleared at the start of each letter callback, so every letter is
    /// rebuilt rather than appended to an earlier one.
    /// </summary>
    private StringBuilder letterMessageBuilder = new StringBuilder(256); // 适当初始化容量

    protected override void Awake()
    {
        // SpawnMushroom and ReleaseMushroom both go through _pool, so they need this Awake to have
        // run first.
        base.Awake();
        // 初始化通用对象池：预制体、初始容量50、最大容量300、父节点
        _pool = new PoolBase<MushRoom>(mushroomPrefab, initialSize: 50, maxSize: 300, mushroomParent);
    }


    public MushRoom SpawnMushroom(Vector3 position, System.Action<MushRoom> callback = null)
    {
        // With currentMushroom at 17 no letter is shown; at 18 or above it is shown on every spawn
        // until the tip's toggle sets neverShowMessageTip.
        if (Garden.Instance.currentMushroom >= 18 && !SaveManager.Instance.gameData.neverShowMessageTip)
        {
            letterMessage.ShowLetter(() =>
            {
                letterMessageBuilder.Clear();
                letterMessageBuilder.Append("<#e45a3f>");
                letterMessageBuilder.Append(
                    GameManager.Instance.localizationMgr.GetLocalization(55u));
                letterMessageBuilder.Append("</color>\\n\\n");

                letterMessageBuilder.Append(
                    "<size=12><align=left><margin left=12%><line-height=0.8em><#4c9287>");

                letterMessageBuilder.Append(GameManager.Instance.localizationMgr.GetLocalization(
                    514u));
                letterMessageBuilder.Append("\\n\\n");

                letterMessageBuilder.Append(GameManager.Instance.localizationMgr.GetLocalization(
                    56u));
                letterMessageBuilder.Append("\\n\\n");

                letterMessageBuilder.Append(GameManager.Instance.localizationMgr.GetLocalization(
                    57u));
                letterMessageBuilder.Append("\\n\\n");
                letterMessageBuilder.Append(GameManager.Instance.localizationMgr.GetLocalization(
                    58u));

                letterMessageBuilder.Append("</line-height></margin left></align>\\n");
                letterMessageBuilder.Append(GameManager.Instance.localizationMgr.GetLocalization(
                    59u));

                // The toggle callback assigns isOn as it is, so unticking the box later turns the
                // letter back on.
                Tips.Instance.ShowTip(letterMessageBuilder.ToString(),
                    GameManager.Instance.localizationMgr.GetLocalization(
                        (uint)TipUI.Common),
                    1f,
                    isOn =>
                    {
                        SaveManager.Instance.gameData.neverShowMessageTip =
                            isOn; // 勾选"不再提示"
                    });
            });
        }

        // Runs after the letter check whatever its outcome, passing the callback to the pool
        // unchanged.
        return _pool.GetObject(position, callback);
    }

    public void ReleaseMushroom(MushRoom mushRoom)
    {
        _pool.ReleaseObject(mushRoom);
    }
}
