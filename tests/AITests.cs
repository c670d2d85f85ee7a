using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using VS;
using VS.AI.Ships;
using VS.Ships;
using Xunit;

public class AITests
{
    // Free Flight through the title menu (host mode, the spawner on and initialised), the Chimera launched at (0, 0, 500).
    static ShipBehaviour Launch()
    {
        Game.Start();
        Game.Run("frames 5", "key S", "key Return", "frames 40", "press Szenario", "press Item 1: Free Flight", "press Start", "frames 200");
        Player.local.SpawnAs(Assets.ships[0]);
        Game.Run("frames 5");
        return Player.local.shipBehaviour;
    }

    static List<GameObject> Pooled(Ship ship)
    {
        var pool = PoolingManager.GetPool(ship.shipPrefab).poolObject.transform;
        return Enumerable.Range(0, pool.childCount).Select(i => pool.GetChild(i).gameObject).ToList();
    }

    // ---- J11 enemies and AI ----

    // J11: Engine.FixedUpdate's roll spawns an enemy 800 to 2000 units from the flying player, taken from a pool, with
    // the enemy faction and an AI aimed at the player; it closes in and its fire hits the player's hull.
    [Fact]
    public void SpawnerRollSendsAPooledEnemyThatHuntsThePlayer()
    {
        var me = Launch();
        var pooled = Pooled(Assets.ships[0]).Concat(Pooled(Assets.ships[1])).ToList();
        Engine.inst.spawnFrequency = 10000f; // the roll always wins
        Game.Run("frames 1");
        Engine.inst.spawnerEnabled = false;

        var enemy = Engine.inst.activeShips.Last();
        Assert.Equal(2, Engine.inst.activeShips.Count);
        Assert.Contains(enemy.gameObject, pooled);
        Assert.InRange(Vector3.Distance(enemy.transform.position, me.transform.position), 800f, 2000f);
        Assert.Same(Assets.enemyFaction, enemy.faction);
        Assert.Same(me.transform, enemy.GetComponent<DefaultShipAIController>().targets[0].transform);
        for (int f = 0; f < 3000 && me.armor == me.ship.armor; f += 10) Game.Run("frames 10");
        Assert.True(me.armor < me.ship.armor);
    }

    // J11 check: the AI's search takes ships whose faction is hostile (affection below -0.5) and skips friendly ones;
    // facing sideways, it turns to the found target. A ship at the scene's root is found too.
    [Fact]
    public void AISearchTakesHostileShipsOnlyAndTurnsToThem()
    {
        var me = Launch();
        var spawner = Engine.inst.spawner;
        var hunter = spawner.SpawnEnemyEntryAtPosition(Assets.ships[1], me.transform.position + new Vector3(0, 0, 300), Quaternion.LookRotation(Vector3.right));
        spawner.SpawnEnemyEntryAtPosition(Assets.ships[0], me.transform.position + new Vector3(200, 0, 300), Quaternion.identity);
        var ai = hunter.GetComponent<DefaultShipAIController>();
        ai.targets.Clear();
        Game.Run("frames 5");
        Assert.Equal(new[] { me.transform }, ai.targets.Select(t => t.transform));

        Game.Run("frames 150");
        Assert.True(Vector3.Dot(hunter.transform.forward, (me.transform.position - hunter.transform.position).normalized) > 0.9f);

        me.transform.SetParent(null, true);
        ai.targets.Clear();
        Game.Run("frames 110");
        Assert.Equal(new[] { me.transform }, ai.targets.Select(t => t.transform));
    }

