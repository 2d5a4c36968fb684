// Stand-in for the Unity UI package (UnityEngine.UI): Selectable (interactable, sprite states;
// selection is not kept, as nothing reads it) and Button, which invokes onClick on a left click while active and interactable.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct SpriteState
    {
        [SerializeField] private Sprite m_PressedSprite;

        public Sprite pressedSprite
        {
            get => m_PressedSprite;
            set => m_PressedSprite = value;
        }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;
        [SerializeField] private SpriteState m_SpriteState;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public SpriteState spriteState
        {
            get => m_SpriteState;
            set => m_SpriteState = value;
        }

        /// <summary>The target graphic as an Image; unset, it is the graphic on the same object, as Unity sets it.</summary>
        public Image image
        {
            get
            {
                if (m_TargetGraphic == null && gameObject != null) m_TargetGraphic = GetComponent<Graphic>();
                return m_TargetGraphic as Image;
            }
            set => m_TargetGraphic = value;
        }

        /// <summary>Active, enabled and interactable: what a pointer press needs to act.</summary>
        internal bool Usable => isActiveAndEnabled && m_Interactable;

        /// <summary>
        /// In Unity a left press selects the control; here it only stops the press, as in Unity,
        /// so that it does not reach the parents.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        /// <summary>Nothing reads the selection (no EventSystem.currentSelectedGameObject, no keyboard navigation).</summary>
        public virtual void Select()
        {
        }

        /// <summary>What `ls` adds to a control that cannot be used.</summary>
        internal string Lock => m_Interactable ? "" : " interactable=false";
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !Usable) return;
            m_OnClick.Invoke();
        }

        internal override string Describe() => Lock == "" ? null : Lock.TrimStart();
    }
}
