// The game's assets, as Unity's asset files would hold them: factions, ship components with their fixed ids, ships
// and their prefabs, projectiles, loadouts, spawner entries, the component shop, the context menus (the components'
// and the shop's) and the scenarios. Art and sound are blank placeholders.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using VS;
using VS.Assets;
using VS.Economy.Shops;
using VS.Factions;
using VS.Heat;
using VS.Networking;
using VS.Power;
using VS.Quests;
using VS.Sensor;
using VS.Shields;
using VS.Ships;
using VS.Thrusters;
using VS.UI;
using VS.UI.Windows;
using VS.Universe;
using VS.Utility;
using VS.Weapons;
using Make = Example.Build;

namespace Example
{
    /// <summary>
    /// Every field below is filled by Create, and before it runs they are null. A second call
    /// replaces them all, including a fresh component list.
    /// </summary>
    public static class Assets
    {
        public static FactionList factions;
        public static Faction playerFaction, enemyFaction;
        public static List<Ship> ships;
        public static List<ShipComponent> components;
        public static Engine.ComponentAssetDictionary componentDictionary; // the Engine's serialized component registry
        public static VS.Sensor.Sensor sensor;
        public static List<Szenario> szenarios;
        public static ShopData shop;
        public static ContextMenuData contextMenu, shopMenu;
        public static List<ShipLoadout> loadouts;
        public static List<EnemySpawner.Entry> spawnerEntries;

        /// <summary>
        /// Returns the first component whose asset name matches exactly, or null when none does,
        /// and throws if Create has not yet built the list. For example, Component("Cooler Mk1")
        /// gives the asset with serialized id 5.
        /// </summary>
        public static ShipComponent Component(string name) { return components.Find(c => c.name == name); }

        // Fills an Engine's component registry with every component asset under its serialized id.
        public static void Register(Engine engine)
        {
            // Keeps any dictionary the engine already has and adds only ids it lacks. Calling this
            // twice, or after the engine already holds some of these components, leaves one entry
            // per id. Create must have run first, since this reads the components list.
            if (engine.componentDictionary == null) engine.componentDictionary = new Engine.ComponentAssetDictionary();
            foreach (var c in components)
                if (engine.componentDictionary.Get(c.SerializedID) == null) engine.componentDictionary.Add(c.SerializedID, c);
        }