    // J11: the inertia compensator the AI brakes with (its target behind it) slows a drifting ship down.
    [Fact]
    public void InertiaCompensatorBrakesADriftingShip()
    {
        var me = Launch();
        var ship = Engine.inst.spawner.SpawnEnemyEntryAtPosition(Assets.ships[1], me.transform.position + new Vector3(0, 0, 300), Quaternion.identity, false);
        Game.Run("frames 60");
        var rb = ship.GetComponent<Rigidbody>();
        rb.velocity = new Vector3(5, 0, 20);
        for (int i = 0; i < 20; i++)
        {
            ship.GetComponent<ShipMotor>().InertiaCompensator();
            Host.Frames(1);
        }
        Assert.True(rb.velocity.magnitude < 19f);
    }

    // J11: a script (the tutorial's last page) spawns an entry at a point without AI; FlyTestAI flies it straight ahead.
    [Fact]
    public void ScriptSpawnsAtThePointAndFlyTestAIFliesAhead()
    {
        var me = Launch();
        var chimera = VS.Assets.DictionarizedScriptableObject.GetByFullName("Ship:Chimera") as Ship;
        var spot = me.transform.position + new Vector3(0, 0, 3);
        var enemy = Engine.inst.spawner.SpawnEnemyEntryAtPosition(chimera, spot, Quaternion.LookRotation(Vector3.right), false);
        Assert.Equal(spot, enemy.transform.position);
        Assert.Null(enemy.GetComponent<DefaultShipAIController>());

        enemy.gameObject.AddComponent<FlyTestAI>();
        Game.Run("frames 50");
        var moved = enemy.transform.position - spot;
        Assert.True(moved.x > 1f && Mathf.Abs(moved.y) < 0.1f && Mathf.Abs(moved.z) < 0.1f);
    }

    // J11: a killed enemy goes back to its pool (inactive, under the pool object) and the next spawn hands out that same
    // ship set up anew: full hull, its loadout's shield and weapons, one AI, the enemy faction, an active ship again.
    [Fact]
    public void AKilledEnemyGoesBackToItsPoolAndIsHandedOutAgain()
    {
        var me = Launch();
        var spawner = Engine.inst.spawner;
        var enemy = spawner.SpawnEnemyEntryAtPosition(Assets.ships[1], me.transform.position + new Vector3(0, 0, 300), Quaternion.identity);
        Game.Run("frames 5");
        Debug.history.Clear();
        enemy.Damage(me, null, null, 1000000000, true);
        Game.Run("frames 2");
        Assert.False(enemy.gameObject.activeSelf);
        Assert.Same(PoolingManager.GetPool(Assets.ships[1].shipPrefab).poolObject.transform, enemy.transform.parent);
        Assert.DoesNotContain(enemy, Engine.inst.activeShips);

        var again = spawner.SpawnEnemyEntryAtPosition(Assets.ships[1], me.transform.position + new Vector3(0, 0, 300), Quaternion.identity);
        Game.Run("frames 5");
        Assert.Same(enemy, again);
        Assert.Equal(enemy.ship.armor, enemy.armor);
        Assert.Single(enemy.GetComponents<DefaultShipAIController>());
        Assert.Single(enemy.GetComponents<VS.Shields.ShieldBehaviour>());
        Assert.All(enemy.ship.weaponMounts, m => Assert.Same(m, m.MountedWeapon.Parent));
        Assert.Same(Assets.enemyFaction, enemy.faction);
        Assert.Contains(enemy, Engine.inst.activeShips);
        Assert.DoesNotContain(Debug.history, l => l.StartsWith("[Error]") || l.StartsWith("[Warning]"));
    }

    // J11 check: a pool hands out each instance once, grows when used up and still hands one out, and hands a returned
    // instance out again.
    [Fact]
    public void PoolHandsOutGrowsAndReusesReturnedInstances()
    {
        Loop.Reset();
        new PoolingManager { poolStorage = new GameObject("Pools") };
        var prefab = GameObject.Asset("Drone");
        var pool = PoolingManager.CreatePool(prefab, 2);
        pool.Setup();
        var a = PoolingManager.Instantiate(prefab);
        var b = PoolingManager.Instantiate(prefab);
        var c = PoolingManager.Instantiate(prefab); // the pool grows by 2
        Assert.Equal(3, new[] { a, b, c }.Distinct().Count());
        Assert.True(c.activeSelf);
        Assert.Equal(4, pool.amount);
        Assert.Equal(4, pool.poolObject.transform.childCount);

        pool.Restore(a);
        Assert.Same(a, pool.GetAvailable());
        Assert.NotSame(a, pool.GetAvailable());
    }

