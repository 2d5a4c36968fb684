/*
 * Plays light-beam and rising-star animations on an Animator on the same object. Awake stores that
 * Animator and the SpriteRenderer into public fields hidden from the inspector. MoundLightBeam
 * picks a beam trigger by rarity, then moves the object to a local position set in the inspector.
 */
using UnityEngine;

/// <summary>
/// 挂在光柱上的动画组件 调配合pool使用 出现不同的光柱
/// </summary>
public class MushroomShining : MonoBehaviour
{
    [HideInInspector] public SpriteRenderer spriteRenderer;
    [HideInInspector] public Animator moundLightAnimator;
    
    private readonly int _upStars = Animator.StringToHash("MoundUpStars");
    
    private readonly int _isLightBeamLevel1 = Animator.StringToHash("LightBeam_level1");
    private readonly int _isLightBeamLevel2 = Animator.StringToHash("LightBeam_level2");
    private readonly int _isLightBeamLevel3 = Animator.StringToHash("LightBeam_level3");
    private readonly int _isLightBeamLevel4 = Animator.StringToHash("LightBeam_level4");
    private readonly int _isLightBeamLevel5 = Animator.StringToHash("LightBeam_level5");
    
    [SerializeField]private Vector3 lightBeamLocalPos;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        moundLightAnimator = GetComponent<Animator>();
    }

    /// <summary>
    /// 蘑菇光柱
    /// </summary>
    public void MoundLightBeam(MushRoomRarity mushRoomRarity)
    {
        // Each rarity gets its own beam level, Dlc included with level 5, whereas MushroomEffect's
        // mound-up glow shares level 4 between Legendary and Dlc.
        switch (mushRoomRarity)
        {
            case MushRoomRarity.Normal://如果是最低级
                moundLightAnimator.SetTrigger(_isLightBeamLevel1);
                break;
            case MushRoomRarity.Rarity:
                moundLightAnimator.SetTrigger(_isLightBeamLevel2);
                break;
            case MushRoomRarity.Epic:
                moundLightAnimator.SetTrigger(_isLightBeamLevel3);
                break;
            case MushRoomRarity.Legendary:
                moundLightAnimator.SetTrigger(_isLightBeamLevel4);
                break;
            case MushRoomRarity.Dlc:
                moundLightAnimator.SetTrigger(_isLightBeamLevel5);
                break;
        }
        //设置本体位置
        transform.localPosition = lightBeamLocalPos;
    }
    
    /// <summary>
    /// 上升的星星
    /// </summary>
    public void MoundUpStars()
    {
        // Fires the stars trigger without moving the object, so it plays wherever the last beam
        // call left it.
        moundLightAnimator.SetTrigger(_upStars);
    }
}
