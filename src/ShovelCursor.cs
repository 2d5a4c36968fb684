using UnityEngine;

/// <summary>
/// The shovel of collect mode. ShowShovel turns collect mode on and puts the shovel on the mouse; a
/// left click collects the mature mushroom under it. GameManager leaves collect mode on a right
/// click, and the shovel then hides itself.
/// </summary>
public class ShovelCursor : MonoBehaviour
{
    public void ShowShovel()
    {
        MonoSingleton<GameManager>.Instance.isInCollectMode = true;
        FollowMouse();
        gameObject.SetActive(true);
    }

    private void Update()
    {
        if (!MonoSingleton<GameManager>.Instance.isInCollectMode)
        {
            gameObject.SetActive(false);
            return;
        }

        FollowMouse();

        if (!Input.GetMouseButtonDown(0)) return;

        foreach (var mushroom in MonoSingleton<Garden>.Instance.currentMushrooms)
        {
            if (mushroom.growthType != MushroomGrowthType.Mature ||
                !MonoSingleton<DragInputManager>.Instance.IsMouseOverThisObject(mushroom.gameObject)) continue;

            // The collected mushroom leaves the garden list, so the loop stops here.
            mushroom.CollectMatureMushroom();
            return;
        }
    }

    private void FollowMouse()
    {
        Vector3 mousePosition = MonoSingleton<GameManager>.Instance.mainCamera.ScreenToWorldPoint(Input.mousePosition);
        mousePosition.z = 0;
        transform.position = mousePosition;
    }
}
