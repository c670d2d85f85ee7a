// Plain stand-in for the Unity engine: UI components, UnityEvents, CanvasGroup, Screen and the text print of what is shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new List<Delegate>();

        internal void Add(Delegate call) { calls.Add(call); }
        // A listener added or removed while invoking takes effect next time, as in Unity.
        internal IEnumerable<T> Listeners<T>() where T : class { return calls.ToArray().Cast<T>(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { foreach (var a in Listeners<UnityAction>()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void Invoke(T0 arg0) { foreach (var a in Listeners<UnityAction<T0>>()) a(arg0); }
    }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Font : Object
    {
        internal Font() { }
        internal Font(string name) { this.name = name; }
    }

    public class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        internal bool ignoreParentGroups { get; set; }

        // True when every enabled group on the object and its parents passes the test (up to one that ignores its parents).
        internal static bool Allows(GameObject go, Func<CanvasGroup, bool> test)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!test(g)) return false;
                    stop |= g.ignoreParentGroups;
                }
                if (stop) break;
            }
            return true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 in this stub, unlike Unity, where both give the current window or
        /// screen size in pixels.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }

        // What a player would see: every shown Text/Image/RawImage in hierarchy order, then the main camera.
        internal static string Print()
        {
            var sb = new StringBuilder();
            foreach (var go in GameObject.all.ToArray())
                if (go != null && go.transform.parent == null && !go.asset) PrintTree(go, 0, sb);
            Camera cam = Camera.main;
            sb.Append(cam == null ? "no main camera" : "camera " + cam.transform.position + " rotation " + cam.transform.eulerAngles);
            return sb.ToString();
        }

        static void PrintTree(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeSelf) return;
            var shown = go.GetComponents<Graphic>().Where(g => g.enabled && (g is Text || g is Image || g is RawImage)).ToList();
            if (shown.Count > 0 && CanvasGroup.Allows(go, g => g.alpha > 0f))
            {
                sb.Append(' ', depth * 2).Append(go.name);
                var text = shown.OfType<Text>().FirstOrDefault();
                if (text != null) sb.Append(": ").Append((text.text ?? "").Replace("\r", "").Replace("\n", " / "));
                sb.Append('\n');
            }
            for (int i = 0; i < go.transform.childCount; i++) PrintTree(go.transform.GetChild(i).gameObject, depth + 1, sb);
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }

        string[] Lines { get { return (text ?? "").Split('\n'); } }
        /// <summary>
        /// A rough estimate here: half the font size for each character of the longest line, so
        /// "abc" at size 14 gives 21. Unity measures the text with the font's glyph metrics
        /// instead.
        /// </summary>
        public float preferredWidth { get { return Lines.Max(l => l.Length) * fontSize * 0.5f; } }
        /// <summary>
        /// Here it is 1.2 times the font size for each line, so two lines at size 14 give 33.6.
        /// Unity uses the font's own line height and spacing.
        /// </summary>
        public float preferredHeight { get { return Lines.Length * fontSize * 1.2f; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public FillMethod fillMethod { get; set; }
        public int fillOrigin { get; set; }
        public Type type { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        internal Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
    }

    // Pointer handlers of its own, so events bubble no further than the control, as in Unity.
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public bool interactable { get; set; } = true;

        // A CanvasGroup with interactable false above the control disables it.
        internal bool IsInteractable() { return interactable && CanvasGroup.Allows(gameObject, g => g.interactable); }

        /// <summary>
        /// These four handlers do nothing in this stub, unlike Unity, where Selectable moves
        /// between its normal, highlighted and pressed states on these events.
        /// </summary>
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) { }
        void IPointerUpHandler.OnPointerUp(PointerEventData eventData) { }
        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) { }
        void IPointerExitHandler.OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && enabled && IsInteractable()) onClick.Invoke();
        }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [Serializable]
        internal class OptionData
        {
            internal OptionData(string text) { this.text = text; }
            internal string text;
        }

        internal List<OptionData> options = new List<OptionData>();
        internal Text captionText;
        int m_Value;
        DropdownEvent m_OnValueChanged = new DropdownEvent();
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } }

        // Setting another index shows its option and fires onValueChanged.
        internal int value
        {
            get { return m_Value; }
            set
            {
                value = Mathf.Clamp(value, 0, Math.Max(options.Count - 1, 0));
                if (value == m_Value) return;
                m_Value = value;
                RefreshShownValue();
                onValueChanged.Invoke(value);
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (var s in options) this.options.Add(new OptionData(s));
            RefreshShownValue();
        }

        void RefreshShownValue()
        {
            if (captionText != null) captionText.text = m_Value < options.Count ? options[m_Value].text : "";
        }

        // A click opens the list, one item per option named as Unity names them; clicking an item chooses it.
        [NonSerialized] GameObject list;

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsInteractable()) return;
            if (list != null) { Hide(); return; }
            list = new GameObject("Dropdown List", typeof(RectTransform));
            list.transform.SetParent(transform, false);
            for (int i = 0; i < options.Count; i++)
            {
                var item = new GameObject("Item " + i + ": " + options[i].text, typeof(RectTransform), typeof(Text), typeof(DropdownItem));
                item.transform.SetParent(list.transform, false);
                item.GetComponent<Text>().text = options[i].text;
                item.GetComponent<DropdownItem>().index = i;
            }
        }

        internal void Hide() { if (list != null) Destroy(list); list = null; }
    }

    internal class DropdownItem : Selectable, IPointerClickHandler
    {
        internal int index;

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            var dropdown = GetComponentInParent<Dropdown>();
            dropdown.value = index;
            dropdown.Hide();
        }
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }
}
