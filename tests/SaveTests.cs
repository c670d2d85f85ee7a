using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using VS;
using VS.Ships;
using VS.UI;
using VS.Universe;
using Xunit;

public class SaveTests
{
    // The main scene with Free Flight, as New Game starts it, past the host search; no enemies.
    static void StartMain()
    {
        Game.Start();
        Engine.szenario = Assets.szenarios[1];
        SceneManager.LoadScene("main");
        Host.Frames(60);
        Engine.inst.spawnerEnabled = false;
    }

    // A later run on the same data: the stand-in and the assets start over (RTSCamera.inst too, as in a new process),
    // the saves and engine.cfg stay.
    static void Restart(string dataPath)
    {
        Game.Start();
        RTSCamera.inst = null;
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
        PlayMenu.saveDir = Path.Combine(dataPath, "Saves") + Path.DirectorySeparatorChar;
        Game.DataPath = dataPath;
    }

    static string Mounts(ShipBehaviour s)
    {
        return string.Join(" | ", s.ship.weaponMounts.Cast<ComponentMount>().Concat(s.ship.mounts)
            .Select(m => m.name + ": " + string.Join(", ", m.children.Select(c => c.SerializedID))));
    }

    static string Stacks(ShipBehaviour s) { return string.Join(", ", s.inventory.items.Select(i => i.type.SerializedID + " x" + i.amount)); }

    // J20: quitting saves the equipped player under Saves/<name>/ and engine.cfg names that file; the next run's
    // Play menu row and Continue load it: money, faction, ship, mounts (the prefab's cooler once), inventory and the
    // place in the universe (the universe had moved) are back, and the Engine knows the last save.
    [Fact]
    public void QuitSavesAndContinueLoadsThePlayer()
    {
        StartMain();
        var player = Player.local;
        player.SpawnAs(Assets.ships[0]);
        Host.Frames(2);
        var ship = player.shipBehaviour;
        ship.AutoEquipItem(ShipComponent.CreateInstanceFrom(Assets.Component("Chaingun")));
        ship.AutoEquipItem(ShipComponent.CreateInstanceFrom(Assets.Component("Shield 1")));
        ship.inventory.AddItem(Assets.Component("Chaingun 120mm NATO"), 300);
        ship.inventory.AddItem(ShipComponent.CreateInstanceFrom(Assets.Component("FREEZER!")), 1);
        player.money = 12345;
        player.faction = Assets.enemyFaction;
        UniverseTranslator.inst.transform.position = new Vector3(0, 0, -1000);
        ship.transform.position = new Vector3(30, 0, 40);
        ship.transform.rotation = Quaternion.Euler(0, 90, 0);
        string mounts = Mounts(ship), stacks = Stacks(ship), data = Game.DataPath;
        string save = Path.Combine(Path.Combine(data, "Saves"), player.name);

        Host.Stop();
        save = Directory.GetFiles(save, "*.vss").Single();
        Assert.Equal("LastSavedGame=" + save, File.ReadAllLines(Path.Combine(data, "engine.cfg"))[0]);

        Restart(data);
        Game.Run("frames 5", "key Return", "frames 40", "press SaveGameListItem(Clone)", "press Continue", "frames 200");
        player = Player.local;
        ship = player.shipBehaviour;
        Assert.Equal(save, Engine.inst.lastSavedGame);
        Assert.Equal(12345, player.money);
        Assert.Same(Assets.enemyFaction, player.faction);
        Assert.Equal("Chimera", ship.ship.name);
        Assert.Equal(mounts, Mounts(ship));
        Assert.Equal(stacks, Stacks(ship));
        foreach (var c in ship.ship.weaponMounts[0].children.Concat(new[] { ship.inventory.items[1].type }))
            Assert.Same(c, Engine.inst.componentInstances.Get(c.id)); // instances of their own, as bought ones are
        Assert.True(Vector3.Distance(new Vector3(30, 0, 1040), ship.transform.position - UniverseTranslator.inst.transform.position) < 0.1f);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), ship.transform.rotation) < 0.1f);
    }

    // J20 check: a player saved without a ship (Write's single 0) loads with its money and no ship, finishes its
    // start, and can buy and launch one.
    [Fact]
    public void AShiplessSaveLoadsWithoutAShip()
    {
        StartMain();
        Player.local.money = 30000;
        string data = Game.DataPath;
        Host.Stop();

        Restart(data);
        PlayMenu.saveToLoad = Directory.GetFiles(Path.Combine(data, "Saves"), "*.vss", SearchOption.AllDirectories).Single();
        SceneManager.LoadScene("main");
        Host.Frames(60);
        Assert.Equal(30000, Player.local.money);
        Assert.True(Player.local.ship == null);
        Assert.Contains(Player.local, Engine.inst.players);

        Game.Run("key F2", "press option::Chimera", "press Buy", "frames 400", "press Launch", "frames 2");
        Assert.Equal(10000, Player.local.money);
        Assert.Equal("Chimera", Player.local.shipBehaviour.ship.name);
    }

    // J20 check: a save path with no file is reported (the player starts with nothing loaded); with no engine.cfg
    // yet, the Engine's start writes one.
    [Fact]
    public void AMissingSaveIsReported()
    {
        Game.Start();
        PlayMenu.saveToLoad = Path.Combine(Game.DataPath, "gone.vss");
        SceneManager.LoadScene("main");
        Host.Frames(60);

        Assert.True(Game.Logged("[Error] No save game at " + PlayMenu.saveToLoad));
        Assert.Equal("LastSavedGame=", File.ReadAllLines(Path.Combine(Game.DataPath, "engine.cfg"))[0]);
    }

    // A ship's place is written relative to the universe's origin and read back relative to it.
    [Fact]
    public void AShipsPlaceIsReadBackRelativeToTheUniverse()
    {
        var ship = Game.Launch().shipBehaviour;
        UniverseTranslator.inst.transform.position = new Vector3(0, 0, -1000);
        ship.transform.position = new Vector3(5, 0, -900);
        var stream = new MemoryStream();
        ship.Write(stream);
        stream.Position = 0;
        ship.transform.position = Vector3.zero;
        ship.Read(stream);
        Assert.Equal(new Vector3(5, 0, -900), ship.transform.position);
    }
}
