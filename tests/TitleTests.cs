using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VS;
using VS.UI;
using Xunit;

public class TitleTests
{
    // J1: Up past the first item wraps to the end; Enter fires the item Update highlights and its menu fades in.
    [Fact]
    public void KeysFireTheHighlightedItem()
    {
        Game.Start();
        Game.Run("frames 5", "key UpArrow", "key W", "frames 30");
        var items = TitleScreenMenu.inst.items;
        Assert.Equal("Credits", items.OrderBy(i => i.cg.alpha).Last().displayText);

        Game.Run("key Return", "frames 40");
        Assert.Equal("CreditsMenu", TitleScreenMenu.currentCG.name);
        Assert.Equal(1f, TitleScreenMenu.currentCG.alpha);

        Game.Run("press Back", "frames 40", "key DownArrow", "key E");
        Assert.True(Loop.quit);
    }

    // J1: a menu of four items shows all of them; pressing the mouse on an item that is not the highlighted one fires
    // only the clicked item (as the button clicks on release).
    [Fact]
    public void AllItemsOfAnEvenMenuShowAndAClickFiresOnlyTheClickedItem()
    {
        Game.Start();
        var menu = Object.FindObjectOfType<TitleScreenMenu>();
        menu.items = menu.items.Take(4).ToArray();
        Game.Run("frames 30");
        Assert.All(menu.items, i => Assert.True(i.cg.alpha > 0f, i.displayText));

        var newGame = menu.items[1].instance.gameObject;
        EventSystem.Point(newGame);
        Input.PressMouse(0);
        Game.Run("frames 1");
        EventSystem.Click(newGame, 0);
        Input.ReleaseMouse(0);
        Game.Run("frames 40");
        Assert.Equal("NewGameMenu", TitleScreenMenu.currentCG.name);
        Assert.Equal(0f, Object.FindObjectOfType<PlayMenu>().GetComponent<CanvasGroup>().alpha);
    }

    // J2: the dropdown's second option becomes Engine.szenario; Start fades music and menu, loads "main" with a progress
    // bar, and the local player starts with that scenario's money and position.
    [Fact]
    public void NewGameStartsTheChosenScenario()
    {
        Game.Start();
        Game.Run("frames 5", "key S", "key Return", "frames 40", "press Szenario", "press Item 1: " + Assets.szenarios[1].name);
        Assert.Same(Assets.szenarios[1], Engine.szenario);

        Game.Run("press Start", "frames 105");
        Assert.True(TitleCamera.inst.GetComponent<AudioSource>().volume < 1f);
        Assert.Equal(0f, TitleScreenMenu.currentCG.alpha);
        Assert.True(TitleScreenMenu.inst.op.progress > 0f);
        Assert.True(TiledProgressBar.inst.progress > 0f);

        Game.Run("frames 150");
        Assert.Equal(Assets.szenarios[1].startMoney, Player.local.money);
        Assert.Equal(Assets.szenarios[1].startPosition, Player.local.transform.position);
    }

    // J3: one row per player folder; a row enables Continue/Delete; Delete removes folder and row; Continue takes the newest save.
    [Fact]
    public void PlayMenuListsContinuesAndDeletesSaves()
    {
        Game.Start();
        string saves = Path.Combine(Game.DataPath, "Saves");
        foreach (var file in new[] { "alice/1.vss", "alice/2.vss", "bob/1.vss" })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(saves, file)));
            File.WriteAllText(Path.Combine(saves, file), "");
        }
        Game.Run("frames 5", "key Return", "frames 40");
        var play = Object.FindObjectOfType<PlayMenu>();
        Assert.Equal(new[] { "alice", "bob" }, Rows(play).Keys.OrderBy(n => n));
        Assert.DoesNotContain(play.buttonsRequiringSelection, b => b.interactable);

        EventSystem.Click(Rows(play)["bob"], 0);
        Assert.All(play.buttonsRequiringSelection, b => Assert.True(b.interactable));
        Game.Run("press Delete");
        Assert.False(Directory.Exists(Path.Combine(saves, "bob")));
        Assert.Equal(new[] { "alice" }, Rows(play).Keys);

        EventSystem.Click(Rows(play)["alice"], 0);
        Game.Run("press Continue", "frames 105");
        Assert.Equal(Path.Combine(Path.Combine(saves, "alice"), "2.vss"), PlayMenu.saveToLoad);
        Assert.NotNull(TitleScreenMenu.inst.op);
    }

    static System.Collections.Generic.Dictionary<string, GameObject> Rows(PlayMenu play)
    {
        return Enumerable.Range(0, play.saveGameListContent.childCount).Select(i => play.saveGameListContent.GetChild(i).gameObject)
            .ToDictionary(row => row.GetComponentInChildren<Text>().text);
    }
}
