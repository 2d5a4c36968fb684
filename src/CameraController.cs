/*
 * Moves a 2D camera horizontally by right-drag on empty space and by hovering in a bottom corner
 * of the screen, then clamps x to bounds taken from the scene width and the camera's half view
 * width. The mouse wheel over a 2D object steps a shared pixel scale between 1, 2 and 4 by
 * dividing or multiplying the PixelPerfectCamera reference resolution and the wallpaper camera
 * size. Saved settings restore that scale after data loads, and a screen-size change resets it to
 * 1.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class CameraController : MonoBehaviour {
    [Header("边缘滚动设置")]
    public float widthEdgeSize = 30f; // 边缘检测范围（屏幕像素）
    public float heightEdgeSize = 100f; // 高度方向边缘检测范围（屏幕像素）
    public float moveSpeed = 5f; // 摄像机移动速度
    public bool edgeScrollingEnabled = true; // 是否启用边缘滚动
    private readonly float _speedOffset = 1f; // 速度偏移量
    [SerializeField] private float leftBound = -100f; // 左边界
    [SerializeField] private float rightBound = 100f; // 右边界
    /// <summary>
    /// Seconds the cursor must stay in an edge zone before scrolling starts.
    /// </summary>
    private readonly float _sumTime = 0.3f;

    public Camera cam;
    public WallPaperCamera wallpaperCamera;
    public Color transparentColor;
    public GameObjectScaleControl gameObjectScaleControl;
    public GameObjectCheck gameObjectCheck;
    private PixelPerfectCamera _pixelPerfectCamera;

    private readonly Vector3 _vctRight = Vector3.right;
    private readonly Vector3 _vctLeft = Vector3.left;
    /// <summary>
    /// Static, so every instance shares it; stepping by 2 only ever reaches 1, 2 or 4.
    /// </summary>
    public static int currentPxScale = 1;
    private float _timer;
    private bool _isDragging;
    private Vector3 lastMousePosition;

    private void Awake() {
        cam.clearFlags = CameraClearFlags.SolidColor;
        _pixelPerfectCamera = GetComponent<PixelPerfectCamera>();
        //初始化分辨率
        _pixelPerfectCamera.refResolutionX = Screen.width;
        _pixelPerfectCamera.refResolutionY = Screen.height;
        wallpaperCamera.wallPaperCamera.orthographicSize = cam.orthographicSize;
        CameraSizeAdapter.OnCameraSizeChanged += OnScreenChanged;

        MonoSingleton<SaveManager>.Instance.OnDataLoaded += (data) => StartCoroutine(OnLoad(data));
        cam.backgroundColor = transparentColor;
    }

    private IEnumerator OnLoad(GameData data) {
        yield return null;
        // 同时设置界面大小和放大值时，不等待一帧的话，计算逻辑会出问题
        SetBoundClamp();

        if (data.settingData != null) {
            // Each call with 2 doubles the scale, so from scale 1 a saved scaleSize of 4 runs
            // twice (1 → 2 → 4), 2 runs once, and 1 runs none.
            for (var i = data.settingData.scaleSize / 2; i > 0; i--) {
                MagnificationDownPx(2);
            }
        }
        MonoSingleton<DragInputManager>.Instance.OnRightClickDownEmpty += OnRightClickDragBeginEmpty;
        MonoSingleton<DragInputManager>.Instance.OnRightClickUpEmpty += OnRightClickDragEndEmpty;
    }

    private IEnumerator SetGameScenePos() {
        yield return null;
        gameObjectScaleControl.gameObject.transform.position = new Vector3(MonoSingleton<SaveManager>.Instance.gameData.settingData.GamePosXOffset,
            gameObjectScaleControl.gameObject.transform.position.y, gameObjectScaleControl.gameObject.transform.position.z);
    }

    private void Update() {
        // 拖拽逻辑
        if (_isDragging) {
            Vector3 currentMousePos = Input.mousePosition;
            Vector3 mouseDelta = currentMousePos - lastMousePosition;
            Vector3 newPosition = new Vector3(mouseDelta.x, 0, 0);
            // The camera moves opposite to the mouse, and more slowly at higher scale: a 100-pixel
            // drag at scale 2 moves it 1 unit.
            transform.position -= newPosition / currentPxScale / 50;
            lastMousePosition = currentMousePos;
        }
    }
    private void LateUpdate() {
        if (edgeScrollingEnabled) {
            HandleEdgeScrolling();
        }
        var centralPos = transform.position;
        // Clamping follows both drag and edge scrolling, so either movement ends within the
        // current bounds.
        centralPos.x = Mathf.Clamp(transform.position.x, leftBound, rightBound);
        transform.position = centralPos;
        if (gameObjectCheck.IsPointerOver2DObject()) {
            if (gameObjectCheck.isPointerOverUI) return;
            //切换场景缩放
            var scroll = Input.mouseScrollDelta;
            // Scrolling up raises the pixel scale through MagnificationDownPx; scrolling down
            // lowers it.
            if (scroll.y > 0) {
                MagnificationDownPx(2);
            }
            else if (scroll.y < 0) {
                MagnificationUpPx(2);
            }
        }
    }

    private void HandleEdgeScrolling() {
        // 确保不在拖拽时触发边缘滚动
        if (_isDragging) return;

        var mousePosition = Input.mousePosition;
        //移动gameObject
        if (mousePosition.x >= Screen.width - widthEdgeSize && mousePosition.y <= heightEdgeSize) {
            _timer += Time.deltaTime;
            if (_timer >= _sumTime) {
                transform.Translate(_vctRight * (moveSpeed * _speedOffset * Time.deltaTime));
                MonoSingleton<SaveManager>.Instance.gameData.settingData.GamePosXOffset = transform.position.x;
            }
        }
        else if (mousePosition.x <= widthEdgeSize && mousePosition.y <= heightEdgeSize) {
            _timer += Time.deltaTime;
            if (_timer >= _sumTime) {
                transform.Translate(_vctLeft * (moveSpeed * _speedOffset * Time.deltaTime));
                MonoSingleton<SaveManager>.Instance.gameData.settingData.GamePosXOffset = transform.position.x;
            }
        }
        else {
            // Leaving both corners resets the shared timer; moving straight from one corner to the
            // other keeps it running.
            _timer = 0;
        }
    }

    #region 拖拽相关事情

    private void OnRightClickDragBeginEmpty() {
        _isDragging = true;
        lastMousePosition = Input.mousePosition;
    }

    private void OnRightClickDragEndEmpty() {
        _isDragging = false;
    }

    #endregion

    #region
    private void SetBoundClamp() {
        if (Screen.width < 1920) {
            // Bounds keep the view's edges inside a fixed half-width on narrower screens; e.g.
            // orthographic size 5 at 16:9 gives a half view of about 8.89 and bounds of about
            // ±10.31.
            leftBound = -(19.2f - GetCameraHalfWorldWidth());
            rightBound = 19.2f - GetCameraHalfWorldWidth();
        }
        else {
            leftBound = -(gameObjectScaleControl.originalWidth / 2 * GameObjectScaleControl.RatioOfWidth - GetCameraHalfWorldWidth());
            rightBound = gameObjectScaleControl.originalWidth / 2 * GameObjectScaleControl.RatioOfWidth - GetCameraHalfWorldWidth();
        }
    }

    private float GetCameraHalfWorldWidth() {
        return cam.orthographicSize * cam.aspect;
    }

    public void SetMagnification(float magnification) {
        MonoSingleton<GameManager>.Instance.mainCamera.orthographicSize = magnification;
        SetBoundClamp();
    }

    public void MagnificationDownPx(int scale) {
        // At scale 4, or with a factor of 1, nothing changes, so stepping by 2 never exceeds 4.
        if (currentPxScale == 4 || scale == 1) {
            return;
        }
        currentPxScale *= scale;
        MonoSingleton<SaveManager>.Instance.gameData.settingData.scaleSize = currentPxScale;
        StartCoroutine(SetMagnificationDownPx(scale));
    }

    private IEnumerator SetMagnificationDownPx(int scale) {
        _pixelPerfectCamera.refResolutionX /= scale;
        _pixelPerfectCamera.refResolutionY /= scale;
        // The reference resolution and the wallpaper camera size are divided by the same factor,
        // so both cameras zoom together.
        wallpaperCamera.wallPaperCamera.orthographicSize /= scale;
        // This leaves 1 − 1/scale of the vertical offset to the scene object: with scale 2, a
        // camera at y 4 over a scene at y 0 ends at y 2.
        transform.position +=
            Vector3.down * ((transform.position.y - gameObjectScaleControl.gameObject.transform.position.y) / scale);
        // After one frame the camera centres on the cursor's world x, and the bounds are
        // recomputed from the new view.
        yield return null;
        transform.position =
            new Vector3(MonoSingleton<GameManager>.Instance.mainCamera.ScreenToWorldPoint(Input.mousePosition).x,
                transform.position.y, transform.position.z);
        SetBoundClamp();
    }

    public void MagnificationUpPx(int scale) {
        if (currentPxScale == 1 || scale == 1) {
            return;
        }
        currentPxScale /= scale;
        MonoSingleton<SaveManager>.Instance.gameData.settingData.scaleSize = currentPxScale;
        StartCoroutine(SetMagnificationUpPx(scale));
    }

    private IEnumerator SetMagnificationUpPx(int scale) {
        _pixelPerfectCamera.refResolutionX *= scale;
        _pixelPerfectCamera.refResolutionY *= scale;
        wallpaperCamera.wallPaperCamera.orthographicSize *= scale;
        // Moving up by the full offset doubles it, which undoes the step-down move for a factor of
        // 2: y 2 returns to y 4.
        transform.position += Vector3.up * (transform.position.y - gameObjectScaleControl.gameObject.transform.position.y);
        yield return null;
        SetBoundClamp();
    }

    public IEnumerator ReSetMagnificationPx() {
        _pixelPerfectCamera.refResolutionX = Screen.width;
        _pixelPerfectCamera.refResolutionY = Screen.height;
        currentPxScale = 1;
        MonoSingleton<SaveManager>.Instance.gameData.settingData.scaleSize = currentPxScale;
        // The wallpaper camera copies cam's size only one frame after the reset.
        yield return null;
        wallpaperCamera.wallPaperCamera.orthographicSize = cam.orthographicSize;
        SetBoundClamp();
    }

    private void OnScreenChanged() {
        StartCoroutine(ReSetMagnificationPx());
    }

    private void OnDestroy() {
        CameraSizeAdapter.OnCameraSizeChanged -= OnScreenChanged;
    }
    #endregion
}
