// The "main" scene, as Unity's scene file would hold it: the Engine, the network manager with its discovery and the
// player prefab (which carries the main camera), the start position, the quest engine, the HUD ("ShipGUI" and what
// PlayerShipUI finds in it), dialog, kill list, hyperdrive text, dev canvas, game blend, the windows, the event system
// and the world (universe translator, sun, planet, nebula, asteroid field).
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using VS;
using VS.Asteroids;
using VS.Music;
using VS.Networking;
using VS.Quests;
using VS.UI;
using VS.UI.Windows;
using VS.Universe;
using VS.Universe.Nebula;
using VS.Universe.Planets;
using Make = Example.Build;

namespace Example
{
    public static class MainScene
    {
        public static void Build()
        {
            // The Engine and its pools sit in the moving universe, so the enemies it parents move with the world.
            var universe = Make.Obj("Universe", null, typeof(UniverseTranslator)).transform;
            var engine = Make.Obj("Engine", universe).AddComponent<Engine>();
            engine.factions = Assets.factions;
            engine.enemyFaction = Assets.enemyFaction;
            engine.spawner = new EnemySpawner { entries = Assets.spawnerEntries };
            engine.pooler.poolStorage = Make.Obj("Pools", universe);
            engine.spawnerEnabled = true;
            Assets.Register(engine);

            var quests = Make.Obj("QuestEngine", null).AddComponent<QuestEngine>();
            quests.questsTransform = Make.Obj("Quests", quests.transform).transform;

            Make.Obj("EventSystem", null, typeof(EventSystem), typeof(CustomInputModule));

            // The canvas: HUD, dialog, kill list, texts, windows; the game blend last, over everything.
            Transform canvas = Make.UI("Canvas", null).transform;
            ShipGUI(canvas);

            var dialog = Make.UI("Dialog", canvas, typeof(CanvasGroup)).AddComponent<Dialog>();
            dialog.text = Make.Text("Text", dialog.transform, "");
            dialog.soundOnShow = Make.Clip("DialogShow", 0.3f);
            dialog.soundOnHide = Make.Clip("DialogHide", 0.3f);

            var kills = Make.UI("KillUI", canvas).AddComponent<KillUI>();
            kills.messagePrefab = Make.Prefab("KillMessage", typeof(RectTransform), typeof(Text)); // victim; child 0/0: killer
            Make.Text("Killer", Make.UI("By", kills.messagePrefab.transform).transform, "");

            var hyper = Make.Text("HyperdriveText", canvas, "");
            hyper.enabled = false;
            hyper.gameObject.AddComponent<HyperdriveText>();

            var dev = Make.UI("DevCanvas", canvas).AddComponent<DevCanvas>();
            dev.fpsText = Make.Text("FPS", dev.transform, "");

            Windows.Build(canvas);

            var blend = Make.Image("GameBlend", canvas);
            blend.color = Color.black;
            var fade = blend.gameObject.AddComponent<CanvasGroupFadeout>();
            fade.initialDelay = 0.5f;
            fade.fadeoutTime = 1f;
            engine.gameBlend = fade;

            World(universe);

            Make.Obj("StartPosition", null, typeof(NetworkStartPosition));
            var net = Make.Obj("NetworkManager", null, typeof(VSNetworkManager), typeof(VSNetworkDiscovery));
            net.GetComponent<VSNetworkManager>().playerPrefab = PlayerPrefab();
            Extras(canvas);
        }

