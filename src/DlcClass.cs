/*
 * Holds one DLC's Steam app id and group, and caches whether it is owned in IsBought once
 * CheckDlcBought runs.
 */
using System;
using UnityEngine;

[Serializable]
public class DlcClass
{
    public uint dlcAppId;
    public DLCGroup dlcGroup;
    /// <summary>
    /// Stays false until CheckDlcBought is called.
    /// </summary>
    public bool IsBought { get; private set; } = false;

    public void CheckDlcBought()
    {
        // DLC1 counts as owned without querying Steam.
        if (dlcGroup == DLCGroup.DLC1)
        {
            IsBought = true;
            return;
        }

        IsBought = SteamManager.HasDLC(dlcAppId);
        Debug.Log("是否已购买：" + dlcGroup + " ：" + IsBought);
    }
}
