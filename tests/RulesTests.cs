using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.Networking;
using VS;
using VS.Assets;
using VS.Factions;
using VS.Metrics;
using VS.Networking;
using VS.Scripting;
using VS.Ships;
using VS.Universe;
using VS.Utility;
using VS.Utility.GameObjects;
using VS.Utility.String;
using VS.Weapons;
using Xunit;
using Result = VS.Scripting.VoidScriptEvaluator.ExecutionResult;

public class RulesTests
{
    const double HDS = 299792458.0 * 0.05, C = 299792458.0;

    static void Near(double expected, double actual)
    {
        Assert.True(Math.Abs(actual - expected) <= 1e-5 * Math.Abs(expected), "expected " + expected + ", got " + actual);
    }

    // ---- J25 units: one raw unit is 10 m, 10 kg, 10 m/s ----

    // J25: the HUD shows the speed in the chosen unit, from 1000 raw units on as a percentage of HDS, and a contact's
    // distance in km.
    [Fact]
    public void HudShowsSpeedsAndSensorDistancesInUnits()
    {
        var player = Game.Launch();
        var ui = PlayerShipUI.local;
        var rb = player.ship.GetComponent<Rigidbody>();
        ui.speedUnit = SpeedUnit.KilometresPerHour;
        rb.velocity = new Vector3(0, 0, 50);
        ui.ForceUpdate();
        Assert.Equal("1800.0 km/h", ui.speedText.text);
        rb.velocity = new Vector3(0, 0, (float)(HDS / 10 / 100));
        ui.ForceUpdate();
        Assert.Equal("1.00% HDS", ui.speedText.text);
        Near(1.0, VS.VSMath.Math.MetresToLightYear(9.4607304725808e15f));

        rb.velocity = Vector3.zero;
        var enemy = Engine.inst.spawner.SpawnEnemyEntryAtPosition(Assets.ships[1], player.ship.transform.position + new Vector3(0, 0, 1500), Quaternion.identity, false);
        Game.Run("frames 1");
        ui.sensor.targets.Add(new VS.Sensor.SensorBehaviour.Target(enemy.transform, true));
        ui.ForceUpdate(); // the first pass adds the row, the next one writes its distance
        ui.ForceUpdate();
        Assert.Contains("15km", ui.sensorContent.GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text));
    }

    [Theory]
    [InlineData(DistanceUnit.Meter, "m", 10.0)]
    [InlineData(DistanceUnit.VSMeter, "?", 1.0)]
    [InlineData(DistanceUnit.Kilometer, "km", 10 / 1e3)]
    [InlineData(DistanceUnit.Astronomical, "au", 10 / 1.495978707e11)]
    [InlineData(DistanceUnit.Lightyear, "ly", 10 / 9.4607304725808e15)]
    [InlineData(DistanceUnit.Parsec, "pc", 10 / 3.0856775814913673e16)]
    [InlineData((DistanceUnit)99, null, 0.0)]
    public void DistanceUnits(DistanceUnit unit, string text, double perRawUnit)
    {
        var c = Distance.GetDistanceUnitConversion(unit);
        Assert.Equal(text, c.symbol);
        Near(perRawUnit, c.modFromVSDist);
    }

    [Theory]
    [InlineData(MassUnit.Gram, "g", 1e4)]
    [InlineData(MassUnit.Kilogram, "kg", 10.0)]
    [InlineData(MassUnit.VSGram, "?", 1.0)]
    [InlineData(MassUnit.Tonne, "t", 10 / 1e3)]
    [InlineData(MassUnit.Megatonne, "mt", 10 / 1e9)]
    [InlineData(MassUnit.Gigatonne, "gt", 10 / 1e12)]
    [InlineData(MassUnit.Solar, "M\u2609", 10 / 1.98892e30)]
    [InlineData((MassUnit)99, null, 0.0)]
    public void MassUnits(MassUnit unit, string text, double perRawUnit)
    {
        var c = Mass.GetMassUnitConversion(unit);
        Assert.Equal(text, c.symbol);
        Near(perRawUnit, c.modFromVSMass);
    }

    [Theory]
    [InlineData(SpeedUnit.MetresPerSecond, "m/s", 10.0)]
    [InlineData(SpeedUnit.MilesPerHour, "mph", 10 * 3600 / 1609.344)]
    [InlineData(SpeedUnit.KilometresPerHour, "km/h", 10 * 3.6)]
    [InlineData(SpeedUnit.KilometresPerSecond, "km/s", 10 / 1e3)]
    [InlineData(SpeedUnit.HyperdriveSpeed, "%HDS", 100 * 10 / HDS)]
    [InlineData(SpeedUnit.Lightspeed, "%LS", 100 * 10 / C)]
    [InlineData((SpeedUnit)99, null, 0.0)]
    public void SpeedUnits(SpeedUnit unit, string text, double perRawUnit)
    {
        var c = Velocity.GetSpeedUnitConversion(unit);
        Assert.Equal(text, c.symbol);
        Near(perRawUnit, c.modFromMetresPerSecond);
    }

    // The smart conversions pick the unit by the raw value's size; the thresholds are exclusive.
    [Theory]
    [InlineData("distance", 200f, "m")]
    [InlineData("distance", 201f, "km")]
    [InlineData("distance", 2e8f, "au")]
    [InlineData("distance", 2e14f, "ly")]
    [InlineData("distance", 1e17f, "pc")]
    [InlineData("mass", 1f, "g")]
    [InlineData("mass", 5f, "kg")]
    [InlineData("mass", 2e4f, "t")]
    [InlineData("mass", 2e7f, "mt")]
    [InlineData("speed", 100f, "m/s")]
    [InlineData("speed", 300f, "km/s")]
    [InlineData("speed", 2e4f, "%HDS")]
    [InlineData("speed", 2e6f, "%LS")]
    public void SmartConversionsPickTheUnitBySize(string family, float raw, string text)
    {
        string got = family == "distance" ? Distance.GetDistanceSmartConversion(raw).symbol
            : family == "mass" ? Mass.GetMassSmartConversion(raw).symbol : Velocity.GetVelocitySmartConversion(raw).symbol;
        Assert.Equal(text, got);
    }

    // ---- J26 assets, factions, registries ----

    // J26: the launched ship takes its faction from the registry by full name and is hostile to the pirates, carries the
    // reference to its player, and its components are found in Engine's registry by serialized id.
    [Fact]
    public void LaunchedShipUsesRegistriesAndFactions()
    {
        var player = Game.Launch();
        Assert.Same(Assets.playerFaction, player.shipBehaviour.faction);
        Assert.True(player.shipBehaviour.faction.isHostileTowards(Assets.enemyFaction));
        Assert.Same(player, PlayerReference.GetFor(player.ship));
        var gun = Assets.Component("Chaingun");
        Assert.Same(gun, ShipComponent.GetByID(gun.SerializedID));
    }

    // The example's assets are registered as "Type:name" and found by full name, by name and by type (whole parts only).
    [Fact]
    public void RegistryLookupsMatchWholeKeyParts()
    {
        Game.Start();
        Assert.Same(Assets.playerFaction, DictionarizedScriptableObject.GetByFullName("Faction:Council"));
        Assert.Equal("Faction:Pirates", Assets.enemyFaction.GetFullName());
        Assert.Same(Assets.ships[1], DictionarizedScriptableObject.GetByName("Wraith"));
        Assert.Same(Assets.Component("Left Gun Mount"), DictionarizedScriptableObject.GetByFullName("WeaponMount:Left Gun Mount"));
        Assert.Equal(new[] { "Chaingun", "Rocket Pod" }, DictionarizedScriptableObject.GetByType(typeof(Weapon)).Select(w => w.name).OrderBy(n => n));
        Assert.All(DictionarizedScriptableObject.GetByType(typeof(VS.Shields.Shield)), s => Assert.IsType<VS.Shields.Shield>(s));
        Assert.Null(DictionarizedScriptableObject.GetByName("Pod"));
        Assert.Null(DictionarizedScriptableObject.GetByFullName("Faction:Nobody"));
        Assert.True(Assets.playerFaction.isHostileTowards(Assets.enemyFaction));
        Assert.True(Assets.enemyFaction.isFriendlyTowards(Assets.enemyFaction));

        // The first asset under a key keeps it: a second "Council" is not stored and Get returns the first.
        var twin = Faction("Council");
        Assert.Same(Assets.playerFaction, DictionarizedScriptableObject.Get(twin));
        Assert.Same(Assets.playerFaction, DictionarizedScriptableObject.GetByFullName("Faction:Council"));

        // With no asset enabled yet there is no registry and lookups throw.
        DictionarizedScriptableObject.dictionary = null;
        Assert.Throws<NullReferenceException>(() => DictionarizedScriptableObject.GetByName("Council"));
    }

    static Faction Faction(string name)
    {
        var f = (Faction)Activator.CreateInstance(typeof(Faction), true);
        f.name = name;
        Loop.Send(f, "OnEnable");
        return f;
    }

    // Above 0.5 friendly, below -0.5 hostile, the band between (bounds included) neutral.
    [Theory]
    [InlineData(0.6f, true, false, false)]
    [InlineData(0.5f, false, true, false)]
    [InlineData(-0.5f, false, true, false)]
    [InlineData(-0.6f, false, false, true)]
    public void FactionRelationsFollowAffection(float affection, bool friendly, bool neutral, bool hostile)
    {
        Game.Start();
        var a = Faction("A");
        var b = Faction("B");
        a.affection = Enumerable.Repeat(0f, b.GetID() + 1).ToList();
        a.affection[b.GetID()] = affection;
        Assert.Equal(new[] { friendly, neutral, hostile }, new[] { a.isFriendlyTowards(b), a.isNeutralTowards(b), a.isHostileTowards(b) });

        // A faction beyond the affection list or none at all counts as hostile; friendly and neutral throw for it.
        b.SetID(a.affection.Count);
        Assert.True(a.isHostileTowards(b));
        Assert.Throws<ArgumentOutOfRangeException>(() => a.isFriendlyTowards(b));
        Assert.True(a.isHostileTowards(null));
        Assert.True(Game.Logged("Trying to get affection for NULL faction!"));
    }

    // A faction keeps its serialized id whatever the order factions are enabled in, so affection lists read its entry.
    [Fact]
    public void AFactionKeepsItsIdWhateverTheLoadOrder()
    {
        Game.Start();
        var patrol = (Faction)Activator.CreateInstance(typeof(Faction), true);
        patrol.name = "Patrol";
        patrol.SetID(Assets.playerFaction.GetID());
        Loop.Send(patrol, "OnEnable");
        Assert.True(Assets.playerFaction.isFriendlyTowards(patrol));
        Assert.True(Assets.enemyFaction.isHostileTowards(patrol));
    }

    // Engine's component registries: keys and values stay paired through add, find and remove.
    [Fact]
    public void ComponentDictionaryAddsFindsAndRemoves()
    {
        Game.Start();
        ShipComponent gun = Assets.Component("Chaingun"), ammo = Assets.Component("Chaingun 120mm NATO");
        var d = new Engine.ComponentAssetDictionary();
        d.Add("gun", gun);
        d.Add("ammo", ammo);
        d.Add("none", null);
        d.Add(null, gun);
        Assert.Equal(new[] { "gun", "ammo" }, d.keys);
        Assert.Same(gun, d.Get("gun"));
        Assert.Equal("ammo", d.GetByValue(ammo));
        Assert.Same(ammo, d.GetByComponentName("Chaingun 120mm NATO"));
        Assert.Throws<Exception>(() => d.Add("gun", ammo));

        d.Remove("gun");
        d.Remove("missing");
        Assert.Null(d.Get("gun"));
        Assert.Null(d.GetByValue(gun));
        d.Remove(ammo);
        Assert.Empty(d.keys);
        Assert.Empty(d.values);

        // Instances get ids counting up from 0; a removed one's id is not handed out again.
        var instances = new Engine.ComponentInstancesDictionary();
        instances.Add(gun);
        instances.Add(ammo);
        Assert.Equal(new uint[] { 0, 1 }, instances.keys);
        Assert.Same(ammo, instances.Get(1));
        instances.Remove(gun);
        instances.Add(Assets.Component("Cooler Mk1"));
        Assert.Equal(new uint[] { 1, 2 }, instances.keys);
    }

    // Create<T> makes a component of the type and runs its Init with the ship and parent.
    [Fact]
    public void CreateMakesAComponentInitialisedWithItsParent()
    {
        Game.Start();
        var mount = Assets.Component("Left Gun Mount");
        var gun = ShipComponent.Create<Weapon>(null, mount);
        Assert.IsType<Weapon>(gun);
        Assert.Same(mount, gun.Parent);
    }

    // The whitelist of the example's gun mounts takes guns and missile launchers by type and classification; it equals
    // another entry of its type whose classifications it holds.
    [Fact]
    public void WhitelistAndTypeReferenceMatchByResolvedType()
    {
        Game.Start();
        var weapons = new ComponentTypeWhiteList(Assets.Component("Chaingun")) { allowedClassifications = { (int)WeaponClass.Missile } };
        Assert.True(weapons.Equals(Assets.Component("Chaingun")));
        Assert.True(weapons.Equals(Assets.Component("Rocket Pod")));
        Assert.False(weapons.Equals(Assets.Component("Cooler Mk1")));
        Assert.False(weapons.Equals((ShipComponent)null));
        Assert.True(weapons.Equals((object)new ComponentTypeWhiteList(Assets.Component("Rocket Pod"))));

        var byName = new SerializedTypeReference { typeName = "VS.Weapons.Weapon" };
        var byType = SerializedTypeReference.FromType(typeof(Weapon));
        Assert.Same(typeof(Weapon), byName.Type);
        Assert.True(byName.Equals((object)byType));
        Assert.Equal(byType.GetHashCode(), byName.GetHashCode());
        var unknown = new SerializedTypeReference { typeName = "VS.NoSuchType" };
        Assert.Null(unknown.Type);
        Assert.Equal(0, unknown.GetHashCode());
        Assert.False(unknown.Equals(byType));
        Assert.Throws<NullReferenceException>(() => SerializedTypeReference.FromType(null));
    }

    // Layers are set depth first; DestroyAllWith takes matching children but never the root; ClearChildren of a
    // Transform waits for the frame end, of a RectTransform empties at once. PlayerReference finds the player or null.
    [Fact]
    public void HierarchyHelpersWalkDepthFirst()
    {
        Game.Start();
        var root = Build.Obj("Afterburner root", null);
        var a = Build.Obj("A", root.transform);
        Build.Obj("Afterburner 1", a.transform);
        Build.Obj("Afterburner 2", root.transform);
        root.SetLayerDownwards(5);
        Assert.All(root.GetComponentsInChildren<Transform>(), t => Assert.Equal(5, t.gameObject.layer));
        var seen = new List<string>();
        root.SetLayerDownwards(7, (go, layer) => seen.Add(go.name + layer));
        Assert.Equal(new[] { "Afterburner root7", "A7", "Afterburner 17", "Afterburner 27" }, seen);

        root.DestroyAllWith(go => go.name.StartsWith("Afterburner"));
        Game.Run("frames 1");
        Assert.True(root != null);
        Assert.Equal(new[] { "Afterburner root", "A" }, root.GetComponentsInChildren<Transform>().Select(t => t.name));

        root.transform.ClearChildren();
        Assert.Equal(1, root.transform.childCount);
        Game.Run("frames 1");
        Assert.Equal(0, root.transform.childCount);
        var list = (RectTransform)Build.UI("List", null).transform;
        Build.UI("Row 1", list);
        Build.UI("Row 2", list);
        list.ClearChildren();
        Assert.Equal(0, list.childCount);

        var player = root.AddComponent<Player>();
        Assert.Null(PlayerReference.GetFor(a));
        PlayerReference.AddTo(list.gameObject, player);
        Assert.Same(player, PlayerReference.GetFor(list.gameObject));
    }

    // ---- J27 strings and VoidScript statements ----

    // J27: Engine.Awake builds the operator table; a statement is checked against it.
    [Fact]
    public void EngineBuildsOperatorsAndStatementsAreChecked()
    {
        Game.Start();
        VoidScriptDefinition.operators = null;
        Build.Obj("Engine", null).AddComponent<Engine>();
        Assert.Equal(new[] { "=", "->", "+", "=+", "-", "=-", "*", "=*", "/", "=/", "^", "=^" }, VoidScriptDefinition.operators);
        var evaluator = new VoidScript("").Evaluator;
        Assert.Equal(Result.GOOD, evaluator.EvaluateStatement("speed = speed * 2 + boost"));
        Assert.Equal(Result.INVALID_LEFT_SIDE_ASSIGNMENT, evaluator.EvaluateStatement("speed * 2 = boost"));
    }

    [Theory]
    [InlineData("a = b", Result.GOOD)]
    [InlineData("a=-b^2", Result.GOOD)]
    [InlineData("a = b = c", Result.GOOD)]
    [InlineData("print(a)", Result.GOOD)]
    [InlineData("y = f(a))", Result.EXPECTING_PARAMETERLIST_IDENTIFIER)]
    [InlineData("a = b)c(", Result.UNEXPECTED_PARAMETERLIST_END)]
    [InlineData("a+b=c", Result.INVALID_LEFT_SIDE_ASSIGNMENT)]
    [InlineData("ship->speed = 3", Result.INVALID_LEFT_SIDE_ASSIGNMENT)]
    [InlineData("a *= b", Result.INVALID_LEFT_SIDE_ASSIGNMENT)]
    public void StatementsReportInvalidAssignments(string statement, Result expected)
    {
        VoidScriptDefinition.operators = null;
        var script = new VoidScript(statement);
        Assert.Equal(expected, script.Evaluator.EvaluateStatement(script.Code));
        Assert.Equal(12, script.Operators().Length);
    }

    [Fact]
    public void StringUtilsFindAndCountOccurrences()
    {
        Assert.Equal(1, "a-b+c".IndexOfAny(new[] { "+", "-" }));
        Assert.Equal(-1, "abc".IndexOfAny(new[] { "+" }));
        Assert.Equal(new[] { 0, 2 }, "aaaa".GetOccurencesOf("aa"));
        Assert.Equal(Enumerable.Repeat(0, 10), "abc".GetOccurencesOf(""));
        Assert.Equal(new[] { 1, 3 }, "a,b,c".GetOccurencesOf(','));
        Assert.Equal(new[] { 1, 3 }, "a+b*c".GetOccurencesOfAll(new[] { '+', '*' }));
        Assert.Equal(new[] { 1, 3 }, "a+b-c".GetOccurencesOfAll(new[] { "+", "-" }));
        Assert.Equal(new[] { 1, 3, 5 }, "a+b+c-d".GetOccurencesOfAll(new[] { "+", "-" }));

        var found = "a=b+c+d".GetOccurencesOfAllDictionarized(new[] { "=", "+", "-" });
        Assert.Equal(new[] { "=", "+" }, found.Keys);
        List<int> plus;
        Assert.True(found.TryGetValue('+', out plus));
        Assert.Equal(new[] { 3, 5 }, plus);
        Assert.False(found.TryGetValue('-', out plus));
        Assert.Throws<ArgumentException>(() => "a+b".GetOccurencesOfAllDictionarized(new[] { "+", "+" }));
    }

    // ---- J28 network payloads ----

    // J28: a purchase and a reparent sent through VSNetworkMessage reach the host's own client: the trade callback takes
    // the cost and puts the amount of ammo into the ship's inventory; the reparent callback moves the instance it names.
    [Fact]
    public void MessagesReachTheirHandlersWithTheirContent()
    {
        var player = Game.Launch();
        var ammo = Assets.Component("Chaingun 120mm NATO");
        int money = player.money;
        uint before = player.shipBehaviour.inventory.GetAmount(ammo);
        new PurchuaseItemMessage(null, false) { componentIDs = new[] { ammo.SerializedID }, amount = new uint[] { 200 }, cost = 500, target = player.ship }
            .SendToAll(NetworkMessages.PurchuaseItemMessage);
        Assert.Equal(money - 500, player.money);
        Assert.Equal(before + 200, player.shipBehaviour.inventory.GetAmount(ammo));

        var ship = player.shipBehaviour.ship;
        ShipComponent cooler = ship.weaponMounts[0].children[0], utility = ship.mounts[1];
        new ReparentMessage { componentInstanceID = cooler.id, newParentInstanceID = utility.id }.SendToAll(NetworkMessages.ReparentMessage);
        Assert.Same(utility, cooler.Parent);
        Assert.Contains(cooler, utility.children);
        Assert.DoesNotContain(cooler, ship.weaponMounts[0].children);
    }

    // Joining: a broadcast heard before the host search ends gives the manager the host's address and the client
    // connects there; no host answers on this machine, so the manager becomes the host and later broadcasts are ignored.
    [Fact]
    public void JoiningConnectsToTheBroadcastingHost()
    {
        Game.Start();
        Game.Run("frames 5", "key S", "key Return", "frames 40", "press Szenario", "press Item 1: Free Flight", "press Start");
        for (int i = 0; i < 300 && (VSNetworkManager.instance == null || VSNetworkManager.instance.client == null); i++) Game.Run("frames 1");
        var manager = VSNetworkManager.instance;
        Assert.False(NetworkServer.active);
        VSNetworkDiscovery.instance.OnReceivedBroadcast("192.168.0.7", "HELLO");
        Assert.Equal("192.168.0.7", manager.networkAddress);
        Assert.Equal("192.168.0.7", manager.client.connection.address);
        Assert.Contains(NetworkMessages.PurchuaseItemMessage, manager.client.handlers.Keys);

        Game.Run("frames 60");
        Assert.True(NetworkServer.active && manager.IsClientConnected());
        VSNetworkDiscovery.instance.OnReceivedBroadcast("10.0.0.9", "HELLO");
        Assert.Equal("192.168.0.7", manager.networkAddress);
    }

    // Arrays go as a ushort count and then the elements (uints packed); null goes as an empty array.
    [Fact]
    public void GeneratedCodeWritesAndReadsArrays()
    {
        var strings = new[] { "Chaingun", "", "Schild \u00fc" };
        var uints = new uint[] { 0, 240, 241, 2287, 2288, 67823, 67824, 16777215, 16777216, uint.MaxValue };
        var w = new NetworkWriter();
        Unity.GeneratedNetworkCode._WriteArrayString_None(w, strings);
        Unity.GeneratedNetworkCode._WriteArrayUInt32_None(w, uints);
        Unity.GeneratedNetworkCode._WriteArrayString_None(w, null);
        Unity.GeneratedNetworkCode._WriteArrayUInt32_None(w, null);
        var r = new NetworkReader(w.ToArray());
        Assert.Equal(strings, Unity.GeneratedNetworkCode._ReadArrayString_None(r));
        Assert.Equal(uints, Unity.GeneratedNetworkCode._ReadArrayUInt32_None(r));
        Assert.Empty(Unity.GeneratedNetworkCode._ReadArrayString_None(r));
        Assert.Empty(Unity.GeneratedNetworkCode._ReadArrayUInt32_None(r));
        Assert.Equal(r.Length, r.Position);
    }

    // ShipBehaviour: the initial state sends every SyncVar, later updates the dirty bits and the dirty ones only.
    [Fact]
    public void ShipStateReadsBackInWriteOrder()
    {
        Game.Start();
        var a = Build.Obj("A", null).AddComponent<ShipBehaviour>();
        var b = Build.Obj("B", null).AddComponent<ShipBehaviour>();
        a.armor = 80; a.temperature = 300; a.factionName = "Faction:Pirates"; a.powerCoreName = "core";
        var r = RoundTrip(a, b, true);
        Assert.Equal(new object[] { 80f, 300f, "Faction:Pirates", "core" }, new object[] { b.armor, b.temperature, b.factionName, b.powerCoreName });
        Assert.Equal(r.Length, r.Position);

        a.Networkarmor = 50;
        a.NetworkfactionName = "Faction:Council";
        r = RoundTrip(a, b, false);
        Assert.Equal(new object[] { 50f, 300f, "Faction:Council" }, new object[] { b.armor, b.temperature, b.factionName });
        Assert.Same(Assets.playerFaction, b.faction);
        Assert.Equal(r.Length, r.Position);

        a.ClearAllDirtyBits();
        var w = new NetworkWriter();
        Assert.False(a.OnSerialize(w, false));
        Assert.Equal(1, w.ToArray().Length);
    }

    static NetworkReader RoundTrip(NetworkBehaviour from, NetworkBehaviour to, bool initial)
    {
        var w = new NetworkWriter();
        from.OnSerialize(w, initial);
        var r = new NetworkReader(w.ToArray());
        to.OnDeserialize(r, initial);
        return r;
    }

    // MotorNetworkSyncer sends positions relative to the universe's origin: a remote copy takes the state, keeps its
    // place while the origin is away from zero, and the owner reads past the state so the stream stays in step.
    [Fact]
    public void MotorStateIsRelativeToTheUniverseOrigin()
    {
        Game.Start();
        var universe = Build.Obj("Universe", null).AddComponent<UniverseTranslator>();
        UniverseTranslator.inst = universe;
        universe.transform.position = new Vector3(100, 0, 0);
        MotorNetworkSyncer owner = Motor("Owner", new Vector3(105, 0, 0)), copy = Motor("Copy", new Vector3(0, 0, 0));
        owner.motor.rb.velocity = new Vector3(1, 2, 3);
        owner.GetComponent<NetworkIdentity>().hasAuthority = true;

        var r = RoundTrip(owner, copy, false);
        Assert.Equal(r.Length, r.Position);
        Assert.Equal(new Vector3(5, 0, 0), copy.syncedPosition);
        Assert.Equal(new Vector3(1, 2, 3), copy.syncedVelocity);
        for (int i = 0; i < 30; i++) Loop.Send(copy, "Update");
        Assert.True(Vector3.Distance(new Vector3(105, 0, 0), copy.transform.position) < 0.01f);
        Assert.True(Vector3.Distance(new Vector3(1, 2, 3), copy.motor.rb.velocity) < 0.01f);

        r = RoundTrip(copy, owner, false);
        Assert.Equal(r.Length, r.Position);

        // A copy that has not heard from the owner yet holds the place it starts at.
        var late = Motor("Late", new Vector3(110, 0, 0));
        Loop.Send(late, "Start");
        for (int i = 0; i < 30; i++) Loop.Send(late, "Update");
        Assert.True(Vector3.Distance(new Vector3(110, 0, 0), late.transform.position) < 0.01f);
    }

    static MotorNetworkSyncer Motor(string name, Vector3 position)
    {
        var go = Build.Obj(name, null, typeof(Rigidbody), typeof(NetworkIdentity));
        go.transform.position = position;
        var motor = go.AddComponent<ShipMotor>();
        motor.rb = go.GetComponent<Rigidbody>();
        var sync = go.AddComponent<MotorNetworkSyncer>();
        sync.motor = motor;
        return sync;
    }
}