        // The HUD PlayerShipUI finds by name: Speed, ShipStatusBG (GraphicShipGUI), Respawn, the sensor and weapon
        // lists (each with its template row "Button": TextL, TextR), and the target view with its camera.
        static void ShipGUI(Transform canvas)
        {
            var gui = Make.UI("ShipGUI", canvas, typeof(CanvasGroup)).transform;
            Make.Text("Speed", gui, "0 m/s");

            var status = Make.UI("ShipStatusBG", gui).AddComponent<GraphicShipGUI>();
            status.emptyHPImage = Make.Image("EmptyHP", status.transform);
            status.fullHPImage = Make.Image("FullHP", status.transform);
            status.maskImage = Make.Image("Mask", status.transform);
            status.shieldImage = Make.Image("Shield", status.transform);
            status.powerImage = Make.Image("Power", status.transform);
            status.hpText = Make.Text("HP", status.transform, "");
            status.shieldText = Make.Text("Shields", status.transform, "");
            status.powerText = Make.Text("PowerText", status.transform, "");

            var respawn = Make.UI("Respawn", gui).AddComponent<CanvasGroup>();
            respawn.alpha = 0f;
            respawn.interactable = respawn.blocksRaycasts = false;
            Make.Text("Text", respawn.transform, "Click to respawn");

            Row(List("Sensor", gui));
            var weapon = Row(List("Weapons", gui)).AddComponent<WeaponTrackerGUIBehaviour>();
            weapon.timeout = (RectTransform)Make.UI("Timeout", weapon.transform).transform;
            weapon.heat = (RectTransform)Make.UI("Heat", weapon.transform).transform;
            weapon.ammo = weapon.transform.Find("TextR").GetComponent<Text>();

            // TargetCamera renders the first target into a texture drawn over its parent panel.
            var view = Make.UI("TargetView", gui);
            ((RectTransform)view.transform).sizeDelta = new Vector2(80, 80);
            var cam = Make.Obj("TargetCamera", view.transform, typeof(Camera)).GetComponent<Camera>();
            cam.targetTexture = new RenderTexture(80, 80, 16);
            cam.gameObject.AddComponent<TargetCamera>().mat = new Material(Shader.Find("Unlit/Texture"));
        }

        // A scroll view as Unity makes it: name/Scroll View/Viewport/Content.
        static Transform List(string name, Transform parent)
        {
            var view = Make.UI("Scroll View", Make.UI(name, parent).transform);
            return Make.UI("Content", Make.UI("Viewport", view.transform).transform).transform;
        }

        static GameObject Row(Transform content)
        {
            var row = Make.UI("Button", content, typeof(Image), typeof(Button));
            Make.Text("TextL", row.transform, "");
            Make.Text("TextR", row.transform, "");
            return row;
        }

        // The universe moves as a whole (UniverseTranslator); the sun, an orbiting planet, a nebula and an asteroid field.
        static void World(Transform universe)
        {
            var sun = Make.Obj("Sun", universe, typeof(Sun)).transform;
            sun.position = new Vector3(0, 0, 5000);

            var planet = Make.Obj("Planet", universe, typeof(Rigidbody));
            planet.transform.position = new Vector3(2000, 0, 5000);
            planet.GetComponent<Rigidbody>().useGravity = false;
            planet.AddComponent<Planet>().angularVelocity = new Vector3(0, 0.05f, 0);
            planet.AddComponent<Orbit>().around = sun;
            planet.GetComponent<Orbit>().direction = Vector3.up; // the orbit's axis: it circles the sun in the xz plane

            var nebula = Make.Obj("Nebula", universe).transform;
            nebula.position = new Vector3(-3000, 0, 0);
            var neb = nebula.gameObject.AddComponent<NebulaBehaviour>();
            neb.fogShader = Shader.Find("Hidden/GlobalFog");
            var shape = neb.outerTotal.shape; // the Outer particles, made by its OnEnable
            shape.radius = 500f;

            var field = Make.Obj("AsteroidField", universe).transform;
            field.position = new Vector3(0, 0, 800);
            var asteroids = field.gameObject.AddComponent<AsteroidFieldGenerator>();
            asteroids.seed = 42;
            asteroids.meshIsConvex = true;
            asteroids.meshScale = new Vector3(60, 60, 60);
            asteroids.generationData.radius = new Vector2(2, 6);
            asteroids.generationData.noise = new Vector2(0.05f, 0.2f);
            asteroids.generationData.distortion = new Vector2(0.5f, 2f);
            asteroids.generationData.density = 0.01f;
            asteroids.material = new Material(Shader.Find("Standard"));
        }

