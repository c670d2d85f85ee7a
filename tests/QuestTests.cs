using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using VS;
using VS.Quests;
using VS.UI;
using Xunit;

public class QuestTests
{
    // J19: New Game with the tutorial: its quest starts QS_Tutorial under the quest engine; the dialog's timed pages
    // run through the fade and the spawn of the scenario's ship (about 33 s in: once, chase camera on it) to the next
    // text page (shown from about 36 s for 3 s), which is on screen. Its cooler page hands over a copy of FREEZER!.
    [Fact]
    public void TutorialSpawnsTheShipOnceAndGoesOn()
    {
        Game.Start();
        Game.Run("frames 10", "key DownArrow", "key Return", "frames 30", "press Start", "frames 1850");

        Assert.IsType<VS.Quests.Data.QS_Tutorial>(QuestEngine.inst.questsTransform.GetChild(0).GetComponent<QuestScript>());
        Assert.Equal("In dieser Sequenz fliegen Sie eine Chimera.", Dialog.inst.CurrentPage.text);
        Assert.Contains("In dieser Sequenz", Game.Run("screen"));
        Assert.Single(Debug.history, l => l.Contains("Spawning player as Chimera"));
        var ship = Player.local.shipBehaviour;
        Assert.Equal(Engine.szenario.playerShip.name, ship.ship.name);
        Assert.Equal(new[] { ship }, Engine.inst.activeShips);
        Assert.Same(ship.transform, SmoothFollow.inst.target);

        // The asset itself stays out of the cargo.
        var freezer = Engine.inst.componentDictionary.GetByComponentName("FREEZER!");
        Dialog.inst.SetCurrentPage(Dialog.inst.pages.Find(p => p.text != null && p.text.StartsWith("Ich transferiere")));
        Game.Run("frames 160");
        Assert.Contains(ship.inventory.items, i => i.type.name == "FREEZER!(Clone)" && i.type.Parent == ship.inventory);
        Assert.Null(freezer.Parent);
    }


    // A page stays while its condition is false and moves to the next page (its text shown) in the frame it holds; the
    // skip's action runs once, as the page is left.
    [Fact]
    public void DialogAdvancesWhenTheConditionHolds()
    {
        Game.FreeFlight();
        bool done = false;
        int actions = 0;
        var pages = Dialog.CreateLinkedPages("first", "second", p => done);
        Dialog.AddLinkedPage(pages[1], "third", p => true, null, () => actions++);
        Dialog.inst.SetCurrentPage(pages[0]);
        Host.Frames(20);
        Assert.Same(pages[0], Dialog.inst.CurrentPage);

        done = true;
        Host.Frames(1);
        Assert.Same(pages[1], Dialog.inst.CurrentPage);
        Host.Frames(5);
        Assert.Equal("third", Dialog.inst.CurrentPage.text);
        Assert.Equal("third", Dialog.inst.text.text);
        Assert.Equal(1, actions);
    }

    // Each StartQuest adds the quest to the log and starts its script once, in a new object under questsTransform; a
    // state that is FINISHED or FAILED starts none.
    [Fact]
    public void QuestLogStartsTheScriptOncePerStart()
    {
        Game.FreeFlight();
        var quest = Assets.szenarios[0].startQuests[0];
        QuestEngine.inst.StartQuest(quest);
        Assert.Equal(1, QuestEngine.inst.questsTransform.childCount);
        QuestEngine.inst.StartQuest(quest);
        new QuestLog.QuestState(quest, QuestLog.QuestState.State.FINISHED);

        Assert.Equal(2, QuestEngine.inst.log.quests.Count);
        Assert.Equal(2, QuestEngine.inst.questsTransform.childCount);
        Assert.Equal("Training", QuestEngine.inst.questsTransform.GetChild(1).name);
        Assert.NotNull(QuestEngine.inst.questsTransform.GetChild(1).GetComponent<VS.Quests.Data.QS_Tutorial>());
    }
}
