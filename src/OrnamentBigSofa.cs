/*
 * Clicking the sofa toggles a bear doll: the first click hides the sofa's own bear sprite and
 * spawns a separate doll object under the ornament's parent, and the next click destroys that doll
 * and shows the sprite again. Clicks over UI are ignored.
 */
using System;
using UnityEngine;

public class OrnamentBigSofa : MonoBehaviour
{
    public GameObject bearDoll;
    public bool isDropped = false;
    private GameObject _bearDollInstance;

    public Transform initTransform;

    private Ornament _bigSofaOrnament;
    
    public SpriteRenderer bearSpriteRenderer;

    private void Awake()
    {
        _bigSofaOrnament = GetComponent<Ornament>();
    }

    private void OnMouseDown()
    {
        if(GameManager.Instance.cameraController.gameObjectCheck.isPointerOverUI)
            return;
        if (!isDropped)
        {
            _bearDollInstance = Instantiate(bearDoll, initTransform.position, Quaternion.identity,
                _bigSofaOrnament.transform.parent);
            bearSpriteRenderer.enabled = false;
            isDropped = true;
            //首次点击弹出提示
            if (!SaveManager.Instance.gameData.neverShowOrnamentDropTip)
                Tips.Instance.ShowTip(GameManager.Instance.localizationMgr.GetLocalization((uint)TipContent.BearTip),GameManager.Instance.localizationMgr.GetLocalization((uint)TipUI.Common), 0.5f,OnToggleSelect);
            SteamSDK.SO.FindCreditsDollAchievementSO.RecordDollCount();
            // 触发Steam成就检查
            try
            {
                SteamSDK.SteamAchievementManager.Instance.TriggerAchievementCheck("Achievement_Find_Doll");
            }
            catch (Exception e)
            {
                Debug.LogWarning($"触发成就检查失败: {e.Message}");
            }
        }
        else
        {
            Destroy(_bearDollInstance);
            bearSpriteRenderer.enabled = true;
            isDropped = false;
        }
    }

    private void OnToggleSelect(bool isOn)
    {
        SaveManager.Instance.gameData.neverShowOrnamentDropTip = isOn;
    }
}