        // The player prefab: Player with its textures and cursors, its sounds, and the main camera (chase camera
        // SmoothFollow, off until a ship is launched; RTSCamera; music) kept only on the local player.
        static GameObject PlayerPrefab()
        {
            var go = Make.Prefab("Player");
            go.AddComponent<NetworkIdentity>().localPlayerAuthority = true;
            var p = go.AddComponent<Player>();
            p.faction = Assets.playerFaction;
            p.cursor = Make.Texture(32);
            p.targetCursorTexture = Make.Texture(32);
            p.targetStatusTexture = Make.Texture(64);
            p.targetOutOfScreen = Make.Texture(32);
            p.cursorCenter = new Vector2(16, 16);
            p.targetCursorPrefab = Make.Prefab("TargetCursor", typeof(RectTransform), typeof(Image));
            p.wndCursors = new VSWindowCursors();
            p.wndCursors._default = new VSWindowCursors.CursorData { texture = Make.Texture(32), colors = new[] { Color.white, new Color(0f, 1f, 1f) }, hotspot = Vector2.zero };
            p.audioSource2D = go.AddComponent<AudioSource>();

            var cam = Make.Obj("Main Camera", go.transform, typeof(Camera), typeof(AudioSource));
            cam.tag = "MainCamera";
            var music = cam.AddComponent<MusicEngine>();
            music.normal.data.Add(Make.Clip("Normal", 60f));
            music.danger.data.Add(Make.Clip("Danger", 60f));
            music.travel.data.Add(Make.Clip("Travel", 60f));
            music.anticipation.data.Add(Make.Clip("Anticipation", 60f));
            var follow = cam.AddComponent<SmoothFollow>();
            follow.enabled = false;
            follow.minZoomFactor = 0.5f;
            follow.maxZoomFactor = 3f;
            follow.spaceDustParticleSystem = Make.Obj("SpaceDust", cam.transform).AddComponent<ParticleSystem>();
            var rts = cam.AddComponent<RTSCamera>();
            rts.panningSensivity = 1f;
            rts.panningTolerance = 10f;
            p.localOnlyGameObjects = new[] { cam };
            return go;
        }

        // The HUD lists fit their rows; a station in the universe with a turret (the base turns, the dish tilts up to
        // 30 degrees) and a dome seen from inside.
        static void Extras(Transform canvas)
        {
            foreach (var list in new[] { "Sensor", "Weapons" })
                canvas.Find("ShipGUI/" + list + "/Scroll View/Viewport/Content").gameObject.AddComponent<ScrollContentSizeFitter>();
            var station = Make.Obj("Station", GameObject.Find("Universe").transform).transform;
            station.position = new Vector3(-400, 0, 600);
            var dome = Make.Obj("Dome", station, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
            dome.transform.localScale = new Vector3(50, 50, 50);
            dome.GetComponent<MeshFilter>().mesh = OctahedronSphereCreator.Create(3);
            dome.AddComponent<InvertNormals>().meshFilter = dome.GetComponent<MeshFilter>();
            var turret = Make.Obj("Turret", station).AddComponent<TurretBehaviour>();
            var dish = Make.Obj("Dish", Make.Obj("Base", turret.transform).transform).transform;
            turret.rotators = new[]
            {
                new TurretBehaviour.Rotator { axis = Vector3.up, axisToRotate = Vector3.up, transform = dish.parent },
                new TurretBehaviour.Rotator { axis = Vector3.right, axisToRotate = Vector3.right, transform = dish, maxAngle = 30 },
            };
            turret.autoRot = new Vector3(0.5f, 1f, 0);
        }
    }
}
