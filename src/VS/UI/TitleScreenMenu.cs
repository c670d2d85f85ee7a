/*
 * Drives a keyboard- and mouse-driven title menu. Start spawns one button per configured MenuItem
 * from a prefab, wires its click event and label, and shows only this object's CanvasGroup among
 * the registered menus. Update moves the selection with the arrow or W/S keys and fires the
 * selected item on Enter, E or a click beside the items. It also eases each label's alpha and
 * position so the selection settles in a scrolling wheel. The Show methods fade the visible menu
 * out and a named one in through TransitionCanvasGroup, tracking the visible one in the static
 * currentCG; StartGame fades out, fades the music and loads the main scene asynchronously.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using UnityEngine.SceneManagement;
using VS.Universe;
using VS;

namespace VS.UI {

    public class TitleScreenMenu : MonoBehaviour {

        /// <summary>
        /// Inspector-set label and click event; the NonSerialized fields are filled by Start from
        /// the spawned button and stay null until then.
        /// </summary>
        [Serializable]
        public class MenuItem {
            public string displayText;
            public Button.ButtonClickedEvent onClick;

            [NonSerialized]
            public Button instance;
            [NonSerialized]
            public CanvasGroup cg;
            [NonSerialized]
            public Text text;
            [NonSerialized]
            public int id;
        }

        public GameObject menuItemPrefab;
        public MenuItem[] items;
        /// <summary>
        /// Selected item. Pressing up from 0 makes it negative, so it ranges from -(items.Length -
        /// 1) to items.Length - 1; Enter and Update read a negative value as counting from the end.
        /// </summary>
        public int current;
        public float heightSpacing;

        private CanvasGroup cg;
        public List<CanvasGroup> menus;
        /// <summary>
        /// Menu that is visible now, shared through the static so every Show call fades out
        /// whichever menu is showing; set by Start and by TransitionCanvasGroup.
        /// </summary>
        public static CanvasGroup currentCG;

        public static TitleScreenMenu inst;

        public List<Szenario> szenarios;

        public AsyncOperation op;
        public bool getInput = true;

        private void Start() {
            inst = this;

            // Tilts the camera by a random amount of up to 4 degrees on x and y around a 180
            // degree roll.
            Camera.main.transform.eulerAngles = new Vector3(UnityEngine.Random.Range(-4.0f, 4.0f), UnityEngine.Random.Range(-4.0f, 4.0f), 180);

            cg = GetComponent<CanvasGroup>();

            for(int i = 0; i < items.Length; i++) {
                items[i].instance = Instantiate(menuItemPrefab).GetComponent<Button>();
                items[i].instance.transform.SetParent(transform, false);
                RectTransform rt = items[i].instance.transform as RectTransform;
                items[i].text = items[i].instance.GetComponent<Text>();
                items[i].cg = items[i].instance.GetComponent<CanvasGroup>();
                // Labels start invisible; Update fades them toward their target alpha.
                items[i].cg.alpha = 0;

                rt.offsetMin = new Vector2(0, 0);
                rt.offsetMax = new Vector2(1, 0);
                rt.sizeDelta = new Vector2(200, 100);

                // The button and the MenuItem share one event object, so a click and Enter fire
                // the same listeners.
                items[i].instance.onClick = items[i].onClick;
                items[i].text.text = items[i].displayText;
                items[i].id = i;
            }
            
            // Registering this menu lets ShowMenuByName return to it by its GameObject name; the
            // loop below hides every other menu.
            if (!menus.Contains(cg)) {
                menus.Add(cg);
            }
            foreach (CanvasGroup menu in menus) {
                if (menu != cg) {
                    menu.alpha = 0;
                    menu.interactable = false;
                    menu.blocksRaycasts = false;
                }
            }
            cg.alpha = 1;
            cg.blocksRaycasts = true;
            cg.interactable = true;
            currentCG = cg;
        }

        /// <summary>
        /// Returns the first registered menu whose GameObject name matches, or null when none does.
        /// </summary>
        CanvasGroup GetMenuByName(string name) {
            return menus.Find((CanvasGroup menu) => {
                return menu.name == name;
            });
        }

        /// <summary>
        /// Maps a possibly negative current to the item index Update highlights: with 5 items,
        /// current = -1 is item 4 and -2 is item 3. The trailing % guards non-negative values of
        /// current that are past the end.
        /// </summary>
        void Enter() {
            items[(current >= 0 ? current : current + items.Length) % items.Length].onClick.Invoke();
        }

        public void QuitApplication() {
            Application.Quit();
        }

        public void ShowPlayMenu() {
            StartCoroutine(TransitionCanvasGroup(currentCG, GetMenuByName("PlayMenu"), 0.25f, 0.25f, delegate () {
            }, null, null));
        }

        public void StartGame() {

            StartCoroutine(StartGameFadeout());
        }

        /// <summary>
        /// Alpha drops by 0.5 per second, so a fully visible menu takes about two seconds before
        /// the load starts; the AsyncOperation is kept in op.
        /// </summary>
        private IEnumerator StartGameFadeout() {

            TitleCamera.inst.FadeOutMusic();

            while(currentCG.alpha > 0.0f) {
                currentCG.alpha -= Time.deltaTime * 0.5f;
                yield return new WaitForEndOfFrame();
            }

            op = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("main");
            yield return null;
        }

        public void ShowNewGameMenu() {
            StartCoroutine(TransitionCanvasGroup(currentCG, GetMenuByName("NewGameMenu"), 0.25f, 0.25f, delegate () {
            }, null, null));
        }

        public void ShowMenuByName(string name) {
            StartCoroutine(TransitionCanvasGroup(currentCG, GetMenuByName(name), 0.25f, 0.25f, delegate () {
            }, null, null));
        }

        public void ShowOptionsMenu() {
            StartCoroutine(TransitionCanvasGroup(currentCG, GetMenuByName("OptionsMenu"), 0.25f, 0.25f, delegate () {
            }, null, null));
        }

        /// <summary>
        /// Fades fromCG out at 1/timeFadeOut alpha per second, then toCG in at 1/timeFadeIn,
        /// calling the update callbacks once per frame and callback at the end. With 0.25 s at 60
        /// fps each frame moves alpha by about 0.067, so each half takes about 15 frames.
        /// </summary>
        public IEnumerator TransitionCanvasGroup(CanvasGroup fromCG, CanvasGroup toCG,
        float timeFadeOut, float timeFadeIn,
        UnityEngine.Events.UnityAction callback,
        UnityEngine.Events.UnityAction fadeOutUpdateCallback, UnityEngine.Events.UnityAction fadeInUpdateCallback)
        {
            // Input is cut before the fade so the leaving menu can't be clicked mid-transition.
            fromCG.interactable = false;
            fromCG.blocksRaycasts = false;

            while (fromCG.alpha > 0) {
                fromCG.alpha -= Time.deltaTime * (1.0f / timeFadeOut);
                if (fadeOutUpdateCallback != null) {
                    fadeOutUpdateCallback();
                }
                yield return new WaitForEndOfFrame();
            }

            // currentCG switches at the midpoint, so a Show call made during the fade-in starts
            // from the incoming menu.
            currentCG = toCG;

            while (toCG.alpha < 1) {
                toCG.alpha += Time.deltaTime * (1.0f / timeFadeIn);
                if (fadeInUpdateCallback != null) {
                    fadeInUpdateCallback();
                }
                yield return new WaitForEndOfFrame();
            }

            // The new menu takes clicks only once it is fully visible.
            toCG.interactable = true;
            toCG.blocksRaycasts = true;

            if (callback != null) {
                callback();
            }

        }

        private void Update() {

            // This checks the object's own CanvasGroup, so once a transition leaves it
            // non-interactive the keys, Enter and the label animation all stop until it is shown
            // again.
            if (!cg.interactable) {
                return;
            }

            if (getInput) {
                if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S)) {
                    // Down wraps from the last item to 0; from a negative value such as -1 it
                    // steps back toward 0.
                    current = (current + 1) % items.Length;
                }
                if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W)) {
                    // C# % keeps the sign, so up from 0 gives -1, and with 5 items up from -4
                    // gives -5 % 5 = 0.
                    current = (current - 1) % items.Length;
                }
                // A left click off the items also activates the current item; a click on an item
                // is left to that button's own onClick.
                if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.E) || (Input.GetMouseButtonDown(0) && !Array.Exists(items, i => CustomInputModule.GetPointerEventData(-1).hovered.Contains(i.instance.gameObject)))) {
                    Enter();
                }
            }

            // Even counts: the first half fades with distance from current, and the second half is
            // placed above the first in reverse order; their positions don't follow current.
            if(items.Length % 2 == 0) {
                for(int i = 0; i < items.Length / 2; i++) {
                    int diff = Mathf.Abs(i - current);
                    if(i != (items.Length / 2)) {
                        // Target alpha is 1 - sqrt(diff / 4): diff 0 gives 1, diff 1 gives 0.5 and
                        // diff 4 gives 0.
                        items[i].cg.alpha = Mathf.Lerp(items[i].cg.alpha, 1.0f - Mathf.Pow(((float)diff)/4.0f, 0.5f), Time.deltaTime * 4);
                    }
                    // The second half targets ((diff + 1) / 4)^2, so it grows brighter as the
                    // matching first-half item moves away from current.
                    items[items.Length/2 + i].cg.alpha = Mathf.Lerp(items[items.Length/2 + i].cg.alpha, Mathf.Pow(((float)diff+1)/4.0f, 2.0f), Time.deltaTime * 4);
                }

                for(int i = 0; i < items.Length/2; i++) {
                    items[i].text.rectTransform.anchoredPosition = Vector2.Lerp(items[i].text.rectTransform.anchoredPosition, new Vector2(items[i].text.rectTransform.anchoredPosition.x, -items[i].id * heightSpacing), Time.deltaTime*4);
                    items[items.Length/2 + i].text.rectTransform.anchoredPosition = Vector2.Lerp(items[items.Length/2 + i].text.rectTransform.anchoredPosition, new Vector2(items[(items.Length - 1) - i].text.rectTransform.anchoredPosition.x, (items.Length/2 - i) * heightSpacing), Time.deltaTime*4);
                }
            } else {
                // Odd counts: i runs from -n/2 to n/2, and negative i maps to the last items; with
                // 5 items, i = -2 gives index 4 and -1 gives index 3, so each index is visited
                // once.
                for(int i = -items.Length/2; i <= items.Length/2; i++) {
                    int index = (i >= 0 ? i : -(i - ((items.Length-1)/2)));
                    int diff = Mathf.Abs(index - current);
                    // defDiff turns upper-half items into negative offsets: with 5 items and
                    // current 0, index 4 gives -1, so it fades like the item just above; with
                    // current -1 it gives 0 and shows fully.
                    int defDiff = (index > (items.Length - 1)/2 ? index - items.Length - current : index - current);

                    items[index].cg.alpha = Mathf.Lerp(items[index].cg.alpha, 1.0f - Mathf.Pow(Mathf.Abs(defDiff)/4.0f, 0.5f), Time.deltaTime * 4);
                }

                for(int i = 0; i <= items.Length/2; i++) {
                    // The first half sits at -(id - current) * heightSpacing, so the selected item
                    // settles at y = 0 and the others fall below it.
                    items[i].text.rectTransform.anchoredPosition = Vector2.Lerp(items[i].text.rectTransform.anchoredPosition, new Vector2(items[i].text.rectTransform.anchoredPosition.x, (-(items[i].id - current) * heightSpacing)), Time.deltaTime*12.0f);
                    if(i < items.Length / 2) {
                        // The remaining items stack above: with 5 items and current 0, item 4 goes
                        // to y = heightSpacing and item 3 to 2 * heightSpacing; a current of -1
                        // brings item 4 down to 0.
                        items[items.Length/2 + i + 1].text.rectTransform.anchoredPosition = Vector2.Lerp(items[items.Length/2 + i + 1].text.rectTransform.anchoredPosition, new Vector2(items[items.Length/2 + i + 1].text.rectTransform.anchoredPosition.x, ((items.Length/2 - i) + current) * heightSpacing), Time.deltaTime*12.0f);
                    }
                }
            }
        }

    }
}
