/*
 * A window that builds a row of tab buttons from a prefab, one per linked tab window, each
 * labelled with that window's displayName.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VS.UI.Windows {
    public class VSWindowTab : VSWindow {

        public VSWindowTab[] tabs;
        public string displayName;

        public Text displayNameText;

        public GameObject windowTabPrefab;
        public RectTransform windowTabsParent;
        RectTransform[] tTabs;

        void Start() {
            
        }

        /// <summary>
        /// Runs the base registration first, then sets this window's title. Each tab button focuses
        /// its window, and since Focus hides the current window, a click swaps which tab window is
        /// shown.
        /// </summary>
        protected override void Initialize() {
            base.Initialize();

            displayNameText.text = displayName;

            tTabs = new RectTransform[tabs.Length];
            for(int i = 0; i < tTabs.Length; i++) {
                tTabs[i] = Instantiate(windowTabPrefab).transform as RectTransform;
                tTabs[i].SetParent(windowTabsParent, false);
                Text t = tTabs[i].GetComponent<Text>();
                t.text = tabs[i].displayName;
                Button b = tTabs[i].GetComponent<Button>();
                b.onClick.AddListener(tabs[i].Focus);
            }
        }
        // Update is called once per frame
        void Update() {

        }
    }
}
