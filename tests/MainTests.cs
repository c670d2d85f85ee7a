using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using VS;
using VS.Controllers;
using VS.Networking;
using VS.Quests;
using VS.Ships;
using VS.UI;
using VS.Universe;
using Xunit;

public class MainTests
{
    // The main scene with the given scenario, as the title's New Game loads it, run past the host search (1 s).
    static Szenario StartMain(int szenario, Vector3? startPosition = null)
    {
        Game.Start();
        PlayMenu.saveToLoad = null;
        Engine.szenario = Assets.szenarios[szenario];
        if (startPosition != null) Engine.szenario.startPosition = startPosition.Value;
        SceneManager.LoadScene("main");
        Host.Frames(60);
        Engine.inst.spawnerEnabled = false;
        return Engine.szenario;
    }

    // J4: no host found, so this one hosts (messages registered); the local player gets the scenario's money,
    // position and start quest, is registered with the Engine and has its cursors and status sprites.
    [Fact]
    public void HostStartsWithTheLocalPlayerSetUpByTheScenario()
    {
        var szenario = StartMain(0, new Vector3(0, 0, 250));

        Assert.True(Game.Logged("Unable to locate host, so I am going to become the host!"));
        Assert.True(VSNetworkManager.instance.client.handlers.ContainsKey(NetworkMessages.PurchuaseItemMessage));
        var player = Player.local;
        Assert.True(player.isLocalPlayer);
        Assert.Equal(szenario.startMoney, player.money);
        Assert.Equal(new Vector3(0, 0, 250), player.transform.position);
        Assert.Equal("QS_Tutorial", QuestEngine.inst.questsTransform.GetChild(0).GetComponent<QuestScript>().GetType().Name);
        Assert.Contains(player, Engine.inst.players);
        Assert.NotNull(player.cursors.neutral);
        Assert.NotNull(player.statusTextures.health);
    }

    // J5: F2, pick the Chimera, Buy (money down by its price, ship set; picking another before the counter has run
    // does not change it), Launch: spawned at the start position, set up (its cooler mounted), in Engine.activeShips
    // with its faction and power core, flown by the local player; the dialog closed, edge panning is on again. While
    // the ship flies, Buy takes no money.
    [Fact]
    public void BuyAndLaunchSpawnsASetUpShip()
    {
        var szenario = StartMain(1);
        Game.Run("key F2", "press option::Chimera", "press Buy", "press option::Wraith", "frames 400", "press Launch", "frames 2");

        var player = Player.local;
        Assert.Equal(szenario.startMoney - 20000, player.money);
        var ship = player.shipBehaviour;
        Assert.Equal("Chimera", ship.ship.name);
        Assert.Equal(szenario.startPosition, ship.transform.position);
        Assert.Same(ship.ship.weaponMounts[0], ship.mounts[0].components[0].Parent);
        Assert.Contains(ship, Engine.inst.activeShips);
        Assert.Same(Assets.playerFaction, ship.faction);
        Assert.Equal("Power Core", ship.powerCore.name.Replace("(Clone)", ""));
        Assert.Same(ship, player.GetComponent<PlayerShipController>().behaviour);
        Assert.Same(ship, PlayerShipUI.local.behaviour);
        Assert.Same(ship.transform, SmoothFollow.inst.target);
        Assert.False(RTSCamera.inst.disableMousePanning);

        Game.Run("key F2", "press Buy", "frames 2");
        Assert.Equal(szenario.startMoney - 20000, player.money);
    }

    // J5 check: with less money than the price the Buy button is off; pressing it buys nothing, so nothing launches.
    [Fact]
    public void TooLittleMoneyBuysNothing()
    {
        var szenario = StartMain(0);
        Game.Run("key F2", "press option::Chimera", "press Buy", "frames 400", "press Launch", "frames 2");

        Assert.False(ShipSelectionDialog.inst.buyButton.interactable);
        Assert.Equal(szenario.startMoney, Player.local.money);
        Assert.Null(Player.local.shipData);
        Assert.True(Player.local.ship == null);
    }

    // J6: forward thrust raises the forward speed up to the battle-mode limit (2% of the ship's top speed) and
    // moves the ship; Shift lifts the limit, and letting go of Shift (no longer thrusting) restores it; letting go,
    // the inertia compensator brakes it to a stop.
    [Fact]
    public void ThrustMovesTheShipUpToTheSpeedLimit()
    {
        StartMain(1);
        Player.local.SpawnAs(Assets.ships[0]);
        var rb = Player.local.ship.GetComponent<Rigidbody>();
        var start = rb.transform.position;

        Game.Run("frames 5", "axis Vertical 1", "frames 20");
        Assert.True(rb.velocity.z > 1f);
        Game.Run("frames 150");
        Assert.InRange(rb.velocity.z, 30f, 33f);
        Assert.True(rb.transform.position.z > start.z + 20f);

        Input.PressKey(KeyCode.LeftShift);
        Game.Run("frames 50", "axis Vertical 0");
        Assert.True(rb.velocity.z > 40f);
        Input.ReleaseKey(KeyCode.LeftShift);
        Game.Run("frames 300", "axis Vertical 1", "frames 200");
        Assert.InRange(rb.velocity.z, 30f, 33f);

        Game.Run("axis Vertical 0", "frames 60");
        Assert.Equal(Vector3.zero, rb.velocity);
    }
}
