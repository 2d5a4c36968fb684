/*
 * Runs the first-play tutorial. Tutorial builds a fixed list of 23 TutorialStep entries and hands
 * it to TutorialManager, starting from the save's currentTutorialStep. Each step points a hint
 * animation at a scene object or UI element and ends either on a left click or when its
 * customCondition returns true. Start subscribes to shop, water-button, drag and scene-change
 * events that only set private flags, which those conditions read. Several steps'
 * onTutorialFinished clear a flag, so the next step waits for a fresh event rather than one that
 * happened earlier, and the last step marks the tutorial finished in save data.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class NewGameGenerate : MonoBehaviour
{
    /// <summary>
    /// Hidden in the inspector, so it has to be assigned from code before Start; Start skips all
    /// drag and scene-change hookups while it is null, and Tutorial dereferences it without a
    /// check.
    /// </summary>
    [HideInInspector] public MushRoom step1mushroom;
    public RectTransform shoppingToggle;
    public RectTransform settingToggle;

    public SettingPage settingPage;
    public GameObject wallPaperBtn;

    public ShoppingPage step2ShoppingPage;

    public EggDetail step3EggDetail;
    /// <summary>
    /// Set by the shop's one-time purchase action and read by step 12; nothing here resets it.
    /// </summary>
    private bool isBountEgg;

    
    public WaterUI waterUI;
    public Button waterButton;
    /// <summary>
    /// Any click on waterButton after Start sets it, including one made before step 13 is reached.
    /// </summary>
    private bool isClickedWater;

    public Water waterCursor;
    /// <summary>
    /// Assigned from code like step1mushroom; Start hooks its drag events whenever step1mushroom is
    /// set.
    /// </summary>
    [HideInInspector]public Ornament woodOrnament;

    public Button statusButton;

    /// <summary>
    /// Set when step1mushroom starts a drag, cleared when steps 3 and 7 finish, and read by steps 4
    /// and 8.
    /// </summary>
    private bool _isDragMushroomOnOrnament;
    /// <summary>
    /// Set when the wood ornament starts a drag, cleared when step 5 finishes, and read by step 6.
    /// </summary>
    private bool _isDragWood;
    /// <summary>
    /// Set when step1mushroom is placed or its drag cancelled, cleared when steps 4 and 8 finish,
    /// and read by steps 5 and 9.
    /// </summary>
    private bool _isMushroomPlace;
    /// <summary>
    /// Set when the wood ornament is placed, cleared when step 6 finishes, and read by step 7.
    /// </summary>
    private bool _isOrnamentPlace;

    public ParticleSystem waterParticle;
    /// <summary>
    /// Seconds of watering-particle play counted by step 14; never reset, so time from separate
    /// watering bursts adds up.
    /// </summary>
    private float wateringTimer;

    public RectTransform changeSceneRect;
    /// <summary>
    /// Set by Garden's scene-change event and read by step 20.
    /// </summary>
    private bool isChangedScene;

    public RectTransform videoTutorialButton;
    public RectTransform videoTutorialPage;

    private void Awake()
    {
        // Set in Awake: Garden reads it when the save loads, which can come before this Start.
        MonoSingleton<Garden>.Instance.newGameGenerate = this;
    }
    
    private void Start()
    {
        //当点击商店的1次性购买按钮之后 生效
        step2ShoppingPage.onBuyMushroomAction += () =>
        {
            isBountEgg = true;
        };
        
        waterButton.onClick.AddListener(() =>
        {
            isClickedWater = true;
        });
        
        if(step1mushroom == null) return;

        // OnPlace and OnCancel both count as the mushroom being put down, so steps 5 and 9 pass
        // whether it lands or the drag is cancelled.
        step1mushroom.dragObjectController.OnPlace += (hitObject) =>
        {
            this._isMushroomPlace = true;
        };
        step1mushroom.dragObjectController.OnCancel += (hitObject) =>
        {
            this._isMushroomPlace = true;
        };
        woodOrnament.dragObjectController.OnBeginDrag += () =>
        {
            this._isDragWood = true;
        };
        woodOrnament.dragObjectController.OnPlace += (hitObject) =>
        {
            this._isOrnamentPlace = true;
        };
        step1mushroom.dragObjectController.OnBeginDrag += () =>
        {
            this._isDragMushroomOnOrnament = true;
        };
        
        //监测切换场景
        Garden.Instance.OnSceneChange += () =>
        {
            //切换场景后记录
            isChangedScene = true;
        };
    }
 
    public void Tutorial()
    {
        // Steps are added in order, so tutorialStepN sits at list position N minus one, which
        // matches the region titles that count from 0.
        var steps = new System.Collections.Generic.List<TutorialStep>();
        
        #region 0是拖动蘑菇的箭头引导
        
       
        var tutorialStep1 = new TutorialStep();
        tutorialStep1.animateName = "Arrow_Down_Left";
        
        tutorialStep1.targetType = TutorialTargetType.GameObject;
        tutorialStep1.targetGameObject = step1mushroom.gameObject;
        tutorialStep1.requiredAction = TutorialAction.Custom;
        //切换蘑菇形状开始
        tutorialStep1.customCondition = () =>
        {
            // Done as soon as the mound breaks open into a mushroom.
            return step1mushroom.growthType != MushroomGrowthType.Mound;
        };
        tutorialStep1.arrowOffset = new Vector2(0f, 40f);
        tutorialStep1.hintTextOffset = new Vector2(0f, 50f);
        steps.Add(tutorialStep1);
        #endregion

        
        #region 1蘑菇缩放引导
        //Scene滚轮缩放 要切换一次孢子大小 才算完成引导
        var tutorialStep2 = new TutorialStep();
        tutorialStep2.animateName = "MouseScroll";

        tutorialStep2.targetType = TutorialTargetType.GameObject;
        tutorialStep2.targetGameObject = step1mushroom.gameObject;
        tutorialStep2.requiredAction = TutorialAction.Custom;
        tutorialStep2.customCondition = () =>
        {
            // Any CameraController.currentPxScale other than 1 completes it.
            return CameraController.currentPxScale != 1;
        };
        tutorialStep2.arrowOffset = new Vector2(-40, -20);
        tutorialStep2.hintTextOffset = new Vector2(0f, 50f);
        steps.Add(tutorialStep2);
        
        #region 当自己拖动之后 手自动拖动到灯泡那里

        var tutorialStep3 = new TutorialStep();
        tutorialStep3.animateName = "Arrow_Down_Right";

        tutorialStep3.targetType = TutorialTargetType.GameObject;
        tutorialStep3.targetGameObject = step1mushroom.gameObject;
        tutorialStep3.requiredAction = TutorialAction.Custom;
        tutorialStep3.customCondition = () =>
        {
            // Needs the status bar open and showing this exact mushroom; showing a different one
            // keeps the step waiting.
            return MonoSingleton<StatusBar>.Instance.isShow&& MonoSingleton<StatusBar>.Instance._currentMushroom == step1mushroom;
        };
        tutorialStep3.arrowOffset = new Vector2(0, 20);
        tutorialStep3.hintTextOffset = new Vector2(0f, 50f);
        // Clears any drag start recorded earlier, so step 4 only passes on a drag begun after
        // this.
        tutorialStep3.onTutorialFinished =()=>
        {
            _isDragMushroomOnOrnament = false;
        };
        steps.Add(tutorialStep3);
        #endregion


        #region 当拖动之后，手引导下一步点撤销 提示按灯泡等同于点击箭头的撤销
        
        var tutorialStep4 = new TutorialStep();
        tutorialStep4.animateName = "Arrow_Up_Left";

        tutorialStep4.targetType = TutorialTargetType.UIElement;
        tutorialStep4.targetUIElement = statusButton.transform as RectTransform;
        tutorialStep4.requiredAction = TutorialAction.Custom;
        tutorialStep4.customCondition += () =>
        {
            // Runs on every check: the arrow is hidden while the status bar shows another mushroom
            // and shown again once it shows step1mushroom, but completion depends only on a new
            // drag start.
            if (MonoSingleton<StatusBar>.Instance._currentMushroom != step1mushroom)
            {
                MonoSingleton<TutorialManager>.Instance.arrow.gameObject.SetActive(false);
            }
            else
            {
                MonoSingleton<TutorialManager>.Instance.arrow.gameObject.SetActive(true);
            }
            return _isDragMushroomOnOrnament;
        };
        tutorialStep4.arrowOffset = new Vector2(0f, -140f);
        tutorialStep4.onTutorialFinished = () =>
        {
            // Clears a placement recorded earlier so step 5 waits for the next put-down.
            _isMushroomPlace = false;
        };
        steps.Add(tutorialStep4);
        #endregion

        #region 当拖动之后，手引导下一步再放到木头那里复原
        var tutorialStep5 = new TutorialStep();
        tutorialStep5.animateName = "Arrow_Down_Left";

        tutorialStep5.targetType = TutorialTargetType.GameObject;
        tutorialStep5.targetGameObject = woodOrnament.gameObject;
        tutorialStep5.requiredAction = TutorialAction.Custom;
        tutorialStep5.customCondition = () =>
        {
            return _isMushroomPlace;
        };
        tutorialStep5.arrowOffset = new Vector2(-40f, 80f);
        // Clears _isDragWood so step 6 needs a wood drag begun after step 5.
        tutorialStep5.onTutorialFinished = () =>
        {
            _isDragWood = false;
        };
        steps.Add(tutorialStep5);
        #endregion
        
        #region 当预览之后 手则引导下一部 拖动木头照明
        
        var tutorialStep6 = new TutorialStep();
        tutorialStep6.animateName = "Hold_Right";

        tutorialStep6.targetType = TutorialTargetType.GameObject;
        tutorialStep6.targetGameObject = woodOrnament.gameObject;
        tutorialStep6.requiredAction = TutorialAction.Custom;
        tutorialStep6.customCondition = () =>
        {
            return _isDragWood;
        };
        // Clears _isOrnamentPlace so step 7 needs a placement made after step 6.
        tutorialStep6.onTutorialFinished = () =>
        {
            _isOrnamentPlace = false;
        };
        tutorialStep6.arrowOffset = new Vector2(0f, 30);
        steps.Add(tutorialStep6);
        #endregion

        #region 当拖动了之后 手则引导点击他放下
        
        var tutorialStep7 = new TutorialStep();
        tutorialStep7.animateName = "Empty";

        tutorialStep7.targetType = TutorialTargetType.GameObject;
        tutorialStep7.targetGameObject = woodOrnament.gameObject;
        tutorialStep7.requiredAction = TutorialAction.Custom;
        tutorialStep7.customCondition = () =>
        {
            return _isOrnamentPlace;
        };
        // Clears the mushroom drag flag again so step 8 waits for a fresh drag.
        tutorialStep7.onTutorialFinished = () =>
        {
            _isDragMushroomOnOrnament = false;
        };
        tutorialStep7.arrowOffset = new Vector2(0f,80f);
        steps.Add(tutorialStep7);
        #endregion

        #region 当点击之后 手则引导下一部 移动到最开始的蘑菇 不要移动，退回去
        
        var tutorialStep8 = new TutorialStep();
        tutorialStep8.animateName = "Hold_Right";

        tutorialStep8.targetType = TutorialTargetType.GameObject;
        tutorialStep8.targetGameObject = step1mushroom.gameObject;
        tutorialStep8.requiredAction = TutorialAction.Custom;
        tutorialStep8.customCondition +=() =>
        {
            return _isDragMushroomOnOrnament;
        };
        // Clears the placement flag so step 9 waits for the drag from step 8 to end.
        tutorialStep8.onTutorialFinished = () =>
        {
            _isMushroomPlace = false;
        };
        tutorialStep8.arrowOffset = new Vector2(0f,20);
        steps.Add(tutorialStep8);
        #endregion


        #region 当拖动了 手则自动拖动到恢复状态下 点击放下
        
        var tutorialStep9 = new TutorialStep();
        tutorialStep9.animateName = "Empty";

        tutorialStep9.targetType = TutorialTargetType.GameObject;
        tutorialStep9.targetGameObject = step1mushroom.gameObject;
        tutorialStep9.requiredAction = TutorialAction.Custom;
        tutorialStep9.customCondition +=() =>
        {
            return _isMushroomPlace;
        };
        tutorialStep9.arrowOffset = new Vector2(0f,20);
        steps.Add(tutorialStep9);
        #endregion
        #endregion


        #region 点击一下木箱

        var tutorialStep10 = new TutorialStep();

        tutorialStep10.animateName = "Arrow_Down_Left";
        tutorialStep10.targetType = TutorialTargetType.GameObject;
        tutorialStep10.targetGameObject = MonoSingleton<WoodBox>.Instance.gameObject;
        // Uses the LeftClick action instead of a custom condition, on the WoodBox singleton's
        // object looked up when Tutorial runs.
        tutorialStep10.requiredAction = TutorialAction.LeftClick;
        tutorialStep10.arrowOffset = new Vector2(0f, 50f);
        steps.Add(tutorialStep10);
        
        #endregion

        #region 点击一下免费商店

        var tutorialStep11 = new TutorialStep();
        tutorialStep11.animateName = "Arrow_Down_Left";
        tutorialStep11.targetType = TutorialTargetType.UIElement;
        tutorialStep11.targetUIElement = shoppingToggle;
        tutorialStep11.requiredAction = TutorialAction.Custom;
        tutorialStep11.customCondition = () =>
        {
            // Done as soon as the shop page object is active, however it was opened.
            return step2ShoppingPage.gameObject.activeSelf;
        };
        tutorialStep11.arrowOffset = new Vector2(0f, 50f);
        steps.Add(tutorialStep11);
        #endregion
        
        #region 商店里点击
        
        var tutorialStep12 = new TutorialStep();

        tutorialStep12.animateName = "Hold_Left";
        tutorialStep12.targetType = TutorialTargetType.UIElement;
        // Points at get1EggButton on the egg detail panel, while completion comes from the shop's
        // purchase action rather than from a click on that button.
        tutorialStep12.targetUIElement = step3EggDetail.get1EggButton.transform as RectTransform;
        tutorialStep12.requiredAction = TutorialAction.Custom;
        // Completes once the purchase action has set isBountEgg; a purchase made earlier already
        // counts.
        tutorialStep12.customCondition = () => isBountEgg;
        tutorialStep12.arrowOffset = new Vector2(0f, -110f);
        steps.Add(tutorialStep12);
        #endregion
        
        #region 点击一下浇水标 //* 引导具体怎么浇水

        var tutorialStep13 = new TutorialStep();

        tutorialStep13.animateName = "Arrow_Water";
        tutorialStep13.targetType = TutorialTargetType.UIElement;
        // Points at the water UI panel but completes on waterButton's click, recorded by the
        // listener added in Start.
        tutorialStep13.targetUIElement = waterUI.transform as RectTransform;
        tutorialStep13.requiredAction = TutorialAction.Custom;
        tutorialStep13.customCondition = () =>
        {
            return isClickedWater;
        };
        tutorialStep13.arrowOffset = new Vector2(0f, 120f);
        steps.Add(tutorialStep13);
        #endregion

        #region 引导点击去 等待浇水光标 由 → 到 ← 的过程
        
        var tutorialStep14 = new TutorialStep();

        tutorialStep14.animateName = "Hold_Left";
        tutorialStep14.targetType = TutorialTargetType.GameObject;
        tutorialStep14.targetGameObject = waterCursor.gameObject;
        tutorialStep14.requiredAction = TutorialAction.Custom;
        tutorialStep14.customCondition = () =>
        {
            // The timer grows only while this condition is evaluated and the particle plays: 2
            // seconds in total, e.g. 120 checks at a deltaTime of 1/60, finish the step.
            if (waterParticle.isPlaying)
            {
                wateringTimer += Time.deltaTime;
            }
            if (wateringTimer >= 2)
                return true;
            return false;
        };
        tutorialStep14.arrowOffset = new Vector2(0f, 40f);
        steps.Add(tutorialStep14);
        #endregion

        #region 浇水完成 手则引导点击
        
        var tutorialStep15 = new TutorialStep();
        tutorialStep15.animateName = "Empty";

        tutorialStep15.targetType = TutorialTargetType.GameObject;
        // Keeps step 14's cursor target but switches to the Empty animation.
        tutorialStep15.targetGameObject = waterCursor.gameObject;
        tutorialStep15.requiredAction = TutorialAction.Custom;
        tutorialStep15.customCondition = () =>
        {
            // Finishes once the water cursor's waterSprite object is inactive.
            return !waterCursor.waterSprite.gameObject.activeSelf;
        };
        tutorialStep15.arrowOffset = new Vector2(0f, 80f);
        steps.Add(tutorialStep15);

        #endregion
        
        #region 点击一下木箱 回到庭院 退回开始

        var tutorialStep16 = new TutorialStep();
        
        tutorialStep16.animateName = "Arrow_Down_Left";
        tutorialStep16.targetType = TutorialTargetType.GameObject;
        tutorialStep16.targetGameObject = MonoSingleton<WoodBox>.Instance.gameObject;
        tutorialStep16.requiredAction = TutorialAction.LeftClick;
        tutorialStep16.arrowOffset = new Vector2(0f, 50f);
        steps.Add(tutorialStep16);
        
        #endregion
        
        #region 点击齿轮页面

        var tutorialStep17 = new TutorialStep();
        tutorialStep17.animateName = "Arrow_Down_Left";
        tutorialStep17.targetType = TutorialTargetType.UIElement;
        tutorialStep17.targetUIElement = settingToggle;
        tutorialStep17.requiredAction = TutorialAction.Custom;
        tutorialStep17.customCondition = () =>
        {
            // Steps 17, 19 and 22 share this check, so each completes as soon as the settings page
            // is open, including when it is still open from an earlier step.
            return settingPage.gameObject.activeSelf;
        };
        tutorialStep17.arrowOffset = new Vector2(0f, 50f);
        steps.Add(tutorialStep17);
        #endregion

        #region 点击切换窗口大小按钮
        
        var tutorialStep18 = new TutorialStep();
        tutorialStep18.animateName = "Arrow_Down_Left";
        tutorialStep18.targetType = TutorialTargetType.UIElement;
        tutorialStep18.targetUIElement = wallPaperBtn.transform as RectTransform;
        tutorialStep18.requiredAction = TutorialAction.Custom;
        tutorialStep18.customCondition = () =>
        {
            // Steps 18 and 21 form a pair: 18 waits for BorderlessFullScreen and 21 for any other
            // WallPaperType.
            return MonoSingleton<WindowController>.Instance.currentWallPaperType == WallPaperType.BorderlessFullScreen;
        };
        tutorialStep18.arrowOffset = new Vector2(0f, 30f);
        steps.Add(tutorialStep18);
        #endregion
        
        #region 重新回壁纸模式的引导

        var tutorialStep19 = new TutorialStep();
        tutorialStep19.animateName = "Arrow_Down_Left";
        tutorialStep19.targetType = TutorialTargetType.UIElement;
        // Repeats step 17's target and check.
        tutorialStep19.targetUIElement = settingToggle;
        tutorialStep19.requiredAction = TutorialAction.Custom;
        tutorialStep19.customCondition = () =>
        {
            return settingPage.gameObject.activeSelf;
        };
        tutorialStep19.arrowOffset = new Vector2(0f, 50f);
        steps.Add(tutorialStep19);
        
        //切换场景
        var tutorialStep20 = new TutorialStep();
        tutorialStep20.animateName = "Arrow_Down_Left";
        tutorialStep20.targetType = TutorialTargetType.UIElement;
        tutorialStep20.targetUIElement = changeSceneRect;
        tutorialStep20.requiredAction = TutorialAction.Custom;
        tutorialStep20.customCondition = () =>
        {
            // Becomes true on any scene change after Start and is never cleared.
            return isChangedScene;
        };
        tutorialStep20.arrowOffset = new Vector2(0f, 30f);
        steps.Add(tutorialStep20);
        
        //挪到按钮提示 回到壁纸模式
        var tutorialStep21 = new TutorialStep();
        tutorialStep21.animateName = "Arrow_Down_Left";
        tutorialStep21.targetType = TutorialTargetType.UIElement;
        tutorialStep21.targetUIElement = wallPaperBtn.transform as RectTransform;
        tutorialStep21.requiredAction = TutorialAction.Custom;
        tutorialStep21.customCondition = () =>
        {
            return MonoSingleton<WindowController>.Instance.currentWallPaperType != WallPaperType.BorderlessFullScreen;
        };
        tutorialStep21.arrowOffset = new Vector2(-5f, 35f);
        steps.Add(tutorialStep21);
        #endregion


        #region 点击齿轮页面的视频教程按钮

        var tutorialStep22 = new TutorialStep();
        tutorialStep22.animateName = "Arrow_Down_Left";
        tutorialStep22.targetType = TutorialTargetType.UIElement;
        tutorialStep22.targetUIElement = settingToggle;
        tutorialStep22.requiredAction = TutorialAction.Custom;
        tutorialStep22.customCondition = () =>
        {
            return settingPage.gameObject.activeSelf;
        };
        tutorialStep22.arrowOffset = new Vector2(0f, 50f);
        steps.Add(tutorialStep22);
        #endregion
       
        #region 显示视频教程

        var tutorialStep23 = new TutorialStep();
        tutorialStep23.animateName = "Arrow_Down_Left";
        tutorialStep23.targetType = TutorialTargetType.UIElement;
        tutorialStep23.targetUIElement = videoTutorialButton;
        tutorialStep23.requiredAction = TutorialAction.Custom;
        tutorialStep23.customCondition = () =>
        {
            return videoTutorialPage.gameObject.activeSelf;
        };
        tutorialStep23.arrowOffset = new Vector2(25f, 40f);
        tutorialStep23.onTutorialFinished = () =>
        {
            // Only this last step writes isFinishedTutorial into save data.
            MonoSingleton<SaveManager>.Instance.gameData.isFinishedTutorial = true;
        };
        steps.Add(tutorialStep23);
        #endregion

        // Setup receives the whole list before StartTutorial begins with the saved
        // currentTutorialStep; the private flags aren't saved here, so they start false after a
        // load.
        MonoSingleton<TutorialManager>.Instance.Setup(steps);
        MonoSingleton<TutorialManager>.Instance.StartTutorial(MonoSingleton<SaveManager>.Instance.gameData.currentTutorialStep);
    }
}
