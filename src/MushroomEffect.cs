/*
 * Plays one-shot glow animations on an Animator and a SpriteRenderer found on the same object.
 * Each Start method picks a sorting layer and order, moves the object in its parent's space and
 * then fires an Animator trigger, so the most recent call decides layer and position. Awake has to
 * run before any Start method, because it caches the components and the layer IDs they use.
 */
using UnityEngine;

public class MushroomEffect : MonoBehaviour
{
    /// <summary>
    /// 孢子综合光效类
    /// </summary>
    private static readonly int UnBoxEffect = Animator.StringToHash("unBoxEffect");
    private static readonly int GrowUpEffect = Animator.StringToHash("growUpEffect");

    private Animator _effectAnimator;

    private SpriteRenderer _spriteRenderer;
    
    /// <summary>
    /// 冒蘑菇光效动画
    /// </summary>
    private static readonly int MoundUpLevel1 = Animator.StringToHash("1Level_moundup");
    private static readonly int MoundUpLevel2 = Animator.StringToHash("2Level_moundup");
    private static readonly int MoundUpLevel3 = Animator.StringToHash("3Level_moundup");
    private static readonly int MoundUpLevel4 = Animator.StringToHash("4Level_moundup");

    /// <summary>
    /// 光效图Layer
    /// </summary>
    private int _coinSortingLayerID;
    private int _showSortingLayerID;

    private void Awake()
    {
        _effectAnimator = GetComponent<Animator>();
        _spriteRenderer = GetComponent<SpriteRenderer>();
        // Layer IDs are looked up by name once here, so each effect call only assigns an int.
        _coinSortingLayerID = SortingLayer.NameToID("Coins");
        _showSortingLayerID = SortingLayer.NameToID("Default");
    }

    public void StartUnboxEffect()
    {
        _spriteRenderer.sortingLayerID = _coinSortingLayerID;
        _spriteRenderer.sortingOrder = 0;
        // Unbox always plays at the parent's origin, while the grow-up and mound-up effects take a
        // position.
        gameObject.transform.localPosition = Vector3.zero;
        _effectAnimator.SetTrigger(UnBoxEffect);
    }

    public void StartGrowUpEffect(Vector3 pos)
    {
        _spriteRenderer.sortingLayerID = _coinSortingLayerID;
        _spriteRenderer.sortingOrder = 0;
        gameObject.transform.localPosition = pos;
        _effectAnimator.SetTrigger(GrowUpEffect);
    }
    
    public void StartMoundUpEffect(Vector3 pos,MushRoomRarity rarity)
    {
        // Mound-up draws on the Default layer at order -1, behind sprites at order 0 there, while
        // the other effects use the Coins layer at order 0.
        _spriteRenderer.sortingLayerID = _showSortingLayerID;
        _spriteRenderer.sortingOrder = -1;
        transform.localPosition = pos;
        // Normal to Legendary map to mound-up levels 1 to 4, and Dlc reuses level 4. A rarity
        // outside these cases fires no trigger, but the layer and position above have already
        // changed.
        switch (rarity)
        {
            case MushRoomRarity.Normal:
                _effectAnimator.SetTrigger(MoundUpLevel1);
                break;
            case MushRoomRarity.Rarity:
                _effectAnimator.SetTrigger(MoundUpLevel2);
                break;
            case MushRoomRarity.Epic:
                _effectAnimator.SetTrigger(MoundUpLevel3);
                break;
            case MushRoomRarity.Legendary:
                _effectAnimator.SetTrigger(MoundUpLevel4);
                break;
            case MushRoomRarity.Dlc:
                _effectAnimator.SetTrigger(MoundUpLevel4);
                break;
        } 
    }
}
