/*
 * Displays a thanks panel: ShowThanksPage activates it and sets the title and body text.
 * SetListView or HideListView then switches between a large background with a name list and a
 * small background without one. The ListView calls OnItemRender for each item index it draws,
 * which reads from the copy of the names kept by SetListView.
 */
using System.Collections.Generic;
using Z.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 展示感谢名单UI类
/// 负责管理UI元素和界面切换逻辑
/// </summary>
public class CreditsThanksPage : MonoBehaviour
{
    [SerializeField] private Image backGroundImage;
    [SerializeField] private TextMeshProUGUI thanksTextTitle;
    [SerializeField] private TextMeshProUGUI thanksTextMain;
    [SerializeField] private ListView listView;

    [SerializeField] private Sprite smallBackground;
    [SerializeField] private Sprite bigBackground;
    
    /// <summary>
    /// Filled only by SetListView; OnItemRender reads it by the ListView's item index.
    /// </summary>
    private List<string> thanksnameList;

    private void Awake()
    {
        listView.onItemRender.AddListener(OnItemRender);
    }

    public void ShowThanksPage(string titleText,string contentText)
    {
        gameObject.SetActive(true);
        thanksTextTitle.text = titleText;
        thanksTextMain.text = contentText;
    }

    public void SetListView(string[] texts)
    {
        backGroundImage.sprite = bigBackground;
        // SetNativeSize resizes the image to the new sprite, so the panel's size changes with the
        // layout.
        backGroundImage.SetNativeSize();
        listView.gameObject.SetActive(true);
        // The item count is set before RefreshList, so rendered indices stay within the copied
        // names (0 to Length - 1).
        listView.numItems = (uint) texts.Length;
        thanksnameList = new List<string>(texts);
        listView.RefreshList();
    }

    public void HideListView()
    {
        backGroundImage.sprite = smallBackground;
        backGroundImage.SetNativeSize();
        listView.gameObject.SetActive(false);
    }


    private void OnItemRender(int index, UIReferenceComponent ui)
    {
        ui.GetUI<TextMeshProUGUI>("ThanksName_TextMeshProUGUI").text = thanksnameList[index];
    }
}
