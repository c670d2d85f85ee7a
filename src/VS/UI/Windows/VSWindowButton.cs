/*
 * A button that tints images and swaps their sprites as the pointer enters, leaves, presses and
 * releases, playing an optional sound for each. The pointer handlers only set target colours and
 * sprites, and Update eases each image's colour toward its target. The click fires on release and
 * only while the pointer is still over the button, so pressing and dragging off cancels it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

namespace VS.UI.Windows {
    public class VSWindowButton : MonoBehaviour,
        IEventSystemHandler,
        IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {

        /// <summary>
        /// Colours for one image; colorState[i] belongs to targetImages[i].
        /// </summary>
        [Serializable]
        public struct ColorState {
            public Color up;
            public Color highlighted;
            public Color pressed;
            public Color disabled;
        }

        public Image[] targetImages;
        public SpriteState[] spriteState;
        public ColorState[] colorState;

        /// <summary>
        /// Per-image sprite captured at start and restored when the button returns to its up state.
        /// </summary>
        protected Sprite[] upSprite;
        /// <summary>
        /// Per-image target colour that UpdateColor moves toward.
        /// </summary>
        protected Color[] currColor;
        public bool fadeColor = true;

        protected bool hovering = false;
        protected bool clicked = false;

        public AudioClip soundOnEnter;
        public AudioClip soundOnExit;
        public AudioClip soundOnDown;
        public AudioClip soundOnUp;
        public AudioClip soundOnDownDisabled;

        public Button.ButtonClickedEvent onClick;
        public Button.ButtonClickedEvent onHover;

        void Start() {
            Initialize();
        }

        /// <summary>
        /// colorState must be at least as long as targetImages; spriteState may be shorter, and
        /// images beyond it keep their sprite.
        /// </summary>
        protected void Initialize() {
            upSprite = new Sprite[targetImages.Length];
            currColor = new Color[targetImages.Length];
            for(int i = 0; i < targetImages.Length; i++) { 
                upSprite[i] = targetImages[i].sprite;
                targetImages[i].color = colorState[i].up;
                currColor[i] = colorState[i].up;
            }
        }


        /// <summary>
        /// Null clips are skipped; playback goes through the local player's 2D audio source.
        /// </summary>
        protected void TryPlaySound(AudioClip clip ){
            if(clip == null) {
                return;
            }
            Player.local.audioSource2D.PlayOneShot(clip);
        }

        void Update() {
            UpdateColor();
        }

        protected void UpdateColor() {
            for(int i = 0; i < targetImages.Length; i++) {
                // With fadeColor, the lerp factor at 60 fps is about 0.167, so each frame closes
                // about a sixth of the remaining gap.
                targetImages[i].color = fadeColor ? Color.Lerp(targetImages[i].color, currColor[i], Time.deltaTime*10.0f) : currColor[i];
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData) {
            TryPlaySound(soundOnDown);
            for(int i = 0; i < targetImages.Length; i++) {
                if(spriteState.Length > i) {
                    targetImages[i].sprite = spriteState[i].pressedSprite;
                }
                if(colorState.Length > i) {
                    currColor[i] = colorState[i].pressed;
                }
            }
            // clicked keeps the pressed look when the pointer leaves and re-enters while the
            // button is held.
            clicked = true;
        }
        public virtual void OnPointerUp(PointerEventData eventData) {
            TryPlaySound(soundOnUp);
            for(int i = 0; i < targetImages.Length; i++) {
                if(spriteState.Length > i) {
                    targetImages[i].sprite = hovering ? spriteState[i].highlightedSprite : upSprite[i];
                }
                if(colorState.Length > i) {
                    currColor[i] = hovering ? colorState[i].highlighted : colorState[i].up;
                }
            }
            // Releasing outside the button resets the look without invoking onClick.
            if(hovering && onClick != null) {
                onClick.Invoke();
            }
            clicked = false;
        }
        public virtual void OnPointerEnter(PointerEventData eventData) {
            TryPlaySound(soundOnEnter);
            for(int i = 0; i < targetImages.Length; i++) {
                if(spriteState.Length > i) {
                    targetImages[i].sprite = clicked ? spriteState[i].pressedSprite : spriteState[i].highlightedSprite;
                }
                currColor[i] = clicked ? colorState[i].pressed : colorState[i].highlighted;
            }
            // Hovering a button uses cursor tint 0; leaving switches back to tint 1, the tint
            // windows use.
            Player.local.wndCursors.ApplyCursor(Player.local.wndCursors._default, 0);
            hovering = true;
        }
        public virtual void OnPointerExit(PointerEventData eventData) {
            TryPlaySound(soundOnExit);

            for(int i = 0; i < targetImages.Length; i++) {
                if(spriteState.Length > i) {
                    targetImages[i].sprite = clicked ? spriteState[i].pressedSprite : upSprite[i];
                }
                if(colorState.Length > i) {
                    currColor[i] = clicked ? colorState[i].pressed : colorState[i].up;
                }
            }
            Player.local.wndCursors.ApplyCursor(Player.local.wndCursors._default, 1);
            hovering = false;
        }
    }
}