        /// <summary>
        /// The steps run in dependency order. The component menu comes before Comp, which hands it
        /// to every component. Cooler, chaingun and shield come before the mount whitelists that
        /// name them. The sensor comes before MakeShip, which reads it. The registry is filled only
        /// after the last Comp call, so a component made later would be missing from it.
        /// </summary>
        public static void Create()
        {
            // A fresh process: the registries the assets fill start empty.
            DictionarizedScriptableObject.dictionary = null;
            Faction.factions = null;
            components = new List<ShipComponent>();

            // Each affection list has one value per faction: 1 at the position of the faction's
            // own id (0 or 1) and -1 at the other's.
            playerFaction = Asset<Faction>("Council", f => { f.SetID(0); f.affection = new List<float> { 1f, -1f }; });
            enemyFaction = Asset<Faction>("Pirates", f => { f.SetID(1); f.affection = new List<float> { -1f, 1f }; });
            factions = Asset<FactionList>("Factions", l => l.factions = new[] { playerFaction, enemyFaction });

            // Both menus use this as the Info item's OnUp code. It reads the component of the
            // context menu that is currently open.
            const string info = "Debug.Log(\"Component: \" + VS.UI.ContextMenu.current.component.name);";
            contextMenu = Asset<ContextMenuData>("Component Menu", m =>
            {
                // A single row prefab, 160 by 24, whose ContextMenuItem colors its one Image
                // through a single color state. The shop menu reuses this same object.
                m.itemPrefab = Make.Prefab("ContextMenuItem", typeof(RectTransform));
                ((RectTransform)m.itemPrefab.transform).sizeDelta = new Vector2(160, 24);
                var button = m.itemPrefab.AddComponent<VS.UI.ContextMenuItem>();
                button.targetImages = new[] { m.itemPrefab.AddComponent<Image>() };
                button.colorState = new[] { new VSWindowButton.ColorState { up = Color.gray, highlighted = Color.white, pressed = new Color(0.3f, 0.3f, 0.3f), disabled = Color.clear } };
                Make.Text("Text", m.itemPrefab.transform, "");
                m.items = new List<ContextMenuData.ContextMenuItem>
                {
                    MenuItem("Info", info),
                    MenuItem("Equip", "var c = VS.UI.ContextMenu.current.component; var s = VS.Player.local.shipBehaviour;\n" +
                                      "s.inventory.RemoveChild(c); s.AutoEquipItem(c); Debug.Log(\"Equipped \" + c.name);"),
                    // Does not compile (a missing bracket): its error is reported when the menu is loaded. Kept last, as
                    // the compile of the items stops at the first error.
                    MenuItem("Broken", "Debug.Log(\"never\";"),
                };
            });
            // The shop's rows: Info only (a bought entry is equipped through Trade & equip).
            shopMenu = Asset<ContextMenuData>("Shop Menu", m =>
            {
                // The same GameObject as the component menu's row prefab, not a copy, so a change
                // to it shows in both menus.
                m.itemPrefab = contextMenu.itemPrefab;
                m.items = new List<ContextMenuData.ContextMenuItem> { MenuItem("Info", info) };
            });

            // Projectiles with their prefabs: a plain round and a hard (shootable, homing) rocket.
            var flash = Make.Prefab("Muzzle Flash", typeof(ParticleSystem));
            var impact = Make.Prefab("Impact", typeof(ParticleSystem));
            // The round keeps the default OmniDirection for its turn and does not track. The
            // rocket tracks and has 500 on each of its six turn values.
            var round = Asset<Projectile>("Chaingun Round", p => { p.speed = 400; p.maxDist = 2000; p.hitSize = 0.1f; p.prefabOnExit = flash; p.prefabOnHit = impact; p.turn = new OmniDirection(); });
            round.prefab = Make.Prefab("Chaingun Round", typeof(Rigidbody), typeof(ProjectileBehaviour), typeof(AudioSource));
            // The prefab's behaviour points back at the asset that owns the prefab, so every
            // instance can reach its projectile asset.
            round.prefab.GetComponent<ProjectileBehaviour>().projectile = round;
            round.prefab.GetComponent<Rigidbody>().useGravity = false;
            round.prefab.GetComponent<AudioSource>().clip = Make.Clip("Chaingun Shot", 0.2f);
            var rocket = Asset<Projectile>("Rocket", p => { p.speed = 250; p.maxDist = 3000; p.hitSize = 0.3f; p.tracks = true; p.prefabOnExit = flash; p.prefabOnHit = impact; p.turn = new OmniDirection(500, 500, 500, 500, 500, 500); });
            rocket.prefab = Make.Prefab("Rocket", typeof(Rigidbody), typeof(SphereCollider), typeof(HardProjectileBehaviour), typeof(HardProjectileCollision), typeof(AudioSource));
            // The hard projectile is wired by hand. Its behaviour gets the asset, its own collider
            // and its collision component, and the collision points back at the behaviour, so
            // either can reach the other.
            var hard = rocket.prefab.GetComponent<HardProjectileBehaviour>();
            hard.projectile = rocket;
            hard.acceleration = 200;
            hard.health = 50;
            var rocketCollider = rocket.prefab.GetComponent<SphereCollider>();
            rocketCollider.radius = 0.3f;
            hard.collider = rocketCollider;
            hard.collision = rocket.prefab.GetComponent<HardProjectileCollision>();
            hard.collision.behaviour = hard;
            rocket.prefab.GetComponent<Rigidbody>().useGravity = false;
            rocket.prefab.GetComponent<AudioSource>().clip = Make.Clip("Rocket Launch", 0.5f);

            // The components, each under its fixed serialized id.
            var ammo = Comp<Ammo>(2, "Chaingun 120mm NATO", a => { a.mass = 0.05f; a.maxStackSize = 1000; });
            // Eight shots at 5 power and 15 heat each come to 40 power and 120 heat.
            var chaingun = Comp<Weapon>(1, "Chaingun", w => { w.classification = WeaponClass.Gun; w.projectile = round; w.rateOfFire = 8; w.level = 1; w.damage = 20; w.spread = 2; w.ammoUsed = new List<Ammo> { ammo }; w.powerConsumptionPerShot = 5; w.heatGenerationPerShot = 15; w.mass = 20; });
            var rocketPod = Comp<Weapon>(3, "Rocket Pod", w => { w.classification = WeaponClass.Missile; w.projectile = rocket; w.rateOfFire = 1; w.level = 2; w.damage = 120; w.spread = 0; w.powerConsumptionPerShot = 40; w.heatGenerationPerShot = 60; w.mass = 35; });
            // FREEZER! cools at three times the rate of Cooler Mk1 (60 against 20) and weighs 15
            // against 8.
            var freezer = Comp<Cooler>(4, "FREEZER!", c => { c.rate = 60; c.powerEffeciency = 5; c.mass = 15; });
            var cooler = Comp<Cooler>(5, "Cooler Mk1", c => { c.rate = 20; c.powerEffeciency = 4; c.mass = 8; });
            var shieldPrefab = Make.Prefab("Shield Bubble", typeof(SphereCollider), typeof(MeshRenderer));
            // The bubble goes on the layer named Shield. Its collider radius of 3 equals the
            // Shield's maxSize.
            shieldPrefab.layer = LayerMask.NameToLayer("Shield");
            shieldPrefab.GetComponent<SphereCollider>().radius = 3f;
            var shieldMaterial = new Material((Shader)null) { name = "Shield" };
            shieldMaterial.SetFloat("_alpha", 0.6f);
            shieldPrefab.GetComponent<MeshRenderer>().material = shieldMaterial;
            var shield = Comp<Shield>(6, "Shield 1", s => { s.amount = 300; s.regen = 15; s.repairTimeout = 5; s.repairStartAmount = 0.1f; s.energyDrain = 2; s.maxSize = 3; s.shieldPrefab = shieldPrefab; s.mass = 25; });
            var core = Comp<PowerCore>(7, "Power Core", p => { p.amount = 1000; p.regen = 100; p.criticalMinHeat = 800; p.criticalMaxHeat = 1500; p.heatGeneration = 5; p.mass = 40; });
            // Weapon mounts take guns and missile launchers (mounted) and coolers.
            Func<ComponentTypeWhiteList> weapons = () => new ComponentTypeWhiteList(chaingun) { allowedClassifications = { (int)WeaponClass.Missile } };
            // Both gun mounts come from this one recipe and differ only in name and id (8 and 9).
            // Their whitelists go into non-public fields through Whitelist.
            Func<string, int, WeaponMount> gunMount = (name, id) => Comp<WeaponMount>(id, name, m =>
            {
                Whitelist(m, "allowedComponentTypes", weapons(), new ComponentTypeWhiteList(cooler));
                Whitelist(m, "mountedComponentTypes", weapons());
            });
            var leftMount = gunMount("Left Gun Mount", 8);
            var rightMount = gunMount("Right Gun Mount", 9);
            // The shield and utility mounts each allow and mount exactly one type: the shield's
            // and Cooler Mk1's, respectively.
            var shieldMount = Comp<ShieldMount>(10, "Shield Mount", m =>
            {
                Whitelist(m, "allowedComponentTypes", new ComponentTypeWhiteList(shield));
                Whitelist(m, "mountedComponentTypes", new ComponentTypeWhiteList(shield));
            });
            var utilityMount = Comp<ComponentMount>(11, "Utility Mount", m =>
            {
                Whitelist(m, "allowedComponentTypes", new ComponentTypeWhiteList(cooler));
                Whitelist(m, "mountedComponentTypes", new ComponentTypeWhiteList(cooler));
            });
            var cargo = Comp<Inventory>(12, "Cargo Container", i => i.mass = 5);
            // The sensor is made with Asset, not Comp, so it gets no serialized id and is absent
            // from components and both registries. It must exist before MakeShip, which hands it
            // to each ship prefab.
            sensor = Asset<VS.Sensor.Sensor>("Sensor Array", s => s.range = 5000);

            componentDictionary = new Engine.ComponentAssetDictionary();
            // This runs only after the last Comp call above. Each component enters under its
            // serialized id; Chaingun, for example, goes under the string made from id 1.
            foreach (var c in components) componentDictionary.Add(c.SerializedID, c);

            // The ships with their prefabs.
            var explosion = Make.Prefab("Explosion", typeof(ParticleSystem), typeof(Light), typeof(ParticleLightFader));
            // MakeShip copies this list, so the two ships hold separate lists that name the same
            // two mount assets.
            var mounts = new List<ComponentMount> { shieldMount, utilityMount };
            // The Chimera starts with Cooler Mk1 mounted in its first weapon spot. The Wraith
            // passes null and starts with both spots empty.
            var chimera = MakeShip("Chimera", 20000, ShipClass.FIGHTER_BOMBER_HYBRID, Manufacturer.Council, 1000, 100, 4000, 1500, new[] { leftMount, rightMount }, mounts, explosion, cargo, core, cooler);
            var wraith = MakeShip("Wraith", 35000, ShipClass.HEAVY_FIGHTER, Manufacturer.DracDor, 1500, 150, 3500, 1200, new[] { leftMount, rightMount }, mounts, explosion, cargo, core, null);
            ships = new List<Ship> { chimera, wraith };

            // Enemy loadouts and the spawner's weighted entries.
            var light = Asset<ShipLoadout>("Raider Light", l => { l.equipped = new List<ShipComponent> { chaingun }; l.inventory = new List<ItemStack> { new ItemStack(ammo, 500) }; });
            var heavy = Asset<ShipLoadout>("Raider Heavy", l => { l.equipped = new List<ShipComponent> { chaingun, rocketPod, shield, freezer }; l.inventory = new List<ItemStack> { new ItemStack(ammo, 800) }; });
            loadouts = new List<ShipLoadout> { light, heavy };
            // The Chimera entry has weight 3 and the Wraith entry 1. Within the Chimera entry the
            // light loadout is weighted 3 to the heavy one's 1, while the Wraith entry offers only
            // the heavy loadout.
            spawnerEntries = new List<EnemySpawner.Entry>
            {
                Entry(chimera, 3, Weighted(light, 3), Weighted(heavy, 1)),
                Entry(wraith, 1, Weighted(heavy, 1)),
            };

            // The component shop: the chaingun is never sold out.
            shop = Asset<ShopData>("Component Shop", s =>
            {
                s.entries = new ShopData.EntryList();
                // The items array of EntryList is non-public, so it is replaced through
                // reflection. If the field name stops matching, GetField returns null and SetValue
                // throws.
                typeof(ShopData.EntryList).GetField("items", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(s.entries, new[]
                {
                    Sale(chaingun, 2000, 1, int.MaxValue),
                    Sale(ammo, 500, 200, 50),
                    Sale(rocketPod, 5000, 1, 3),
                    Sale(shield, 4000, 1, 5),
                    Sale(freezer, 1500, 1, 10),
                });
            });

            // The scenarios: the tutorial (its quest runs QS_Tutorial) and a free flight with more money.
            var tutorial = Asset<Quest>("Tutorial", q => { q.title = "Training"; q.questScriptFileName = "QS_Tutorial"; });
            szenarios = new List<Szenario>
            {
                Asset<Szenario>("Tutorial", s => { s.name = "Tutorial"; s.playerShip = chimera; s.startMoney = 5000; s.startPosition = Vector3.zero; s.startQuests = new[] { tutorial }; }),
                Asset<Szenario>("Free Flight", s => { s.name = "Free Flight"; s.playerShip = chimera; s.startMoney = 100000; s.startPosition = new Vector3(0, 0, 500); s.startQuests = new Quest[0]; }),
            };
        }

        // Made as Unity loads an asset: constructed, its serialized fields and name set, then OnEnable.
        static T Asset<T>(string name, Action<T> set) where T : ScriptableObject
        {
            // Passing true allows a non-public parameterless constructor to be used.
            var a = (T)Activator.CreateInstance(typeof(T), true);
            a.name = name;
            // Defaults are filled first so the caller's values override them. OnEnable is sent
            // last, so it sees the finished asset.
            Serialization.FillDefaults(a, 0);
            set(a);
            Loop.Send(a, "OnEnable");
            return a;
        }

        /// <summary>
        /// Read once, when the class is first used. Comp writes through it because serializedID is
        /// only reachable as a non-public field.
        /// </summary>
        static readonly FieldInfo serializedID = typeof(DictionarizedSerializedScriptableObject).GetField("serializedID", BindingFlags.Instance | BindingFlags.NonPublic);

        static T Comp<T>(int id, string name, Action<T> set) where T : ShipComponent
        {
            var c = Asset<T>(name, x =>
            {
                // The id is built from the number alone: id 7 gives
                // "00000007-0000-0000-0000-000000000000", so distinct numbers give distinct ids.
                // The id, icon and menu are set before the caller's action, which can override
                // them.
                serializedID.SetValue(x, new Guid(id, 0, 0, new byte[8]).ToString());
                x.icon = Make.Sprite();
                x.contextMenu = contextMenu;
                set(x);
            });
            // The component is added only after OnEnable has run, so the list holds finished
            // components in creation order.
            components.Add(c);
            return c;
        }

        static void Whitelist(ComponentMount m, string field, params ComponentTypeWhiteList[] types)
        {
            // The params array is copied into a new list, so each mount holds its own. A name that
            // does not match a non-public instance field of ComponentMount makes GetField return
            // null and SetValue throw.
            typeof(ComponentMount).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(m, new List<ComponentTypeWhiteList>(types));
        }

        static ContextMenuData.ContextMenuItem MenuItem(string text, string onUp)
        {
            // Only a handler with code closes the menu when clicked. For Info, OnUp runs the code
            // and closes the menu, while the six empty handlers do neither.
            Func<string, ContextMenuData.ContextMenuItem.VoidScriptRuntimeExecutable> run = code =>
                new ContextMenuData.ContextMenuItem.VoidScriptRuntimeExecutable { code = code, closesWhenClicked = code != "" };
            return new ContextMenuData.ContextMenuItem
            {
                displayText = text, OnEnter = run(""), OnExit = run(""), OnDown = run(""), OnUp = run(onUp),
                OnDragStart = run(""), OnDrag = run(""), OnDragEnd = run(""),
            };
        }

        /// <summary>
        /// Makes the Ship asset, then its prefab, and links the two both ways: the prefab's
        /// ShipBehaviour points at the asset, and the asset's shipPrefab points at the prefab.
        /// </summary>
        static Ship MakeShip(string name, float price, ShipClass shipClass, Manufacturer maker, float armor, float mass, float thrust, float maxSpeed,
            WeaponMount[] weaponMounts, List<ComponentMount> mounts, GameObject onDeath, Inventory cargo, PowerCore core, ShipComponent mountedCooler)
        {
            var ship = Asset<Ship>(name, s =>
            {
                s.icon = Make.Sprite();
                s.shipClass = shipClass;
                s.manufacturer = maker;
                // The first axis gets full thrust and the others are scaled. For the Wraith,
                // thrust 3500 gives 2625 on the second axis and 2100 on the other four, and
                // maxSpeed 1200 gives 600 on the five other axes.
                s.thrust = new OmniDirection(thrust, thrust * 0.75f, thrust * 0.6f, thrust * 0.6f, thrust * 0.6f, thrust * 0.6f);
                s.turn = new OmniDirection(800, 800, 800, 800, 800, 800);
                s.maxSpeed = new OmniDirection(maxSpeed, maxSpeed * 0.5f, maxSpeed * 0.5f, maxSpeed * 0.5f, maxSpeed * 0.5f, maxSpeed * 0.5f);
                // price is non-public and is set through reflection. The boxed float fits only a
                // float field; any other field type makes SetValue throw.
                typeof(Ship).GetField("price", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(s, price);
                s.turnAcceleration = 5;
                s.armor = armor;
                s.mass = mass;
                s.thrusterPowerConsumption = 0.5f;
                s.weaponMounts = new List<WeaponMount>(weaponMounts);
                s.mounts = new List<ComponentMount>(mounts);
                s.camOffset = new Vector3(0, 2, -8);
                s.hasHyperDrive = true;
                s.onDeathPrefab = onDeath;
            });

            var go = Make.Prefab(name, typeof(Rigidbody), typeof(SphereCollider), typeof(NetworkIdentity), typeof(ShipBehaviour),
                typeof(ShipMotor), typeof(MotorNetworkSyncer), typeof(SensorBehaviour), typeof(AudioSource));
            go.tag = "Ship";
            go.GetComponent<Rigidbody>().useGravity = false;
            // The Rigidbody takes the same mass as the asset: 100 for the Chimera and 150 for the
            // Wraith.
            go.GetComponent<Rigidbody>().mass = mass;
            go.GetComponent<SphereCollider>().radius = 1.5f;
            go.GetComponent<NetworkIdentity>().localPlayerAuthority = true;
            go.GetComponent<MotorNetworkSyncer>().motor = go.GetComponent<ShipMotor>();
            // Reads the static sensor, so Create must have made it before this call.
            go.GetComponent<SensorBehaviour>().sensorData = sensor;
            var sound = go.GetComponent<AudioSource>();
            // A silent 5-second clip named after the ship, set to loop. It is also handed to
            // ShipBehaviour as its thruster sound.
            sound.clip = Make.Clip(name + " Engine", 5f);
            sound.loop = true;
            Make.Obj("ShieldPivot", go.transform);

            var thruster = Make.Obj("Thruster", go.transform).AddComponent<ThrusterBehaviour>();
            // Placed 1.5 back on local z, equal to the collider's radius, so the thruster sits at
            // the rear of the sphere.
            thruster.transform.localPosition = new Vector3(0, 0, -1.5f);
            thruster.motor = go.GetComponent<ShipMotor>();
            thruster.exhaustParticles = Make.Obj("Exhaust", thruster.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            thruster.heatParticles = Make.Obj("Heat", thruster.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();

            var behaviour = go.GetComponent<ShipBehaviour>();
            behaviour.ship = ship;
            behaviour.thrusters = new List<ThrusterBehaviour> { thruster };
            behaviour.thrusterSound = sound;
            behaviour.powerCore = core;
            behaviour.inventory = cargo;
            behaviour.mounts = new List<WeaponMountShipData>();
            // One spot per weapon mount, one unit forward: the first at x -0.8 and every later one
            // at 0.8. Only the first spot receives the mounted cooler; the other spots start
            // empty.
            for (int i = 0; i < weaponMounts.Length; i++)
            {
                var spot = Make.Obj("WeaponSpot " + (i + 1), go.transform, typeof(AudioSource));
                spot.transform.localPosition = new Vector3(i == 0 ? -0.8f : 0.8f, 0, 1);
                behaviour.mounts.Add(new WeaponMountShipData { spot = spot.transform, components = i == 0 && mountedCooler != null ? new[] { mountedCooler } : new ShipComponent[0] });
            }
            ship.shipPrefab = go;
            return ship;
        }

        static EnemySpawner.Entry.LoadoutList.Item Weighted(ShipLoadout loadout, float weighting)
        {
            return new EnemySpawner.Entry.LoadoutList.Item { loadout = loadout, weighting = weighting };
        }

        static EnemySpawner.Entry Entry(Ship ship, float weight, params EnemySpawner.Entry.LoadoutList.Item[] items)
        {
            // The items array is used as given, not copied.
            return new EnemySpawner.Entry { ship = ship, weight = weight, loadouts = new EnemySpawner.Entry.LoadoutList { items = items } };
        }

        static ShopData.Entry Sale(ShipComponent component, uint cost, uint bought, uint left)
        {
            // The traded arrays are empty rather than null, so each sale trades nothing.
            return new ShopData.Entry { component = component, cost = cost, quantityBought = bought, quantityLeft = left, tradedComponents = new ShipComponent[0], tradedQuantity = new uint[0] };
        }
    }
}
