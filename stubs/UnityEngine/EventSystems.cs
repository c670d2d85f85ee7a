// Plain stand-in for the Unity engine: the UI event system, with a host API that points at, presses and drags UI objects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    /// <summary>
    /// Internal here, whereas Unity declares IPointerClickHandler public.
    /// </summary>
    internal interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

    /// <summary>
    /// Holds only gameObject, and its setter is internal; Unity's RaycastResult also carries
    /// distance, screen position and other hit data, and lets any code set gameObject.
    /// </summary>
    public struct RaycastResult
    {
        public GameObject gameObject { get; internal set; }
    }

    public class BaseEventData { }

    /// <summary>
    /// Built with no arguments, whereas Unity's constructor takes the EventSystem; button, the
    /// raycast and pointerDrag can be set only internally, and position, delta and the click fields
    /// are internal fields rather than Unity's public properties.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }

        public List<GameObject> hovered = new List<GameObject>();
        public InputButton button { get; internal set; }
        public RaycastResult pointerCurrentRaycast { get; internal set; }
        public GameObject pointerDrag { get; internal set; }
        internal GameObject pointerPress, lastPress, pointerEnter;
        internal Vector2 position, delta, scrollDelta;
        internal int clickCount;
        internal float clickTime = -1f;
        internal bool dragging, eligibleForClick;
    }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
    }

    public class BaseInputModule : UIBehaviour
    {
        internal static BaseInputModule current;

        internal override void OnCreatedInternal() { base.OnCreatedInternal(); current = this; }
        internal override void OnDestroyedInternal() { base.OnDestroyedInternal(); if (current == this) current = null; }
    }

    public class PointerInputModule : BaseInputModule
    {
        [NonSerialized] Dictionary<int, PointerEventData> pointerData = new Dictionary<int, PointerEventData>();

        // True when the data was created by this call.
        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            if (pointerData == null) pointerData = new Dictionary<int, PointerEventData>();
            if (pointerData.TryGetValue(id, out data) || !create) return false;
            pointerData[id] = data = new PointerEventData();
            return true;
        }

        internal PointerEventData MouseData { get { PointerEventData d; GetPointerData(-1, out d, true); return d; } }
    }

    /// <summary>
    /// Empty: unlike Unity's StandaloneInputModule, it reads no mouse, touch or keyboard input each
    /// frame; pointer events come only from EventSystem's host calls.
    /// </summary>
    public class StandaloneInputModule : PointerInputModule { }

    // The host drives the pointer through these; there is no screen-space raycast, the host names the UI object.
    internal class EventSystem : UIBehaviour
    {
        internal static EventSystem current;
        static PointerEventData fallback;

        internal override void OnCreatedInternal() { base.OnCreatedInternal(); current = this; }
        internal override void OnDestroyedInternal() { base.OnDestroyedInternal(); if (current == this) current = null; }

        // The mouse pointer's data (id -1) of the current input module: the object CustomInputModule reads.
        internal static PointerEventData Pointer
        {
            get
            {
                var module = BaseInputModule.current as PointerInputModule;
                return module != null ? module.MouseData : fallback ?? (fallback = new PointerEventData());
            }
        }

        // Hit by the pointer: active, and no CanvasGroup above it blocks raycasts.
        static bool Hittable(GameObject go)
        {
            return go != null && go.activeInHierarchy && CanvasGroup.Allows(go, g => g.blocksRaycasts);
        }

        // "Name#n" picks the n-th of several objects of that name, in hierarchy creation order.
        internal static GameObject FindByName(string name)
        {
            int n = 0, hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash);
            string[] path = name.Split('/');
            var found = GameObject.all.Where(go => go != null && go.activeInHierarchy && IsUI(go) && Matches(go.transform, path)).ToList();
            if (n > 0) return found.Where(Hittable).ElementAtOrDefault(n - 1);
            return found.FirstOrDefault(Hittable) ?? found.FirstOrDefault();
        }

        static bool IsUI(GameObject go)
        {
            return go.transform is RectTransform || go.GetComponent<Graphic>() != null || go.GetComponent<Selectable>() != null;
        }

        static bool Matches(Transform t, string[] path)
        {
            for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != path[i]) return false;
            return true;
        }

        // Moves the pointer onto target (null or an unhittable object: onto nothing). Returns whether something is hit.
        internal static bool Point(GameObject target)
        {
            var d = Pointer;
            if (!Hittable(target)) target = null;
            d.pointerCurrentRaycast = new RaycastResult { gameObject = target };
            d.position = Input.mousePosition;
            d.hovered.RemoveAll(g => g == null);
            GameObject old = d.pointerEnter;
            if (old == target) return target != null;
            var oldChain = new HashSet<Transform>();
            for (Transform t = old != null ? old.transform : null; t != null; t = t.parent) oldChain.Add(t);
            Transform common = null;
            for (Transform t = target != null ? target.transform : null; t != null && common == null; t = t.parent)
                if (oldChain.Contains(t)) common = t;
            if (old != null)
                for (Transform t = old.transform; t != null && t != common; t = t.parent)
                {
                    Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(d));
                    d.hovered.Remove(t.gameObject);
                }
            d.pointerEnter = target;
            if (target != null)
                for (Transform t = target.transform; t != null && t != common; t = t.parent)
                {
                    Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(d));
                    if (!d.hovered.Contains(t.gameObject)) d.hovered.Add(t.gameObject);
                }
            return target != null;
        }

        internal static bool Press(GameObject target, int button)
        {
            if (!Point(target)) return false;
            var d = Pointer;
            d.button = (PointerEventData.InputButton)button;
            d.eligibleForClick = true;
            d.delta = Vector2.zero;
            d.dragging = false;
            GameObject pressed = Bubble<IPointerDownHandler>(target, h => h.OnPointerDown(d)) ?? HandlerOf<IPointerClickHandler>(target);
            d.clickCount = pressed == d.lastPress && Time.time - d.clickTime < 0.3f ? d.clickCount + 1 : 1;
            d.clickTime = Time.time;
            d.pointerPress = pressed;
            d.pointerDrag = HandlerOf<IDragHandler>(target);
            return true;
        }

        // Up goes to the pressed object; click only when released over the same handler; then drop and end of a drag.
        internal static void Release(GameObject target, int button)
        {
            Point(target);
            var d = Pointer;
            target = d.pointerEnter;
            d.button = (PointerEventData.InputButton)button;
            if (d.pointerPress != null) Execute<IPointerUpHandler>(d.pointerPress, h => h.OnPointerUp(d));
            GameObject clickHandler = target != null ? HandlerOf<IPointerClickHandler>(target) : null;
            if (d.pointerPress != null && d.pointerPress == clickHandler && d.eligibleForClick)
                Execute<IPointerClickHandler>(clickHandler, h => h.OnPointerClick(d));
            if (d.pointerDrag != null && d.dragging && target != null) Bubble<IDropHandler>(target, h => h.OnDrop(d));
            d.eligibleForClick = false;
            d.lastPress = d.pointerPress;
            d.pointerPress = null;
            if (d.pointerDrag != null && d.dragging) Execute<IEndDragHandler>(d.pointerDrag, h => h.OnEndDrag(d));
            d.dragging = false;
            d.pointerDrag = null;
        }

        internal static bool Click(GameObject target, int button)
        {
            if (!Press(target, button)) return false;
            Release(target, button);
            return true;
        }

        // Press on from, begin dragging its drag handler, move onto to, release there (drop).
        internal static bool Drag(GameObject from, GameObject to)
        {
            if (!Press(from, 0)) return false;
            var d = Pointer;
            if (d.pointerDrag != null)
            {
                d.dragging = true;
                d.eligibleForClick = false;
                Execute<IBeginDragHandler>(d.pointerDrag, h => h.OnBeginDrag(d));
                Execute<IDragHandler>(d.pointerDrag, h => h.OnDrag(d));
            }
            Point(to);
            if (d.pointerDrag != null) Execute<IDragHandler>(d.pointerDrag, h => h.OnDrag(d));
            Release(to, 0);
            return true;
        }

        /// <summary>
        /// Checks only enabled; Unity's ExecuteEvents also skips a Behaviour whose game object is
        /// inactive in the hierarchy (isActiveAndEnabled).
        /// </summary>
        static bool Sends<T>(Component c) where T : class
        {
            var b = c as Behaviour;
            return c is T && (b == null || b.enabled);
        }

        // The object itself or its nearest parent with an enabled component implementing T, as Unity bubbles.
        static GameObject HandlerOf<T>(GameObject go) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.GetComponents<Component>().Any(Sends<T>)) return t.gameObject;
            return null;
        }

        static GameObject Bubble<T>(GameObject go, Action<T> call) where T : class
        {
            GameObject h = HandlerOf<T>(go);
            if (h != null) Execute(h, call);
            return h;
        }

        // Calls every implementing component of go; a handler's exception is logged, as Unity does.
        static void Execute<T>(GameObject go, Action<T> call) where T : class
        {
            foreach (var c in go.GetComponents<Component>().Where(Sends<T>).ToArray())
            {
                try { call(c as T); }
                catch (Exception e) { Loop.Report(e); }
            }
        }
    }
}
