// The "title" scene, as Unity's scene file would hold it: the title camera with its music, the event system,
// the title menu with its Play, New Game, Options and Credits menus (Credits through ShowMenuByName; five items, as
// the menu's odd-count layout shows them all), the loading bar and the title effects.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using VS;
using VS.UI;
using Make = Example.Build;

namespace Example
{
    public static class TitleScene
    {
        public static void Build()
        {
            var cam = Make.Obj("Main Camera", null, typeof(Camera), typeof(AudioSource));
            cam.tag = "MainCamera";
            cam.transform.eulerAngles = new Vector3(0, 0, 180); // the roll TitleScreenMenu.Start keeps
            cam.GetComponent<AudioSource>().clip = Make.Clip("Title Music");
            cam.AddComponent<TitleCamera>();

            Make.Obj("EventSystem", null, typeof(EventSystem), typeof(CustomInputModule));
            Transform canvas = Make.UI("Canvas", null).transform;

            // The root menu first: its Start sets TitleScreenMenu.inst, which the other menus read in theirs.
            var title = Make.UI("TitleScreenMenu", canvas, typeof(CanvasGroup)).AddComponent<TitleScreenMenu>();
            title.menuItemPrefab = Make.Prefab("MenuItem", typeof(RectTransform), typeof(Text), typeof(CanvasGroup), typeof(Button));
            title.heightSpacing = 60;
            title.szenarios = Assets.szenarios;
            title.items = new[]
            {
                Item("Play", title.ShowPlayMenu),
                Item("New Game", title.ShowNewGameMenu),
                Item("Options", title.ShowOptionsMenu),
                Item("Credits", () => title.ShowMenuByName("CreditsMenu")),
                Item("Quit", title.QuitApplication),
            };
            Effects(title.transform);

            var play = Menu("PlayMenu", canvas, title).AddComponent<PlayMenu>();
            play.saveGameListContent = Make.UI("SaveGameList", play.transform).transform;
            play.saveGameListItemPrefab = Make.Prefab("SaveGameListItem", typeof(RectTransform), typeof(Image), typeof(Button));
            Make.Text("Text", play.saveGameListItemPrefab.transform, "");
            play.buttonsRequiringSelection = new List<Button>
            {
                Make.Button("Continue", play.transform, "Continue", play.ContinueSelectedPackage),
                Make.Button("Delete", play.transform, "Delete", play.DeleteSelectedPackage),
            };
            Make.Button("New", play.transform, "New Game", play.StartNewGame);

            var newGame = Menu("NewGameMenu", canvas, title).AddComponent<NewGameMenu>();
            newGame.playerName = Make.UI("PlayerName", newGame.transform).AddComponent<InputField>();
            var szenario = Make.UI("Szenario", newGame.transform).AddComponent<SzenarioDropdown>();
            szenario.dropDown = szenario.gameObject.AddComponent<Dropdown>();
            szenario.dropDown.captionText = Make.Text("Label", szenario.transform, "");
            var start = Make.Button("Start", newGame.transform, "Start", newGame.Submit);
            Make.Image("Icon", start.transform).gameObject.AddComponent<RotateZOnHover>().target = start.gameObject;

            Menu("OptionsMenu", canvas, title);
            Make.Text("Text", Menu("CreditsMenu", canvas, title).transform, "Credits");

            // The loading bar is a root object: TiledProgressBar keeps it into the "main" scene.
            var bar = Make.UI("LoadingCanvas", null, typeof(CanvasGroup)).AddComponent<TiledProgressBar>();
            bar.cg = bar.GetComponent<CanvasGroup>();
            bar.cg.alpha = 0;
            bar.targetImage = Make.UI("Bar", bar.transform).AddComponent<RawImage>();
            bar.segments = 20;
            bar.text = Make.Text("Text", bar.transform, "");
        }

        static TitleScreenMenu.MenuItem Item(string text, UnityAction call)
        {
            var item = new TitleScreenMenu.MenuItem { displayText = text, onClick = new Button.ButtonClickedEvent() };
            item.onClick.AddListener(call);
            return item;
        }

        // A sub-menu: a CanvasGroup the title menu cross-fades to by name, with a Back button to the title menu.
        static GameObject Menu(string name, Transform canvas, TitleScreenMenu title)
        {
            var menu = Make.UI(name, canvas, typeof(CanvasGroup));
            title.menus.Add(menu.GetComponent<CanvasGroup>());
            Make.Button("Back", menu.transform, "Back", () => title.ShowMenuByName("TitleScreenMenu"));
            return menu;
        }

        static void Effects(Transform parent)
        {
            Make.UI("PanelBG", parent, typeof(RawImage), typeof(PanelBGIceAnimation));
            Make.Image("Line", parent).gameObject.AddComponent<RectTransformHeightJitter>().maxJitterDelta = 4;
            Make.Obj("Flash", null, typeof(Light), typeof(ParticleLightFader));
        }
    }
}
