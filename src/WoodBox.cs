using System;
using UnityEngine;

/// <summary>
/// The wood box in the garden. A click opens it: its MushroomUI panel (gameUI) and the menu that
/// floats by it (WoodBoxUI); CloseBox shuts both and raises OnWoodBoxClose. It is a placed object
/// like the others: a right-button hold drags it, a placement saves its position in the current
/// garden, and LandWoodToGround sets it back on the main ground.
/// </summary>
[RequireComponent(typeof(DragObjectController))]
public class WoodBox : MonoSingleton<WoodBox>
{
    [SerializeField] private MainGround mainGround;
    public MainGround MainGround => mainGround;

    public BoxNew boxNew;
    public GameObject gameUI;
    [SerializeField] private WoodBoxUI woodBoxUI;

    public Action OnWoodBoxClose;

    [HideInInspector] public DragObjectController _dragObjectController;
    private SpriteRenderer _woodBoxSpriteRenderer;

    protected override void Awake()
    {
        base.Awake();
        _woodBoxSpriteRenderer = GetComponent<SpriteRenderer>();
        _dragObjectController = GetComponent<DragObjectController>();
        _dragObjectController.OnPlace += SaveWoodBoxPosition;
    }

    private void OnMouseDown()
    {
        // The left click that places a dragged box does not open it.
        if (_dragObjectController._canMove) return;
        OpenBox();
    }

    public void OpenBox()
    {
        gameUI.SetActive(true);
        woodBoxUI.gameObject.SetActive(true);
        woodBoxUI.ShowWoodBoxUI(true);
    }

    public void CloseBox()
    {
        gameUI.SetActive(false);
        woodBoxUI.ShowWoodBoxUI(false);
        woodBoxUI.gameObject.SetActive(false);
        OnWoodBoxClose?.Invoke();
    }

    /// <summary>
    /// Keeps x and puts the box on the main ground's line, which moves with the scene scale and the
    /// taskbar offset.
    /// </summary>
    public void LandWoodToGround()
    {
        transform.position = new Vector3(transform.position.x, mainGround.GetGroundHeight(), transform.position.z);
    }

    public void SetMaskColor(Color color)
    {
        _woodBoxSpriteRenderer.color = color;
    }

    /// <summary>
    /// Saved in world space; Garden reads it back through its own transform when it loads the garden.
    /// </summary>
    private void SaveWoodBoxPosition(GameObject hitObject)
    {
        GardenData gardenData = MonoSingleton<SaveManager>.Instance.gameData
            .GardenDataDic[MonoSingleton<SaveManager>.Instance.gameData.currentGarden];
        gardenData.woodBoxPosX = transform.position.x;
        gardenData.woodBoxPosY = transform.position.y;
    }
}
