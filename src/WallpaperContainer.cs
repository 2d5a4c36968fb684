/*
 * Keeps one WallPaper child per entry in a SceneDayTimeData's timeWallPapers. ChangeWallpaper
 * first creates or destroys children until the counts match, then assigns sprites by index.
 * SetMainTexture, SetSecondTexture and SetBlend pass crossfade settings on to every layer. The
 * texture setters index by the data's length, so ChangeWallpaper must already have sized the list
 * for that data. SetActive switches sprites and collider together, while the other two setters
 * switch one each.
 */
using System.Collections.Generic;
using UnityEngine;

public class WallpaperContainer : MonoBehaviour
{
    /// <summary>
    /// Each layer that ChangeWallpaper touches takes this visibility, so layers keep the state last
    /// set.
    /// </summary>
    public bool isActive;
    [SerializeField] private GameObject wallpaperPrefab;

    public BoxCollider2D _wallpaperCollider;

    private List<WallPaper> _wallpapers = new List<WallPaper>();


    public void ChangeWallpaper(SceneDayTimeData sceneDayTimeData)
    {
        CheckDifferenceBetweenWallpapers(sceneDayTimeData);
        for (int i = 0; i < _wallpapers.Count; i++)
        {
            _wallpapers[i].ChangeSprite(sceneDayTimeData.timeWallPapers[i]);
            // Visibility is applied after the sprite, so a newly created layer follows the
            // container's current state.
            _wallpapers[i].gameObject.SetActive(isActive);
        }
    }

    private void CheckDifferenceBetweenWallpapers(SceneDayTimeData sceneDayTimeData)
    {
        if (_wallpapers.Count != sceneDayTimeData.timeWallPapers.Length)
        {
            int difference = sceneDayTimeData.timeWallPapers.Length - _wallpapers.Count;
            if (difference > 0)
            {
                for (int i = 0; i < difference; i++)
                {
                    WallPaper wallpaper = Instantiate(wallpaperPrefab, transform.position, Quaternion.identity, transform).GetComponent<WallPaper>();
                    _wallpapers.Add(wallpaper);
                    
                    // Order is minus the new count: the first layer is -1 and the second -2, so
                    // each later layer draws behind the earlier ones.
                    wallpaper.SetSpriteRendererSortOrder(-_wallpapers.Count);
                }
            }
            else if (difference < 0)
            {
                // Removes from the end, with the count captured before RemoveAt shrinks the list.
                // For example, count 5 and difference -2 removes indexes 4 and 3, leaving 3.
                for (int count = _wallpapers.Count, i = _wallpapers.Count - 1; i >= count + difference; i--)
                {
                    Destroy(_wallpapers[i].gameObject);
                    _wallpapers.RemoveAt(i);
                }
            }
        }
    }

    public void SetActive(bool active)
    {
        foreach (var wallpaper in _wallpapers)
        {
            wallpaper.gameObject.SetActive(active);
        }

        isActive = active;
        _wallpaperCollider.enabled = active;
    }

    public void SetSpriteActive(bool active)
    {
        foreach (var wallpaper in _wallpapers)
        {
            wallpaper.gameObject.SetActive(active);
        }

        isActive = active;
    }

    public void SetColliderActive(bool active)
    {
        _wallpaperCollider.enabled = active;
    }

    public void SetSecondTexture(SceneDayTimeData timeData)
    {
        // Loops over the data's length, not the list's, so the list needs at least that many
        // layers.
        for (int i = 0; i < timeData.timeWallPapers.Length; i++)
        {
            _wallpapers[i].SetSecondTexture(timeData.timeWallPapers[i]);
        }
    }

    public void SetMainTexture(SceneDayTimeData timeData)
    {
        for (int i = 0; i < timeData.timeWallPapers.Length; i++)
        {
            _wallpapers[i].SetMainTexture(timeData.timeWallPapers[i]);
        }
    }

    public void SetBlend(float blendFactor)
    {
        foreach (var wallpaper in _wallpapers)
        {
            wallpaper.SetBlend(blendFactor);
        }
    }
}
