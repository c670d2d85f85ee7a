/*
 * Base for in-game windows that are shown and hidden through their CanvasGroup and tracked on a
 * static stack whose last entry is the static current. Focus hides the current window, shows this
 * one and pushes it to the top. Minimize hides a window, takes it off the stack and gives edge
 * panning back to the RTS camera once the stack empties. Subclasses hook OnFocus, OnMinimize and
 * ProcessInput, and Initialize registers a window that starts visible.
 */
using UnityEngine;
using System.Collections.Generic;
using VS;
using System;
using UnityEngine.EventSystems;

namespace VS.UI.Windows {
    public class VSWindow : MonoBehaviour, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler {

        public static VSWindow current;
        protected CanvasGroup cg;

        /// <summary>
        /// Windows in show order; StackPush and StackPop set current to the last entry.
        /// </summary>
        public static List<VSWindow> stack = new List<VSWindow>();

        public bool disablesMousePanning = true;

        protected virtual void Initialize() {
            cg = GetComponent<CanvasGroup>();

            // Only a window that starts visible joins the stack; hidden ones join when focused.
            if(cg.alpha > 0) {
                StackPush(this);

                if(current == null) {
                    current = this;
                }

                if(disablesMousePanning && RTSCamera.inst != null) {
                    RTSCamera.inst.disableMousePanning = true;
                }
            }
        }

        public static T Create<T>() where T : VSWindow{
            return null;
        }

        public static void StackPush(VSWindow wnd) {
            // stack has an initializer, so this recreates it only if it was set to null.
            if(null == stack) {
                stack = new List<VSWindow>();
            }

            stack.Add(wnd);
            current = wnd;
        }

        /// <summary>
        /// This removes the most recently pushed entry, and current becomes the new last element.
        /// </summary>
        public static VSWindow StackPop() {
            if(null == stack) {
                stack = new List<VSWindow>();
            }

            if(stack.Count > 0) {
                stack.RemoveAt(stack.Count - 1);

                if(stack.Count > 0) {
                    current = stack[stack.Count - 1];
                } else {
                    current = null;
                }
            } else {
                current = null;
            }

            return current;
        }

        public void Minimize(bool removeFromStack = true) {
            Debug.Log("Minimizing " + gameObject.name);
            cg.alpha = 0;
            cg.interactable = false;
            cg.blocksRaycasts = false;

            // Current is the last entry; a window below it only leaves the stack.
            if(removeFromStack) {
                if(current == this) StackPop(); else stack.Remove(this);
            }

            // Showing a window turned edge panning off; with no window left it comes back.
            if(disablesMousePanning && current == null && RTSCamera.inst != null) {
                RTSCamera.inst.disableMousePanning = false;
            }

            OnMinimize();
        }

        /// <summary>
        /// A window counts as focused while it is visible and takes raycasts; Minimize clears both.
        /// </summary>
        public bool Focused() {
            return cg.alpha > 0 && cg.blocksRaycasts;
        }

        protected virtual void OnMinimize() {

        }

        public void Focus() {
            // Focusing hides whichever window is current, even this one; Minimize then pops it, so
            // the stack shrinks before the push.
            if(current != null) {
                Debug.Log("Hide current for new focus!");
                current.Minimize(true);
            } else {
                Debug.Log("Focusing, but nothing is currently focused.");
            }

            if(cg == null) {
                cg = GetComponent<CanvasGroup>();
            }

            cg.alpha = 1;
            cg.interactable = true;
            cg.blocksRaycasts = true;

            // Dropping earlier entries keeps the window in the stack once, at the top.
            if(stack.Contains(this)) {
                stack.RemoveAll((a) => a == this);
            }
            StackPush(this);

            if(disablesMousePanning && RTSCamera.inst != null) {
                RTSCamera.inst.disableMousePanning = true;
            }

            OnFocus();
        }

        protected virtual void OnFocus() {

        }

        public void Close() {
            Destroy(gameObject);
        }

        protected virtual void ProcessInput() {
            // Escape minimizes only a focused window, which also pops it when it is current.
            if(Focused() && Input.GetKeyDown(KeyCode.Escape)) {
                Minimize();
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData) {
            if(Player.local != null) {
                // Switches to the default window cursor with its tint 1, which needs CreateColors
                // to have run on that cursor.
                Player.local.wndCursors.ApplyCursor(Player.local.wndCursors._default, 1);
            }
        }

        public virtual void OnPointerExit(PointerEventData eventData) {
            if(Player.local != null) {
                // Leaving restores the player's neutral cursor at cursorCenter.
                Cursor.SetCursor(Player.local.cursors.neutral, Player.local.cursorCenter, CursorMode.Auto);
            }
        }
    }
}
