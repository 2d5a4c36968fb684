/*
 * Shows one shared tip panel in several modes, and flashes the coin and mushroom counters with
 * arrow tips. Awake finds the panel's parts by key, wires the close button to hide the panel, then
 * hides it. A timed tip counts up in Update until showTime and then hides. A dismissable tip shows
 * its close button, and sometimes a toggle, after a delay run by a coroutine. Each ShowTip mode
 * sets or clears _isShowingWithTime, so a later tip stops an earlier tip's countdown.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Z.UI;
using Debug = UnityEngine.Debug;
using Image = UnityEngine.UI.Image;
using Toggle = UnityEngine.UI.Toggle;

public class Tips : MonoSingleton<Tips>
{
    public RectTransform gardenListToggle;
    public RectTransform gardenListPage;
    public RectTransform upgradeGardenButton;
    
    public ErrorArrowTip errorArrowTip;
    
    public Transform coinText;
    public Transform mushroomText;
    public Transform waterUI;
    
    public Animator mushroomNumAnimator;
    public Animator coinNumAnimator;
    
    public TextMeshProUGUI mushroomNumText;
    public TextMeshProUGUI coinNumText;

    public float showTime;
    private float _timer;
    private bool _isShowingWithTime;

    public UIReferenceComponent ui;
    public Toggle tipToggle;
    public TextMeshProUGUI tipToggleText;
    
    private Image tipimage_image;
    private TextMeshProUGUI tiptext_textmeshprougui;
    private RectTransform t_recttransform;
    private Button closebtn_button;
    
    protected override void Awake()
    {
        base.Awake();
        // These parts are fetched once here and reused by every ShowTip overload and by
        // InvisibleTips.
        tipimage_image = ui.GetUI<Image>("TipImage_Image");
        tiptext_textmeshprougui = ui.GetUI<TextMeshProUGUI>("TipText_TextMeshProUGUI");
        t_recttransform = ui.GetUI<RectTransform>("T_RectTransform");
        closebtn_button = ui.GetUI<Button>("CloseBtn_Button");
        closebtn_button.onClick.AddListener(InvisibleTips);
        // The panel starts hidden and appears only when a ShowTip call runs.
        t_recttransform.gameObject.SetActive(false);
    }

    private void Update()
    {
        // Only the timed overload called without a close button turns this on, so every other tip
        // stays up until it is closed.
        if (!_isShowingWithTime)
        {
            return;
        }
        
        // With showTime 3 at 60 fps, about 180 frames pass before the panel hides. The timed show
        // and InvisibleTips both reset the count to zero.
        _timer += Time.deltaTime;
        
        if (_timer >= showTime)
        {
            InvisibleTips();
        }
    }

    /// <summary>
    /// Dismissable tip: the close button shows at once and the timer of an earlier timed tip is
    /// stopped.
    /// </summary>
    public void ShowTip(string tipText)
    {
        _isShowingWithTime = false;
        t_recttransform.gameObject.SetActive(true);
        closebtn_button.gameObject.SetActive(true);
        tipToggle.gameObject.SetActive(false);
        tiptext_textmeshprougui.text = tipText;
    }
    
    /// <summary>
    /// Shows text with the close button hidden. Without hasCloseBtn, the panel hides itself after
    /// time seconds through Update. With it, time instead delays the close button, and the panel
    /// stays up until it is closed.
    /// </summary>
    public void ShowTip(string tipText, float time, bool hasCloseBtn = false)
    {
        t_recttransform.gameObject.SetActive(true);
        closebtn_button.gameObject.SetActive(false);
        tipToggle.gameObject.SetActive(false);
        tiptext_textmeshprougui.text = tipText;
        
        if (!hasCloseBtn)
        {
            tiptext_textmeshprougui.text = tipText;
            showTime = time;
            _timer = 0;
            _isShowingWithTime = true;
            return;
        }

        _isShowingWithTime = false;
        StartCoroutine(ShowCloseBtn(time));
    }
    
    public void ShowTip(string tipText, string toggleText, float showCloseDuration, UnityAction<bool> callback = null)
    {
        _isShowingWithTime = false;
        t_recttransform.gameObject.SetActive(true);
        closebtn_button.gameObject.SetActive(false);
        tipToggle.gameObject.SetActive(false);
        // Listeners are cleared first so that callbacks from earlier tips don't pile up on the
        // shared toggle. Because isOn is reset after the callback is added, a toggle that was on
        // fires the new callback with false.
        tipToggle.onValueChanged.RemoveAllListeners();
        if (callback != null) tipToggle.onValueChanged.AddListener(callback);
        tipToggle.isOn = false;
        
        
        tiptext_textmeshprougui.text = tipText;
        tipToggleText.text = toggleText;

        // The close button and the toggle appear together, and only after showCloseDuration
        // seconds.
        StartCoroutine(ShowCloseAndTipToggleBtn(showCloseDuration));
    }
    
    /// <summary>
    /// Works like the previous overload, but the whole setup waits showDuration seconds first and
    /// leaves the panel untouched until then.
    /// </summary>
    public void ShowTip(string tipText, string toggleText, float showCloseDuration, float showDuration, UnityAction<bool> callback = null)
    {
        StartCoroutine(ShowTipCoroutine(tipText, toggleText, showCloseDuration, showDuration, callback));
    }
    
    IEnumerator ShowTipCoroutine(string tipText, string toggleText, float showCloseDuration, float showDuration, UnityAction<bool> callback = null)
    {
        yield return new WaitForSeconds(showDuration);
        
        _isShowingWithTime = false;
        t_recttransform.gameObject.SetActive(true);
        closebtn_button.gameObject.SetActive(false);
        tipToggle.gameObject.SetActive(false);
        tipToggle.onValueChanged.RemoveAllListeners();
        if (callback != null) tipToggle.onValueChanged.AddListener(callback);
        tipToggle.isOn = false;
        
        
        tiptext_textmeshprougui.text = tipText;
        tipToggleText.text = toggleText;

        StartCoroutine(ShowCloseAndTipToggleBtn(showCloseDuration));
    }
    
    IEnumerator ShowCloseBtn(float showCloseDuration)
    {
        yield return new WaitForSeconds(showCloseDuration);
        closebtn_button.gameObject.SetActive(true);
    }
    
    IEnumerator ShowCloseAndTipToggleBtn(float showCloseDuration)
    {
        yield return new WaitForSeconds(showCloseDuration);
        closebtn_button.gameObject.SetActive(true);
        tipToggle.gameObject.SetActive(true);
    }

    /// <summary>
    /// Runs from the close button and from the timer. Child buttons keep their active states until
    /// the next ShowTip sets them.
    /// </summary>
    void InvisibleTips()
    {
        _isShowingWithTime = false;
        _timer = 0;
        t_recttransform.gameObject.SetActive(false);
    }

    /// <summary>
    /// These offsets are added to the target positions so the arrows sit beside the counters and
    /// the garden toggle rather than on them.
    /// </summary>
    private Vector3 textOffset = new Vector3(-20, 50, 0);
    private Vector3 secondOffset = new Vector3(0, 60, 0);
    public void ArrowMushroom()
    {
        // This returns early while a flicker is running, so that animations and arrows don't
        // stack. It also does nothing while the game UI is hidden.
        if (_isTippingMushroomNum)
        {
            return;
        }
        
        if (!MonoSingleton<WoodBox>.Instance.gameUI.activeSelf)
        {
            return;
        }
        
        StartCoroutine(FlickerMushroomNum());
        StartCoroutine(errorArrowTip.ShowErrorTip(mushroomText.position + textOffset));
        
        // The second arrow, aimed at the garden list toggle, appears only when the current garden
        // can still level up.
        if (MonoSingleton<Garden>.Instance.IsCurrentGardenLevelMax())
        {
            return;
        }
        
        StartCoroutine(errorArrowTip.ShowSecondErrorTip(gardenListToggle.position + secondOffset));
    }
    
    public void ArrowCoin()
    {
        if (_isTippingCoinNum)
        {
            return;
        }
        
        StartCoroutine(FlickerCoinNum());
        StartCoroutine(errorArrowTip.ShowErrorTip(coinText.position + textOffset));
    }

    /// <summary>
    /// This one cached 2-second wait is shared by both flickers and sets how long each counter's
    /// animator runs.
    /// </summary>
    private WaitForSeconds _waitForSeconds = new WaitForSeconds(2);
    private bool _isTippingMushroomNum;
    public Color mushroomNumColor;
    IEnumerator FlickerMushroomNum()
    {
        _isTippingMushroomNum = true;
        mushroomNumAnimator.enabled = true;
        yield return _waitForSeconds;
        _isTippingMushroomNum = false;
        mushroomNumAnimator.enabled = false;
        // Disabling the animator leaves the text in whatever color the animation last set, so the
        // stored color is written back.
        mushroomNumText.color = mushroomNumColor;
    }

    private bool _isTippingCoinNum;
    public Color coinColor;
    IEnumerator FlickerCoinNum()
    {
        _isTippingCoinNum = true;
        coinNumAnimator.enabled = true;
        yield return _waitForSeconds;
        _isTippingCoinNum = false;
        coinNumAnimator.enabled = false;
        coinNumText.color = coinColor;
    }
    
}
