/*
 * Shows a panel of six toggles, each bound to one animal type in the AnimalManager, where a ticked
 * toggle means that animal type is disabled, so reads and writes both invert the flag. Start
 * caches the toggles, wires the close button, the toggle listeners and the SaveManager's
 * data-loaded event, then hides the panel. OnShow reopens the panel and copies the manager's
 * current state into the toggles, and each later data load does the same.
 */
using UnityEngine;
using UnityEngine.UI;
using Z.UI;

/// <summary>
/// 图鉴UI主界面控制器
/// 负责管理界面生命周期、UI引用以及各类生物的开关
/// </summary>
public class AnimalUIController : MonoBehaviour
{
    /// <summary>
    /// UI引用组件
    /// </summary>
    public UIReferenceComponent ui;

    // UI组件缓存
    
    private Toggle toggle1_toggle;
    private Toggle toggle2_toggle;
    private Toggle toggle3_toggle;
    private Toggle toggle4_toggle;
    private Toggle toggle5_toggle;
    private Toggle toggle6_toggle;

    /// <summary>
    /// 初始化UI组件引用并绑定事件
    /// </summary>
    private void Start()
    {
        // The string keys must match the names registered in the UIReferenceComponent. The six
        // toggles are used without a null check when listeners are added below.
        toggle1_toggle = ui.GetUI<Toggle>("Toggle1_Toggle");
        toggle2_toggle = ui.GetUI<Toggle>("Toggle2_Toggle");
        toggle3_toggle = ui.GetUI<Toggle>("Toggle3_Toggle");
        toggle4_toggle = ui.GetUI<Toggle>("Toggle4_Toggle");
        toggle5_toggle = ui.GetUI<Toggle>("Toggle5_Toggle");
        toggle6_toggle = ui.GetUI<Toggle>("Toggle6_Toggle");
        
        var closeButton = ui.GetUI<Button>("Close_Button");
        // The close button is optional: Unity's bool conversion skips the listener when the lookup
        // yields null or a destroyed object.
        if (closeButton) closeButton.onClick.AddListener(OnCloseBtnClick);

        // 绑定事件
        toggle1_toggle.onValueChanged.AddListener(OnAnimal1ToggleChanged);
        toggle2_toggle.onValueChanged.AddListener(OnAnimal2ToggleChanged);
        toggle3_toggle.onValueChanged.AddListener(OnAnimal3ToggleChanged);
        toggle4_toggle.onValueChanged.AddListener(OnAnimal4ToggleChanged);
        toggle5_toggle.onValueChanged.AddListener(OnAnimal5ToggleChanged);
        toggle6_toggle.onValueChanged.AddListener(OnAnimal6ToggleChanged);
        // Refreshes the toggles whenever save data finishes loading, so they follow the loaded
        // enabled flags.
        MonoSingleton<SaveManager>.Instance.OnDataLoaded += OnLoad;

        // The panel starts hidden once wired, and opens only through OnShow.
        OnCloseBtnClick();
    }

    /// <summary>
    /// 显示图鉴主界面
    /// </summary>
    public void OnShow()
    {
        gameObject.SetActive(true);
        // Activating the panel first makes Start run on the first open, so the toggles are cached
        // before the refresh reads them.
        RefreshUIState();
    }

    /// <summary>
    /// 响应关闭按钮点击事件
    /// </summary>
    private void OnCloseBtnClick()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The GameData argument is ignored, and the state is read back from AnimalManager instead.
    /// </summary>
    public void OnLoad(GameData data)
    {
        RefreshUIState();
    }

    /// <summary>
    /// 更新UI状态
    /// </summary>
    private void RefreshUIState()
    {
        // The null checks cover a refresh that arrives before Start has cached the toggles, such
        // as a data load while the panel was never opened.
        if (toggle1_toggle != null)
        {
            // Inverted mapping: if Snail is enabled, toggle1 is set off. Setting isOn fires
            // onValueChanged when the value changes, so the listener writes back the same enabled
            // state that was just read.
            toggle1_toggle.isOn = !MonoSingleton<AnimalManager>.Instance.IsAnimalTypeEnabled(AnimalType.Snail);
        }

        if (toggle2_toggle != null)
        {
            toggle2_toggle.isOn = !MonoSingleton<AnimalManager>.Instance.IsAnimalTypeEnabled(AnimalType.Ladybug);

        }

        if (toggle3_toggle != null)
        {
            toggle3_toggle.isOn = !MonoSingleton<AnimalManager>.Instance.IsAnimalTypeEnabled(AnimalType.Butterfly);

        }

        if (toggle4_toggle != null)
        {
            toggle4_toggle.isOn = !MonoSingleton<AnimalManager>.Instance.IsAnimalTypeEnabled(AnimalType.Bird);

        }

        if (toggle5_toggle != null)
        {
            toggle5_toggle.isOn = !MonoSingleton<AnimalManager>.Instance.IsAnimalTypeEnabled(AnimalType.Bee);

        }

        if (toggle6_toggle != null)
        {
            toggle6_toggle.isOn = !MonoSingleton<AnimalManager>.Instance.IsAnimalTypeEnabled(AnimalType.Frog);

        }

    }

    /// <summary>
    /// Toggles 1 to 6 map to Snail, Ladybug, Butterfly, Bird, Bee and Frog. Each handler passes
    /// !isOn, so ticking Toggle2 (isOn true) disables Ladybug.
    /// </summary>
    public  void OnAnimal1ToggleChanged(bool isOn)
    {
        MonoSingleton<AnimalManager>.Instance.SetAnimalTypeEnabled(AnimalType.Snail, !isOn);
    }
    
    public void OnAnimal2ToggleChanged(bool isOn)
    {
        MonoSingleton<AnimalManager>.Instance.SetAnimalTypeEnabled(AnimalType.Ladybug, !isOn);

    }
    public void OnAnimal3ToggleChanged(bool isOn)
    {
        MonoSingleton<AnimalManager>.Instance.SetAnimalTypeEnabled(AnimalType.Butterfly, !isOn);

    }
    public void OnAnimal4ToggleChanged(bool isOn)
    {
        MonoSingleton<AnimalManager>.Instance.SetAnimalTypeEnabled(AnimalType.Bird, !isOn);

    }
    public void OnAnimal5ToggleChanged(bool isOn)
    {
        MonoSingleton<AnimalManager>.Instance.SetAnimalTypeEnabled(AnimalType.Bee, !isOn);

    }
    public void OnAnimal6ToggleChanged(bool isOn)
    {
        MonoSingleton<AnimalManager>.Instance.SetAnimalTypeEnabled(AnimalType.Frog, !isOn);

    }
    
}