    // J11 check: loadouts are picked in proportion to their weights; a zero weight is never picked.
    [Fact]
    public void LoadoutPickFollowsTheWeights()
    {
        var light = ScriptableObject.CreateInstance<ShipLoadout>();
        var heavy = ScriptableObject.CreateInstance<ShipLoadout>();
        var never = ScriptableObject.CreateInstance<ShipLoadout>();
        var list = new EnemySpawner.Entry.LoadoutList { items = new[] {
            new EnemySpawner.Entry.LoadoutList.Item { loadout = light, weighting = 1 },
            new EnemySpawner.Entry.LoadoutList.Item { loadout = never, weighting = 0 },
            new EnemySpawner.Entry.LoadoutList.Item { loadout = heavy, weighting = 3 } } };
        list.Initialize();
        var picks = Enumerable.Range(0, 4000).Select(i => list.GetRandomLoadout()).ToList();
        Assert.InRange(picks.Count(p => p == light), 850, 1150);
        Assert.DoesNotContain(never, picks);
    }

    // ---- J12 sensors and HUD ----

    static Transform Row(Transform ship)
    {
        return PlayerShipUI.local.sensorContent.Find(ship.GetInstanceID().ToString());
    }

    // J12: thrust shows the speed in m/s, Shift+V switches to mph; a ship 100 units off becomes a sensor row with its
    // name and distance; charging the hyperdrive shows its charge.
    [Fact]
    public void SpeedSensorContactAndHyperdriveChargeShowOnTheHud()
    {
        var me = Launch();
        var speed = PlayerShipUI.local.speedText;
        Game.Run("axis Vertical 1", "frames 100", "axis Vertical 0");
        Assert.InRange(float.Parse(speed.text.Replace(" m/s", "")), 250f, 330f);
        Input.PressKey(KeyCode.LeftShift);
        Game.Run("key V");
        Input.ReleaseKey(KeyCode.LeftShift);
        Assert.EndsWith(" mph", speed.text);

        var enemy = Engine.inst.spawner.SpawnEnemyEntryAtPosition(Assets.ships[1], me.transform.position + new Vector3(0, 0, 100), Quaternion.identity, false);
        Game.Run("frames 80");
        var row = Row(enemy.transform);
        Assert.Equal("Wraith(Clone)", row.Find("TextL").GetComponent<Text>().text);
        Assert.Matches("^[0-9]+m$", row.Find("TextR").GetComponent<Text>().text);

        Game.Run("button Hyperdrive", "frames 100");
        Assert.Matches("^Hyperdrive - 0[1-9][0-9]%$", GameObject.Find("HyperdriveText").GetComponent<Text>().text);
    }

