using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Z.UI
{
    /// <summary>
    /// Draws numItems items, each a clone of the (inactive) item template placed beside it, and
    /// hands every item with its index to onItemRender. Clones are kept and reused. Setting
    /// numItems redraws on the next frame the list is active; RefreshList redraws at once.
    /// </summary>
    public class ListView : MonoBehaviour
    {
        [SerializeField] private UIReferenceComponent itemTemplate;
        [SerializeField] private ScrollRect scrollRect;

        public UnityEvent<int, UIReferenceComponent> onItemRender = new UnityEvent<int, UIReferenceComponent>();

        private readonly List<UIReferenceComponent> _items = new List<UIReferenceComponent>();
        private uint _numItems;
        private bool _isDirty;

        private float _scrollFrom;
        private float _scrollTo;
        private float _scrollDuration;
        private float _scrollTime = -1f;

        public uint numItems
        {
            get => _numItems;
            set
            {
                _numItems = value;
                _isDirty = true;
            }
        }

        public void RefreshList()
        {
            _isDirty = false;
            while (_items.Count < _numItems)
            {
                UIReferenceComponent item = Instantiate(itemTemplate, itemTemplate.transform.parent);
                // Distinct names keep every item reachable by its path.
                item.name = itemTemplate.name + _items.Count;
                _items.Add(item);
            }

            for (int i = 0; i < _items.Count; i++)
            {
                _items[i].gameObject.SetActive(i < _numItems);
            }

            for (int i = 0; i < _numItems; i++)
            {
                onItemRender.Invoke(i, _items[i]);
            }
        }

        /// <summary>
        /// Scrolls over duration seconds until the top of the view lies offset pixels below the top
        /// of the item (a negative offset leaves a margin above it).
        /// </summary>
        public void ScrollTo(int index, float duration, int offset)
        {
            float rowHeight = ((RectTransform)itemTemplate.transform).sizeDelta.y;
            float scrollable = _numItems * rowHeight - ((RectTransform)scrollRect.transform).rect.height;
            float top = index * rowHeight + offset;
            _scrollFrom = scrollRect.verticalNormalizedPosition;
            _scrollTo = scrollable > 0 ? Mathf.Clamp01(1f - top / scrollable) : 1f;
            _scrollDuration = duration;
            _scrollTime = 0f;
        }

        private void Update()
        {
            if (_isDirty) RefreshList();
            if (_scrollTime < 0f) return;
            _scrollTime += Time.deltaTime;
            float t = _scrollDuration > 0f ? Mathf.Clamp01(_scrollTime / _scrollDuration) : 1f;
            scrollRect.verticalNormalizedPosition = Mathf.Lerp(_scrollFrom, _scrollTo, t);
            if (t >= 1f) _scrollTime = -1f;
        }
    }
}
