/*
 * Chooses the mouse cursor texture for GameManager. GameManager must call Awake first and then
 * Update every frame; it supplies the sprites and the drag state and runs the coroutine. Hovering
 * UI overrides the chosen cursor type, and holding the left button over UI shows a pressed sprite.
 * ShowNotEnoughMoneyCursor shows a temporary sprite and recomputes the cursor after half a second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;


public class CursorLogic
{
    private EMouseCursorType m_CurrentCursorType;
    private bool m_IsOnUI;
    private bool m_IsMouseDownOnUI;
    private Coroutine m_ResetCursorCoroutine;
    
    private GameManager m_GameManager;

    public void Awake(GameManager gameManager)
    {
        m_GameManager = gameManager;
        ResetDefaultCursor();
    }

    public void Update()
    {
        bool isOverUI = EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
        
        // Hover changes are ignored while dragging, so m_IsOnUI keeps its old value until the drag
        // ends and the drag cursor is not replaced mid-drag.
        if (isOverUI != m_IsOnUI && !m_GameManager.IsDragging)
        {
            m_IsOnUI = isOverUI;
            UpdateCursor();
        }
        
        if (m_IsOnUI && !m_GameManager.IsDragging)
        {
            if (Input.GetMouseButtonDown(0))
            {
                m_IsMouseDownOnUI = true;
                UpdateCursor();
            }
            else if(Input.GetMouseButtonUp(0))
            {
                m_IsMouseDownOnUI = false;
                UpdateCursor();
            }
        }
        else if(m_IsMouseDownOnUI)
        {
            m_IsMouseDownOnUI = false;
            UpdateCursor();
        }
    }
    
    public void SetMouseCursor(EMouseCursorType cursorType)
    {
        m_CurrentCursorType = cursorType;
        UpdateCursor();
    }
    
    /// <summary>
    /// Sets the default cursor directly, even when the pointer is over UI; the UI sprite comes back
    /// only on the next UpdateCursor.
    /// </summary>
    public void ResetDefaultCursor() {
        m_CurrentCursorType = EMouseCursorType.None;
        m_IsMouseDownOnUI = false;
        Cursor.SetCursor(null, Vector2.zero, CursorMode.ForceSoftware);
    }

    public void ShowNotEnoughMoneyCursor()
    {
        Cursor.SetCursor(m_GameManager.NoMoneySprite, Vector2.zero, CursorMode.ForceSoftware);
        // Stopping the pending reset lets a repeated call restart the half-second window, so an
        // older coroutine cannot restore the cursor early.
        if (m_ResetCursorCoroutine != null)
        {
            m_GameManager.StopCoroutine(m_ResetCursorCoroutine);
        }
        
        m_ResetCursorCoroutine = m_GameManager.StartCoroutine(ResetNotEnoughMoneyAfterDelay(0.5f));
    }

    private IEnumerator ResetNotEnoughMoneyAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Recomputes the cursor from the current state instead of restoring the one that was
        // replaced.
        UpdateCursor();
    }

    public void UpdateCursor()
    {
        if (m_IsOnUI)
        {
            // Falls back to the plain UI sprite when no pressed sprite is assigned.
            if (m_IsMouseDownOnUI && m_GameManager.UIMouseDownSprite != null)
            {
                Cursor.SetCursor(m_GameManager.UIMouseDownSprite, Vector2.zero, CursorMode.ForceSoftware);
            }
            else
            {
                Cursor.SetCursor(m_GameManager.UISprite, Vector2.zero, CursorMode.ForceSoftware);
            }
            
            return;
        }
        
        // Every cursor uses a top-left hotspot (Vector2.zero); a null texture gives the system
        // default.
        switch (m_CurrentCursorType)
        {
            case EMouseCursorType.None:
                Cursor.SetCursor(null, Vector2.zero, CursorMode.ForceSoftware);
                break;
            
            case EMouseCursorType.Hand:
                Cursor.SetCursor(m_GameManager.HandSprite, Vector2.zero, CursorMode.ForceSoftware);
                break;

            case EMouseCursorType.Drag:
                Cursor.SetCursor(m_GameManager.DragSprite, Vector2.zero, CursorMode.ForceSoftware);
                break;
        }
    }
}
