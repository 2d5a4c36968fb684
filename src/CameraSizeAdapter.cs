using System;
using UnityEngine;

/// <summary>
/// Watches the screen size each frame and raises OnCameraSizeChanged when the window is resized,
/// so the scene scale, the zoom and the drag preview follow the new size.
/// </summary>
public class CameraSizeAdapter : MonoBehaviour
{
    public static Action OnCameraSizeChanged;

    private int _screenWidth;
    private int _screenHeight;

    private void Awake()
    {
        _screenWidth = Screen.width;
        _screenHeight = Screen.height;
    }

    private void Update()
    {
        if (Screen.width == _screenWidth && Screen.height == _screenHeight) return;

        _screenWidth = Screen.width;
        _screenHeight = Screen.height;
        OnCameraSizeChanged?.Invoke();
    }
}
