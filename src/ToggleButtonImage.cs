/*
 * Cycles a button's Image through a list of sprites, one sprite for each click.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButtonImage : MonoBehaviour
{
    [Header("需要轮流切换的图片列表,默认第一张未激活,第二张激活")]
    public Sprite[] toggleSprites;
    [Header("按钮的Image组件（可选，自动获取）")]
    public Image buttonImage;
    private int currentSpriteIndex = 0; // 当前显示的图片索引
    // 按钮点击事件（供UI按钮绑定）
    public void OnButtonClicked()
    {
        if (toggleSprites == null || toggleSprites.Length == 0)
        {
            Debug.LogWarning("请先在Inspector面板添加要切换的图片！");
            return;
        }
        // The sprite at the current index is shown before the index advances, so with two sprites
        // the clicks show 0, 1, 0 and so on.
        buttonImage.sprite = toggleSprites[currentSpriteIndex];
        currentSpriteIndex = (currentSpriteIndex + 1) % toggleSprites.Length;
    }

    // 可选：手动设置指定索引的图片（比如从其他逻辑调整当前图片）
    public void SetSpriteByIndex(int index)
    {
        if (toggleSprites != null && toggleSprites.Length > 0)
        {
            // For example, index 5 with 2 sprites shows sprite 1, and the next click shows sprite
            // 0.
            currentSpriteIndex = index % toggleSprites.Length;
        }
        OnButtonClicked();
    }
}
