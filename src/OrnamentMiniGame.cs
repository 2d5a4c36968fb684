/*
 * Handles clicks on an ornament that cycles through five states. Each accepted click restarts the
 * handle animation. States 1 to 4 mark the ornament open, light it only at night and drive the
 * screen animator, while state 0 switches everything off. Garden time-change events keep the two
 * lights in step with the open flag, and an animation event picks a random screen clip once state
 * 4 is reached. The handle sprite takes the garden mask colour at start and again whenever the
 * ornament reports a colour change.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.Serialization;

/// 放在配饰下的组件，用于处理可被点击且交互的配饰
public class OrnamentMiniGame : MonoBehaviour
{
    private static readonly int Close = Animator.StringToHash("Close");
    private static readonly int Click = Animator.StringToHash("Click");
    /// <summary>
    /// Click state from 0 to 4. It wraps from 4 back to 0, so five clicks return to the starting
    /// state.
    /// </summary>
    private int stateIndex;

    [SerializeField]
    private Animator handleAnimator;

    /// <summary>
    /// Hash of the handle animator's state at Awake, which each click replays from time 0.
    /// </summary>
    private int handleAnimHash;

    [SerializeField]
    private Animator screenAnimator;

    /// <summary>
    /// Set only in state 4 and cleared in state 0; RandomPlayAnimationEvent does nothing while it
    /// is false.
    /// </summary>
    private bool isRandomPlayingAnimation;

    private Ornament miniGameOrnament;

    [SerializeField]
    private SpriteRenderer handleSpriteRenderer;

    /// <summary>
    /// True in states 1 to 4. The time-change handlers check it so the lights follow day and night
    /// only while the ornament is open.
    /// </summary>
    private bool _isOpening;

    public Light2D outLight;

    public Light2D inLight;

    private void Awake()
    {
        SetHandleMaskColor(MonoSingleton<Garden>.Instance.gardenMaskColor);
        MonoSingleton<Garden>.Instance.OnChangeTimeFinished += OnTurnNightFinish;
        MonoSingleton<Garden>.Instance.OnChangeTime += OnTurnDayStart;
        miniGameOrnament = GetComponent<Ornament>();
        miniGameOrnament.OnChangeMaskColor += SetHandleMaskColor;
        // Read in Awake, so whatever state the handle animator is in at that moment becomes the
        // one every click replays.
        handleAnimHash = handleAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash;
    }

    private void OnDestroy()
    {
        //退出场景时，MonoSingleton.Instance会变成null
        if (MonoSingleton<Garden>.Instance == null)
            return;

        // Removes both handlers so neither the ornament nor the garden keeps calling into this
        // destroyed component.
        miniGameOrnament.OnChangeMaskColor -= SetHandleMaskColor;
        MonoSingleton<Garden>.Instance.OnChangeTimeFinished -= OnTurnNightFinish;
        MonoSingleton<Garden>.Instance.OnChangeTime -= OnTurnDayStart;
    }

    /// <summary>
    ///     配饰播放随机动画事件
    /// </summary>
    public void RandomPlayAnimationEvent()
    {
        if (!isRandomPlayingAnimation)
            return;

        // With int bounds the upper bound is excluded, so the result is 0, 1 or 2, and one of the
        // three clips always plays.
        switch (Random.Range(0, 3))
        {
            case 0:
                screenAnimator.Play("OrnamentTelephone_Game");
                break;
            case 1:
                screenAnimator.Play("OrnamentTelephone_Over");
                break;
            case 2:
                screenAnimator.Play("OrnamentTelephone_Never");
                break;
        }
    }

    private void SetHandleMaskColor(Color color)
    {
        handleSpriteRenderer.color = color;
    }

    /// <summary>
    ///     点击配饰
    /// </summary>
    private void OnMouseDown()
    {
        if (GameManager.Instance.cameraController.gameObjectCheck.isPointerOverUI)
            return;

        // Clicks are ignored while the ornament can be moved, so dragging it does not advance the
        // state.
        if (miniGameOrnament.dragObjectController._canMove)
            return;

        handleAnimator.Play(handleAnimHash, 0, 0);

        // Example: from state 4 the increment gives 5, which resets to 0 and takes the close
        // branch.
        stateIndex++;
        if (stateIndex > 4) stateIndex = 0;
        switch (stateIndex)
        {
            case 0:
                inLight.enabled = false;
                outLight.enabled = false;
                _isOpening = false;
                isRandomPlayingAnimation = false;
                screenAnimator.SetTrigger(Close);
                break;
            case 1:
                OpenLight();
                _isOpening = true;
                screenAnimator.SetTrigger(Click);
                break;
            case 2:
                OpenLight();
                _isOpening = true;
                screenAnimator.SetTrigger(Click);
                break;
            case 3:
                OpenLight();
                _isOpening = true;
                screenAnimator.SetTrigger(Click);
                break;
            case 4:
                OpenLight();
                _isOpening = true;
                // Unlike states 1 to 3, this state sets no Click trigger; from here the screen
                // changes only through RandomPlayAnimationEvent.
                isRandomPlayingAnimation = true;
                break;
        }
    }

    private void OpenLight()
    {
        // In daytime the lights stay off even though the ornament counts as open.
        // OnTurnNightFinish switches them on once a change to night finishes.
        if (MonoSingleton<Garden>.Instance.IsAtNight())
        {
            inLight.enabled = true;
            outLight.enabled = true;
        }
    }

    private void OnTurnNightFinish(bool isNight)
    {
        if (_isOpening && isNight)
        {
            inLight.enabled = true;
            outLight.enabled = true;
        }
    }

    private void OnTurnDayStart(bool isNight)
    {
        // This handler only switches lights off. Switching them on for night is left to
        // OnTurnNightFinish when the change finishes.
        if (_isOpening && !isNight)
        {
            inLight.enabled = false;
            outLight.enabled = false;
        }
    }
}
