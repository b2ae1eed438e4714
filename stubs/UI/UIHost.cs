// Host side of the UI stand-in (not Unity API): what the phone's touch on a UI object or a drag on
// a scroll view does, for the Player and the tests. Like Unity's ExecuteEvents, an event goes to
// every active and enabled component on the object that handles it.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class UIHost
    {
        /// <summary>
        /// A tap on the object: an interactable, enabled Button runs onClick; otherwise its pointer-down
        /// handlers run when its Graphic is enabled and a raycast target. Says what happened or why not.
        /// </summary>
        public static string Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return "object not active";
            Button button = go.GetComponent<Button>();
            if (button != null && button.isActiveAndEnabled && button.IsInteractable())
            {
                button.onClick.Invoke();
                return "clicked " + go.name;
            }
            Graphic graphic = go.GetComponent<Graphic>();
            bool target = graphic != null && graphic.enabled && graphic.raycastTarget;
            bool handled = Array.Exists(go.GetComponents<IPointerDownHandler>(), h => !(h is Behaviour b) || b.isActiveAndEnabled);
            if (handled && target)
            {
                PointerEventData down = Pointer();
                Send<IPointerDownHandler>(go, h => h.OnPointerDown(down));
                return "pointer down on " + go.name;
            }
            if (button != null) return "button not interactable";
            return handled ? "not a raycast target" : "nothing to click";
        }

        /// <summary>
        /// A finger drag on a scroll view to the given vertical normalized position: begin-drag, the
        /// move, drag and end-drag go to the object's handlers; onValueChanged follows in LateUpdate.
        /// </summary>
        public static string Scroll(GameObject go, float verticalNormalized)
        {
            ScrollRect scroll = go == null ? null : go.GetComponent<ScrollRect>();
            if (scroll == null || !scroll.isActiveAndEnabled) return "no scroll view";
            Send<IBeginDragHandler>(go, h => h.OnBeginDrag(Pointer()));
            scroll.verticalNormalizedPosition = verticalNormalized;
            PointerEventData drag = Pointer();
            Send<IDragHandler>(go, h => h.OnDrag(drag));
            Send<IEndDragHandler>(go, h => h.OnEndDrag(drag));
            return "scrolled " + go.name + " to " + scroll.verticalNormalizedPosition.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
        }

        static PointerEventData Pointer()
        {
            return new PointerEventData(EventSystem.current);
        }

        static void Send<T>(GameObject go, Action<T> call) where T : class
        {
            foreach (T handler in go.GetComponents<T>())
            {
                if (!(handler is Behaviour b) || b.isActiveAndEnabled) call(handler);
            }
        }
    }
}
