/*
 * Arrow shown by TutorialManager for one tutorial step. SetTarget stores the step, positions the
 * arrow, turns on the animator bool named by the step, sets the hint text, and reparents the arrow
 * under UI targets. The manager calls UpdatePosition every frame. A game-object target is
 * projected through the camera with its offset scaled by CameraController.currentPxScale, while a
 * UI target uses its own position with an unscaled offset.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TutorialArrow : MonoBehaviour
{
    public Animator animator;
    public Image image;
    public TextMeshProUGUI tutorialText;

    public Text hintText;
    
    private TutorialStep currentStep;
    private RectTransform rectTransform;
    private Camera mainCamera;
    
    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        // Camera.main is looked up once here and reused by every UpdatePosition.
        mainCamera = Camera.main;
    }

    private void OnEnable()
    {
        // Instantiate runs OnEnable before the manager calls SetTarget, so there is no step yet on
        // the first enable. Later re-enables set the step's animator bool again.
        if (currentStep == null)
        {
            return;
        }
        animator.SetBool(currentStep.animateName,true);
    }

    public void SetTarget(TutorialStep step)
    {
        currentStep = step;
        UpdatePosition();
        animator.SetBool(step.animateName, true);
        // An empty or null hint hides the hint text object instead of showing blank text.
        if (string.IsNullOrEmpty(step.hintText))
        {
            hintText.gameObject.SetActive(false);
        }
        else
        {
            hintText.text = step.hintText;
            hintText.transform.localPosition = step.hintTextOffset;
        }
        if (currentStep.targetType == TutorialTargetType.UIElement)
        {
            // SetParent keeps the world position by default, so the arrow stays where
            // UpdatePosition placed it while following the UI element.
            gameObject.transform.SetParent(step.targetUIElement);
        }
    }
    
    public void UpdatePosition()
    {
        if (currentStep == null)
        {
            
            return;
        }
            

        if (currentStep.targetType == TutorialTargetType.GameObject && currentStep.targetGameObject != null)
        {
            // 世界坐标转换为屏幕坐标
            Vector2 screenPos = mainCamera.WorldToScreenPoint(currentStep.targetGameObject.transform.position);
            // Only game-object targets scale the offset by the pixel scale; UI targets below add
            // arrowOffset as is.
            rectTransform.position = screenPos + (currentStep.arrowOffset * CameraController.currentPxScale);
            
        }
        else if (currentStep.targetType == TutorialTargetType.UIElement && currentStep.targetUIElement != null)
        {
            // 直接获取UI元素的屏幕坐标
            Vector2 screenPos = currentStep.targetUIElement.position;
            rectTransform.position = screenPos + currentStep.arrowOffset;
        }
    }
}
