// Stand-in for the Unity UI package (UnityEngine.EventSystems): UIBehaviour, the base of the UI
// components, and EventSystem, the scene's one event system. The pointer events it would send
// come from the typed commands through PointerInput.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnRectTransformDimensionsChange()
        {
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> Systems = new List<EventSystem>();

        static EventSystem() => Engine.Resetting += Systems.Clear;

        /// <summary>The first enabled event system.</summary>
        public static EventSystem current => Systems.Count > 0 ? Systems[0] : null;

        /// <summary>True while the pointer rests on a UI element.</summary>
        public bool IsPointerOverGameObject() => PointerInput.Over != null;

        protected override void OnEnable() => Systems.Add(this);

        protected override void OnDisable() => Systems.Remove(this);
    }
}