    // J12 check: clicking a sensor row targets the contact: a target cursor in front, the target camera 2 units off it;
    // with the contact behind, an off-screen arrow instead of the cursor.
    [Fact]
    public void ClickingASensorRowTargetsTheContact()
    {
        var me = Launch();
        var enemy = Engine.inst.spawner.SpawnEnemyEntryAtPosition(Assets.ships[1], me.transform.position + new Vector3(0, 0, 100), Quaternion.identity, false);
        Game.Run("frames 80");
        Game.Run("press " + Row(enemy.transform).name, "frames 2");
        var target = PlayerShipUI.local.targets.Single();
        Assert.Same(enemy.transform, target.t);
        Assert.True(target.targetCursorImage.activeSelf);
        Assert.Equal(2f, Vector3.Distance(TargetCamera.inst.transform.position, enemy.transform.position), 3);

        // A second target added keeps each target's shield bar on its own shield (the first at half, the second down).
        var other = Engine.inst.spawner.SpawnEnemyEntryAtPosition(Assets.ships[1], me.transform.position + new Vector3(10, 0, 100), Quaternion.identity, false);
        enemy.GetComponent<VS.Shields.ShieldBehaviour>().currAmount = 150;
        PlayerShipUI.local.SetTarget(other.transform, false);
        Game.Run("frames 2");
        Assert.InRange(target.targetShieldsImage.fillAmount, 0.45f, 0.55f);
        Assert.Equal(0f, PlayerShipUI.local.targets[1].targetShieldsImage.fillAmount);

        enemy.transform.position = me.transform.position - new Vector3(0, 0, 100);
        Game.Run("frames 2");
        Assert.False(target.targetCursorImage.activeSelf);
        Assert.True(target.targetIndicatorOutOfScreen.gameObject.activeSelf);
    }

    // J12 check: a weapon row per mounted weapon: firing drains its reload bar, warms its heat bar and counts the ammo down.
    [Fact]
    public void WeaponRowShowsReloadHeatAndAmmo()
    {
        var me = Launch();
        var components = Engine.inst.componentDictionary;
        me.AutoEquipItem(ShipComponent.CreateInstanceFrom(components.GetByComponentName("Chaingun")));
        me.inventory.AddItem(components.GetByComponentName("Chaingun 120mm NATO"), 800);
        Game.Run("mouse 640 360", "frames 50"); // the chase camera settles, aiming ahead
        var row = PlayerShipUI.local.weaponTrackers.Single();
        Assert.Equal("Chaingun", row.transform.Find("TextL").GetComponent<Text>().text);
        Assert.Equal("800", row.ammo.text);

        Input.PressMouse(1);
        Game.Run("frames 2");
        Input.ReleaseMouse(1);
        Assert.Equal("799", row.ammo.text);
        Assert.True(row.timeout.anchorMax.x < 0.5f);
        Assert.True(row.heat.anchorMax.x > 0f);

        // Set up again for the ship (as the RTS camera's selection does), its one row takes the first place.
        PlayerShipUI.local.InitFor(me.gameObject);
        Game.Run("frames 1");
        var first = ((RectTransform)PlayerShipUI.local.weaponsItemPrefab.transform).anchoredPosition;
        Assert.Equal(first, ((RectTransform)PlayerShipUI.local.weaponTrackers.Last().transform).anchoredPosition);
    }

    // J12 check: the row of a contact that leaves the sensor range goes, and so does the row of a killed contact,
    // while the other contact keeps its own row (ship ids shift when a killed ship leaves Engine.activeShips).
    [Fact]
    public void RowsOfLostContactsAreRemoved()
    {
        var me = Launch();
        var spawner = Engine.inst.spawner;
        var a = spawner.SpawnEnemyEntryAtPosition(Assets.ships[0], me.transform.position + new Vector3(0, 0, 100), Quaternion.identity, false);
        var b = spawner.SpawnEnemyEntryAtPosition(Assets.ships[1], me.transform.position + new Vector3(0, 0, 200), Quaternion.identity, false);
        var c = spawner.SpawnEnemyEntryAtPosition(Assets.ships[0], me.transform.position + new Vector3(0, 0, 300), Quaternion.identity, false);
        Game.Run("frames 80");
        Assert.NotNull(Row(a.transform));

        a.transform.position += new Vector3(0, 0, 100000);
        b.Damage(me, null, null, 1000000000, true);
        Game.Run("frames 40");
        Assert.Null(Row(a.transform));
        Assert.Single(PlayerShipUI.local.sensorContent.GetComponentsInChildren<Button>().Where(r => r.gameObject.activeSelf));
        Assert.Equal("Chimera(Clone)", Row(c.transform).Find("TextL").GetComponent<Text>().text);
    }
}
