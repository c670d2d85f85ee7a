/*
 * Drives one on-screen dialog box as a graph of pages joined by conditional skips. AddPage
 * registers each page with an ID from a static counter and an entry in the static ids map, and the
 * linked-page helpers create and connect pages in one call. Each frame Update evaluates the
 * current page's skips, follows the first that passes, then fades and scales the box toward the
 * Visible flag. Start creates inst and ids, so AddPage and the static helpers need it to have run
 * first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VS.UI{
    public class Dialog : MonoBehaviour{

        /// <summary>
        /// Replaced in Start, while highestPageID is never reset, so IDs keep rising across Dialog
        /// instances.
        /// </summary>
        public static Dictionary<int, Page> ids = null;
        static int highestPageID;

        public List<Page> pages;
        protected Page currentPage;
        public Page CurrentPage{get{return currentPage;}}

        public UnityEngine.UI.Image senderImg;
        public UnityEngine.UI.Text text;

        public static Dialog inst;

        protected CanvasGroup cg;
        private bool visible;
        public bool Visible{
            get{
                return visible;
            }
            // Plays a sound on every assignment, even when the value does not change, and needs
            // Player.local to be set.
            set{
                visible = value;
                if(visible){
                    Player.local.audioSource2D.PlayOneShot(soundOnShow);
                }else{
                    Player.local.audioSource2D.PlayOneShot(soundOnHide);
                }
            }
        }

        public AudioClip soundOnShow, soundOnHide;

        public void UpdateCurrentPage(){
            if(currentPage == null)
                return;

            //Evaluate skip conditions
            if(currentPage.Skips != null){
                // Skips are tried in list order and the break stops at the first that passes, so
                // there is at most one transition per frame.
                for(int i = 0; i < currentPage.Skips.Count; i++){
                    //Trigger the condition here
                    if(currentPage.Skips[i].Invoke()){

                        if(currentPage.Skips[i].Action != null)
                            currentPage.Skips[i].Action();

                        //Get and set page
                        Page page;
                        if(ids.TryGetValue(currentPage.Skips[i].NextPage, out page)){
                            SetCurrentPage(page);
                        }else{
                            Debug.Log("Unable to get page with id "+currentPage.Skips[i].NextPage);
                            // An unknown target id hides the dialog and clears the current page.
                            SetCurrentPage(null);
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A page with empty text stays current while hidden, so its skips keep running each frame.
        /// </summary>
        public void SetCurrentPage(Page page){

            //Disable it if it's null
            if(page == null){
                Visible = false;
                currentPage = null;
                return;
            }

            //Setup the visuals for the new page
            currentPage = page;
            text.text = currentPage.text;

            //Store the time we set our current page to now so we can later evaluate how long we are displaying it for
            currentPage.pageDisplayStartTime = Time.time;

            //If the new page has text, make sure it's visible
            if(String.IsNullOrEmpty(currentPage.text)){
                Visible = false;
            }else{
                Visible = true;
            }

        }

        //Adds and automatically registers the page
        public Dialog.Page AddPage(Page page){

            //Create pages lis if not already existing
            if(pages == null)
                pages = new List<Page>();

            //Add page
            pages.Add(page);

            //Register
            int id = GetAvailablePageID();
            ids.Add(id, page);
            page.SetID(id);

            return page;
        }

        //If the condition matches, the next page is set
        public static Page[] CreateLinkedPages(string page, string nextPage, Predicate<object[]> condition, object[] parameters = null){
            // For example, CreateLinkedPages("Hi", "Bye", cond) registers two pages, say ids 4 and
            // 5, and gives page 4 a skip to page 5.
            var pageArray = new Page[]{inst.AddPage(new Dialog.Page(page)), inst.AddPage(new Dialog.Page(nextPage))};
            pageArray[0].AddSkip(condition, parameters, pageArray[1].GetID());

            return pageArray;
        }
        public static Page[] AddLinkedPage(Page alreadyCreatedPage, string nextPage, Predicate<object[]> condition, object[] parameters = null){
            var pageArray = new Page[]{alreadyCreatedPage, inst.AddPage(new Dialog.Page(nextPage))};
            pageArray[0].AddSkip(condition, parameters, pageArray[1].GetID());

            return pageArray;
        }
        public static Page[] AddLinkedPage(Page alreadyCreatedPage, string nextPage, Predicate<object[]> condition, object[] parameters, UnityEngine.Events.UnityAction action){
            var pageArray = new Page[]{alreadyCreatedPage, inst.AddPage(new Dialog.Page(nextPage))};
            pageArray[0].AddSkip(condition, parameters, pageArray[1].GetID(), action);

            return pageArray;
        }
        public static void LinkPages(Page p0, Page p1, Predicate<object[]> condition, object[] parameters){
            p0.AddSkip(condition, parameters, p1.GetID());
        }

        public static void SetCurrentPageVariable(int skipID, int variableID, object value){

            //This requires the parameters array to be filled, i.e. at least the same size as variableID
            inst.currentPage.Skips[skipID].Parameters[variableID] = value;

        }
        /// <summary>
        /// Needs a current page, a valid skipID and a non-null Parameters array longer than
        /// variableID. The array is the one passed to the condition, so a value set here is what
        /// the predicate sees on the next Update.
        /// </summary>
        public static object GetCurrentPageVariable(int skipID, int variableID){
            return inst.currentPage.Skips[skipID].Parameters[variableID];
        }

        public int GetAvailablePageID(){
            // Post-increment, so the first page gets ID 0.
            return highestPageID++;
        }

        void Start(){
            inst = this;
            ids = new Dictionary<int, Page>();

            cg = GetComponent<CanvasGroup>();
            // Starts fully hidden and ignores input until shown.
            cg.alpha = 0;
            cg.interactable = false;
            cg.blocksRaycasts = false;
        }
        
        void Update(){

            UpdateCurrentPage();

            if(visible){
                if(cg.alpha < 1){
                    // At 4 per second a full fade takes 0.25 s. Input is enabled only once alpha
                    // reaches 1 and stays enabled until alpha reaches 0 again.
                    cg.alpha += Time.deltaTime * 4;
                }else
                if(cg.alpha >= 1){
                    cg.interactable = true;
                    cg.blocksRaycasts = true;
                    cg.alpha = 1;
                }
            }else{
                if(cg.alpha > 0){
                    cg.alpha -= Time.deltaTime * 4;
                }else
                if(cg.alpha <= 0){
                    cg.interactable = false;
                    cg.blocksRaycasts = false;
                    cg.alpha = 0;
                }
            }

            // The scale follows alpha, so the box grows from zero size while it fades in.
            transform.localScale = Vector3.one * cg.alpha;
            
        }

        [Serializable]
        public class Page{

            /// <summary>
            /// Set by AddPage; a page that was never registered keeps 0, the same as the first
            /// registered page.
            /// </summary>
            protected int id;
            public string text;

            //The time in seconds the current page has been displayed for
            //We can use this to implement gradually appearing text
            //or sth like say Yes + hold down the button for 5 seconds to teleport
            public float pageDisplayStartTime;
            
            protected List<Skip> skips;

            public Page(string text){
                
                this.text = text;
                skips = new List<Skip>();
                
            }

            public List<Skip> Skips{get{return skips;}}

            public float GetTimeDisplayedFor(){
                return Time.time - pageDisplayStartTime;
            }

            public Dialog.Page AddSkip(Predicate<object[]> predicate, object[] conditionParams, int nextPage){
                skips.Add(new Skip(predicate, conditionParams, nextPage));
                // Returns the page itself so calls can be chained.
                return this;
            }
            public Dialog.Page AddSkip(Predicate<object[]> predicate, object[] conditionParams, int nextPage, UnityEngine.Events.UnityAction action){
                skips.Add(new Skip(predicate, conditionParams, nextPage, action));
                return this;
            }

            public void SetID(int id){
                this.id = id;
            }
            public int GetID(){
                return id;
            }

            [Serializable]
            public class Skip{

                protected Predicate<object[]> condition;

                /// <summary>
                /// The same array object goes to every Invoke, so changes made through
                /// SetCurrentPageVariable or by the predicate itself persist.
                /// </summary>
                protected object[] parameters;

                //UnityEvent action to be invoked on success
                protected UnityEngine.Events.UnityAction action;

                //Id of the page to jump to on success
                protected int nextPage;

                public Skip(Predicate<object[]> condition, object[] parameters, int nextPage){
                    this.condition = condition;
                    this.parameters = parameters;
                    this.nextPage = nextPage;
                }

                public Skip(Predicate<object[]> condition, object[] parameters, int nextPage, UnityEngine.Events.UnityAction action){
                    this.condition = condition;
                    this.parameters = parameters;
                    this.nextPage = nextPage;
                    this.action = action;
                }

                public Predicate<object[]> Condition{get{return condition;}}
                public object[] Parameters{get{return parameters;} set{parameters = value;}}
                public UnityEngine.Events.UnityAction Action{get{return action;}}
                public int NextPage{get{return nextPage;}}

                public bool Invoke(){
                    // A null condition throws here.
                    return condition(parameters);
                }

            }

        }

        [Serializable]
        public class PageRef{
            private Page page;
        }

        /// <summary>
        /// Changes only the displayed text, not currentPage; the next SetCurrentPage overwrites it
        /// and skip evaluation continues as before.
        /// </summary>
        public static void DisplayText(string text){

            inst.text.text = text;
            inst.Visible = true;

        }

    }
}
