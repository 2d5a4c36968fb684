// Stand-in for the Unity engine: the OnMouse* messages (OnMouseEnter, OnMouseOver, OnMouseExit,
// OnMouseDown, OnMouseDrag, OnMouseUp, OnMouseUpAsButton) that Unity sends, before Update, to
// the scripts on the collider under the mouse (seen through Camera.main). While the mouse rests
// with no button held, what lies under it is looked up every few frames only, so long waits stay
// fast; a move or a press looks it up at once. A left click on a collider also reaches the event
// system when the camera has a Physics2DRaycaster.
namespace UnityEngine
{
    internal static class MouseEvents
    {
        private const int IdleLookupFrames = 6;
        private static Collider2D _hover, _pressed;
        private static Vector3 _lastMouse;
        private static int _lastLookup;

        static MouseEvents()
        {
            Engine.BeforeUpdate += Dispatch;
            Engine.Resetting += () =>
            {
                _hover = _pressed = null;
                _lastLookup = 0;
            };
        }

        /// <summary>
        /// Hooks the messages into the frame: calling it runs the static constructor, once; the
        /// player calls it on every Execute.
        /// </summary>
        internal static void Install()
        {
        }

        /// <summary>The collider under the mouse, if any.</summary>
        internal static Collider2D Target()
        {
            var cam = Camera.main;
            return cam == null ? null : Physics2D.MouseTarget(cam.ScreenToWorldPoint(Input.mousePosition));
        }

        private static void Dispatch()
        {
            var mouse = Input.mousePosition;
            bool idle = mouse == _lastMouse && _pressed == null && !Input.GetMouseButtonDown(0) &&
                        Time.frameCount - _lastLookup < IdleLookupFrames && (_hover == null || _hover.isActiveAndEnabled);
            var target = idle ? _hover : Target();
            if (!idle)
            {
                _lastMouse = mouse;
                _lastLookup = Time.frameCount;
            }
            if (target != _hover)
            {
                if (_hover != null) Send(_hover, "OnMouseExit");
                _hover = target;
                if (target != null) Send(target, "OnMouseEnter");
            }
            if (_hover != null) Send(_hover, "OnMouseOver");
            if (Input.GetMouseButtonDown(0))
            {
                _pressed = _hover;
                if (_pressed != null) Send(_pressed, "OnMouseDown");
            }
            else if (_pressed != null && Input.GetMouseButton(0)) Send(_pressed, "OnMouseDrag");
            if (Input.GetMouseButtonUp(0) && _pressed != null)
            {
                var pressed = _pressed;
                _pressed = null;
                Send(pressed, "OnMouseUp");
                if (pressed != _hover) return;
                Send(pressed, "OnMouseUpAsButton");
                EventSystems.PointerInput.WorldClick(pressed.gameObject);
            }
        }

        private static void Send(Component target, string message)
        {
            var components = target.gameObject.components;
            for (int i = 0; i < components.Count; i++)
                if (components[i] is MonoBehaviour mb && mb.awoken && !mb.isDestroyed) Engine.Call(mb, message);
        }
    }
}
