// Stand-in for the Unity UI package (UnityEngine.UI): LayoutGroup, the base of layout components.
// As Unity's layout pass before a canvas is drawn, at the end of each frame a group that has just
// become active gathers its active RectTransform children and lays them out
// (CalculateLayoutInputHorizontal/Vertical, SetLayoutHorizontal/Vertical). Unity also rebuilds a
// group its OnEnable or a resize marks dirty; the one subclass overrides both without reaching
// that, and this stand-in never resizes, so no dirty flag is kept.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        private static readonly List<LayoutGroup> Groups = new List<LayoutGroup>();
        private readonly List<RectTransform> _rectChildren = new List<RectTransform>();
        private bool _wasActive;

        static LayoutGroup()
        {
            Engine.EndOfFrame += RebuildLayouts;
            Engine.Resetting += Groups.Clear;
        }

        protected LayoutGroup() => Groups.Add(this);

        protected List<RectTransform> rectChildren => _rectChildren;

        public virtual void CalculateLayoutInputHorizontal()
        {
            _rectChildren.Clear();
            foreach (Transform child in transform)
                if (child is RectTransform rect && rect.gameObject.activeInHierarchy) _rectChildren.Add(rect);
        }

        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        private static void RebuildLayouts()
        {
            Groups.RemoveAll(g => g.isDestroyed);
            foreach (var group in Groups.ToArray())
            {
                bool active = group.isActiveAndEnabled;
                if (active && !group._wasActive)
                {
                    try
                    {
                        group.CalculateLayoutInputHorizontal();
                        group.CalculateLayoutInputVertical();
                        group.SetLayoutHorizontal();
                        group.SetLayoutVertical();
                    }
                    catch (Exception e)
                    {
                        Engine.LogError(e);
                    }
                }
                group._wasActive = active;
            }
        }
    }
}
