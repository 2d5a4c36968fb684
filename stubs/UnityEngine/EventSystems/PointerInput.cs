// Stand-in for the Unity UI package (UnityEngine.EventSystems): the pointer on UI elements, as the
// EventSystem and its input module would move it for the typed commands (click, rclick, hold,
// rhold, hover, drag, set), while an EventSystem is enabled. Handlers are found as ExecuteEvents
// finds them: enter/exit go to each object from the target up to the common parent with the
// previous target, a press goes to the nearest object (the target or an ancestor) with a press
// handler, release and click to the pressed object, drags to the nearest drag handler.
// Exceptions in handlers are logged.
using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine.PlayerLoop;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    internal static class PointerInput
    {
        private static readonly List<GameObject> Hovered = new List<GameObject>();
        private static GameObject _enter;

        static PointerInput() => Engine.Resetting += () =>
        {
            Hovered.Clear();
            _enter = null;
        };

        /// <summary>The UI element under the pointer, if it is still there.</summary>
        internal static GameObject Over => _enter != null && _enter.activeInHierarchy ? _enter : null;

        /// <summary>A UI element: a RectTransform under a Canvas.</summary>
        internal static bool Handles(GameObject go) =>
            go.transform is RectTransform && go.GetComponentInParent<Canvas>(true) != null;

        /// <summary>Enter, press, a frame, release, click.</summary>
        internal static void Click(GameObject go, int button) => Hold(go, button, -1f);

        /// <summary>Enter, press, the seconds of frames, release, click.</summary>
        internal static void Hold(GameObject go, int button, float seconds)
        {
            Hover(go);
            var data = Data(button, ScreenPoint(go));
            Input.SetMouseButton(button, true);
            var pressed = Press(go, data);
            if (seconds < 0f) Player.RunFrames(1);
            else Player.RunFor(seconds);
            Input.SetMouseButton(button, false);
            Release(go, pressed, true, data);
        }

        /// <summary>Exit the previous element, enter this one.</summary>
        internal static void Hover(GameObject go)
        {
            var point = ScreenPoint(go);
            Input.mousePosition = new Vector3(point.x, point.y, 0f);
            ExitAndEnter(go, Data(0, point));
        }

        /// <summary>The pointer left the UI: exit events; nothing is under the pointer any more.</summary>
        internal static void Leave() => ExitAndEnter(null, Data(0, Input.mousePosition));

        /// <summary>Press with the left button, begin drag, drag in steps of a frame each, release.</summary>
        internal static void Drag(GameObject go, Vector2 delta)
        {
            Hover(go);
            var start = ScreenPoint(go);
            var data = Data(0, start);
            Input.SetMouseButton(0, true);
            var pressed = Press(go, data);
            var dragged = GetEventHandler<IDragHandler>(go);
            bool eligibleForClick = true;
            Player.RunFrames(1);
            if (dragged != null)
            {
                Execute<IBeginDragHandler>(dragged, h => h.OnBeginDrag(data));
                if (pressed != dragged)
                {
                    Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
                    eligibleForClick = false;
                    pressed = null;
                }
            }
            int steps = Math.Max(1, (int)Math.Ceiling(delta.magnitude / 20f));
            for (int i = 1; i <= steps; i++)
            {
                data.position = start + delta * (i / (float)steps);
                Input.mousePosition = new Vector3(data.position.x, data.position.y, 0f);
                if (dragged != null) Execute<IDragHandler>(dragged, h => h.OnDrag(data));
                Player.RunFrames(1);
            }
            Input.SetMouseButton(0, false);
            Release(go, pressed, eligibleForClick, data);
        }

        /// <summary>Sets a slider, toggle, dropdown or input field as a player would; null or what went wrong.</summary>
        internal static string Set(GameObject go, string value)
        {
            Selectable control = (Selectable)go.GetComponent<Slider>() ?? (Selectable)go.GetComponent<Toggle>() ??
                (Selectable)go.GetComponent<TMP_Dropdown>() ?? go.GetComponent<TMP_InputField>();
            if (control == null) return $"not a slider, toggle, dropdown or input field: {go.name}";
            if (EventSystem.current == null) return "no EventSystem in the scene";
            if (!control.Usable) return $"not interactable: {go.name}";
            Hover(go);
            value = value.Trim();
            switch (control)
            {
                case Slider slider:
                    if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
                        return $"not a number: {value}";
                    slider.value = f;
                    return null;
                case Toggle toggle:
                    bool on;
                    if (value == "on" || value == "true" || value == "1") on = true;
                    else if (value == "off" || value == "false" || value == "0") on = false;
                    else return $"not on/off: {value}";
                    if (toggle.isOn != on) toggle.isOn = !toggle.isOn;
                    return toggle.isOn == on ? null : $"stays on (toggle group): {go.name}";
                case TMP_Dropdown dropdown:
                    int index = dropdown.options.FindIndex(o => o.text == value);
                    if (index < 0 && !int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
                        return $"no option: {value}";
                    if (index < 0 || index >= dropdown.options.Count) return $"no option: {value}";
                    dropdown.value = index;
                    return null;
                default:
                    ((TMP_InputField)control).text = value;
                    return null;
            }
        }

        private static PointerEventData Data(int button, Vector2 position) =>
            new PointerEventData { button = (PointerEventData.InputButton)button, position = position };

        /// <summary>The centre of the element's rectangle; on an overlay canvas, world units are screen pixels.</summary>
        private static Vector2 ScreenPoint(GameObject go)
        {
            var rt = (RectTransform)go.transform;
            var center = rt.rect.center;
            var world = rt.TransformPoint(new Vector3(center.x, center.y, 0f));
            return new Vector2(world.x, world.y);
        }

        /// <summary>The press goes up the hierarchy to the first handler; without one, the click handler is pressed.</summary>
        private static GameObject Press(GameObject go, PointerEventData data)
        {
            for (var t = go.transform; t != null; t = t.parent)
                if (Execute<IPointerDownHandler>(t.gameObject, h => h.OnPointerDown(data)))
                    return t.gameObject;
            return GetEventHandler<IPointerClickHandler>(go);
        }

        /// <summary>Release to the pressed object, then a click if it is the click handler of what lies under.</summary>
        private static void Release(GameObject go, GameObject pressed, bool eligibleForClick, PointerEventData data)
        {
            Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
            if (eligibleForClick && pressed != null && pressed == GetEventHandler<IPointerClickHandler>(go))
                Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(data));
        }

        /// <summary>
        /// A left click on a world collider: with an enabled Physics2DRaycaster on the main camera it
        /// goes to the collider's nearest click handler too.
        /// </summary>
        internal static void WorldClick(GameObject go)
        {
            var cam = Camera.main;
            var raycaster = cam == null ? null : cam.GetComponent<Physics2DRaycaster>();
            if (raycaster == null || !raycaster.isActiveAndEnabled) return;
            var data = Data(0, Input.mousePosition);
            Execute<IPointerClickHandler>(GetEventHandler<IPointerClickHandler>(go), h => h.OnPointerClick(data));
        }

        private static void ExitAndEnter(GameObject target, PointerEventData data)
        {
            if (target == null || _enter == null)
            {
                foreach (var go in Hovered.ToArray()) Execute<IPointerExitHandler>(go, h => h.OnPointerExit(data));
                Hovered.Clear();
                if (target == null)
                {
                    _enter = null;
                    return;
                }
            }
            if (_enter == target) return;
            var common = CommonRoot(_enter, target);
            if (_enter != null)
            {
                for (var t = _enter.transform; t != null && t.gameObject != common; t = t.parent)
                {
                    Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
                    Hovered.Remove(t.gameObject);
                }
            }
            _enter = target;
            for (var t = target.transform; t != null && t.gameObject != common; t = t.parent)
            {
                Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
                Hovered.Add(t.gameObject);
            }
        }

        private static GameObject CommonRoot(GameObject a, GameObject b)
        {
            if (a == null || b == null) return null;
            for (var ta = a.transform; ta != null; ta = ta.parent)
                for (var tb = b.transform; tb != null; tb = tb.parent)
                    if (ta == tb) return ta.gameObject;
            return null;
        }

        private static bool Receives<T>(Component c) where T : class =>
            c is T && (!(c is Behaviour b) || b.isActiveAndEnabled);

        /// <summary>The object itself or its nearest ancestor with an active handler of this kind.</summary>
        private static GameObject GetEventHandler<T>(GameObject go) where T : class
        {
            for (var t = go == null ? null : go.transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.GetComponents<Component>())
                    if (Receives<T>(c)) return t.gameObject;
            return null;
        }

        /// <summary>
        /// Calls the handlers of this kind on the object (gathered first, as ExecuteEvents does); true if there
        /// was one. Without an enabled EventSystem the UI gets no events, as in Unity.
        /// </summary>
        private static bool Execute<T>(GameObject go, Action<T> call) where T : class
        {
            if (go == null || EventSystem.current == null) return false;
            var handlers = Array.FindAll(go.GetComponents<Component>(), Receives<T>);
            foreach (var handler in handlers)
            {
                try
                {
                    call(handler as T);
                }
                catch (Exception e)
                {
                    Engine.LogError(e);
                }
            }
            return handlers.Length > 0;
        }
    }
}
