using System;
using System.Linq;
using System.Threading;
using Example;
using UnityEngine;
using UnityEngine.UI;
using VS;
using VS.Asteroids;
using VS.Music;
using VS.Sensor;
using VS.Ships;
using VS.UI;
using VS.Universe;
using VS.Universe.Nebula;
using Xunit;

public class WorldTests
{
    // A hostile ship the given distance ahead of the player, listed by the player's sensor.
    static ShipBehaviour Contact(Player player, float distance)
    {
        var enemy = Engine.inst.spawner.SpawnEnemyEntryAtPosition(Assets.ships[1], player.ship.transform.position + new Vector3(0, 0, distance), Quaternion.identity, false);
        PlayerShipUI.local.sensor.targets.Add(new SensorBehaviour.Target(enemy.transform, true));
        return enemy;
    }

    // Asteroids are shaped on a worker thread; frames run until it is done.
    static void Until(Func<bool> done)
    {
        for (int i = 0; i < 2000 && !done(); i++) { Thread.Sleep(1); Host.Frames(1); }
        Assert.True(done());
    }

    // ---- J21 music ----

    // J21: calm music at rest; a hostile contact at 100 units means danger: the music fades out over 3 s, then a
    // danger track plays at the volume it had.
    [Fact]
    public void HostileContactBringsDangerMusicAfterAFade()
    {
        var player = Game.Launch();
        var music = Camera.main.GetComponent<MusicEngine>();
        var src = music.GetComponent<AudioSource>();
        Game.Run("frames 60");
        Assert.Equal(MusicStyle.NORMAL, music.currentStyle);
        Assert.Equal("Normal", src.clip.name);
        Assert.True(src.isPlaying);

        Contact(player, 100);
        Game.Run("frames 100");
        Assert.Equal(MusicStyle.DANGER, music.currentStyle);
        Assert.InRange(src.volume, 0.01f, 0.99f);
        Assert.Equal("Normal", src.clip.name);

        Game.Run("frames 150");
        Assert.Equal("Danger", src.clip.name);
        Assert.True(src.isPlaying);
        Assert.Equal(1f, src.volume);
    }

    // Danger is 12.5 / sqrt(distance): a contact at 1000 units (0.40) leaves the music calm, at 400 (0.63) it is
    // anticipation.
    [Fact]
    public void ContactDistanceSetsTheTension()
    {
        var player = Game.Launch();
        var music = Camera.main.GetComponent<MusicEngine>();
        var enemy = Contact(player, 1000);
        Game.Run("frames 60");
        Assert.Equal(MusicStyle.NORMAL, music.currentStyle);

        enemy.transform.position = player.ship.transform.position + new Vector3(0, 0, 400);
        Game.Run("frames 60");
        Assert.Equal(MusicStyle.ANTICIPATION, music.currentStyle);

        // A second change within the 3 s fade waits for that fade: the new track starts at the volume it had.
        enemy.transform.position = player.ship.transform.position + new Vector3(0, 0, 100);
        var src = music.GetComponent<AudioSource>();
        for (int i = 0; i < 300 && src.clip.name != "Danger"; i++) Host.Frames(1);
        Assert.Equal(MusicStyle.DANGER, music.currentStyle);
        Assert.Equal(1f, src.volume);
    }

    // Faster than 100 units/s (here in hyperdrive) with nobody near is travel music; once the player's ship is
    // destroyed the music goes on, calm.
    [Fact]
    public void SpeedBringsTravelMusicAndItGoesOnAfterTheShipIsLost()
    {
        var player = Game.Launch();
        var music = Camera.main.GetComponent<MusicEngine>();
        player.ship.GetComponent<ShipMotor>().hyperdrive = true;
        Game.Run("frames 60");
        Assert.Equal(MusicStyle.TRAVEL, music.currentStyle);

        player.shipBehaviour.Damage(player.shipBehaviour, null, null, 1e6f);
        Game.Run("frames 300");
        Assert.Equal(MusicStyle.NORMAL, music.currentStyle);
        Assert.Equal("Normal", music.GetComponent<AudioSource>().clip.name);
    }

    // ---- J22 universe ----

    // J22: past chunkSize the universe moves by the ship's offset: the ship is back at the origin, the camera near it,
    // and the sun, the asteroid field and an enemy (in the Engine, as the spawner's AI parents it) keep their places
    // relative to the ship.
    [Fact]
    public void FarFromTheOriginTheUniverseMovesBack()
    {
        var player = Game.Launch();
        var ship = player.ship.transform;
        var universe = UniverseTranslator.inst.transform;
        var sun = universe.Find("Sun");
        var field = universe.Find("AsteroidField");
        ship.position = new Vector3(300, 0, 1400);
        var enemy = Engine.inst.spawner.SpawnEnemyEntryAtPosition(Assets.ships[1], ship.position + new Vector3(0, 0, 500), Quaternion.identity).transform;
        Assert.Same(Engine.inst.transform, enemy.parent);
        var sunOffset = sun.position - ship.position;
        var fieldOffset = field.position - ship.position;
        Game.Run("frames 3");

        Assert.True(Game.Logged("Universe has to move!"));
        Assert.True(ship.position.magnitude < 1f);
        Assert.True(Camera.main.transform.position.magnitude < UniverseTranslator.inst.chunkSize);
        Assert.True((universe.position + new Vector3(300, 0, 1400)).magnitude < 1f);
        Assert.True((sun.position - ship.position - sunOffset).magnitude < 1f);
        Assert.True((field.position - ship.position - fieldOffset).magnitude < 1f);
        Assert.InRange(Vector3.Distance(enemy.position, ship.position), 499f, 501f);
    }

    // The planet circles the sun at its distance, 4000 / distance degrees a second, and spins at its angular velocity;
    // the sun faces the camera.
    [Fact]
    public void PlanetOrbitsTheSunWhichFacesTheCamera()
    {
        Game.Launch();
        var planet = GameObject.Find("Planet").transform;
        var sun = GameObject.Find("Sun").transform;
        var from = planet.position - sun.position;
        Game.Run("frames 50");
        var to = planet.position - sun.position;

        Assert.InRange(to.magnitude, from.magnitude - 0.1f, from.magnitude + 0.1f);
        Assert.InRange(Vector3.Angle(from, to), 1.9f, 2.1f);
        Assert.Equal(new Vector3(0, 0.05f, 0), planet.GetComponent<Rigidbody>().angularVelocity);
        Assert.True(Vector3.Angle(sun.forward, Camera.main.transform.position - sun.position) < 1f);
    }

    // Outside the nebula's radius there is no fog; deep inside, fog and the inner particles (one set following the
    // camera) are on; out again, the fog and its camera effect go.
    [Fact]
    public void NebulaFogFollowsTheCameraDepth()
    {
        var player = Game.Launch();
        var nebula = UnityEngine.Object.FindObjectOfType<NebulaBehaviour>();
        Game.Run("frames 2");
        Assert.False(RenderSettings.fog);
        Assert.False(nebula.inner.activeSelf);

        player.ship.transform.position = nebula.transform.position + new Vector3(0, 0, 100);
        Game.Run("frames 5");
        Assert.True(RenderSettings.fog);
        Assert.True(nebula.inner.activeSelf);
        Assert.Same(Camera.main.transform, nebula.innerParentToCamera.transform.parent);
        Assert.NotNull(Camera.main.GetComponent<UnityStandardAssets.ImageEffects.GlobalFog>());
        Assert.True(RenderSettings.fogDensity > 0f);

        player.ship.transform.position = nebula.transform.position + new Vector3(0, 0, 900);
        Game.Run("frames 5");
        Assert.False(RenderSettings.fog);
        Assert.True(Camera.main.GetComponent<UnityStandardAssets.ImageEffects.GlobalFog>() == null);
    }

    // ---- J23 asteroids ----

    static AsteroidGenerator Asteroid(int seed)
    {
        var a = Build.Obj("Asteroid " + seed, null, typeof(MeshRenderer)).AddComponent<AsteroidGenerator>();
        a.seed = new Seed { val = seed };
        a.subdivisions = 3;
        a.generateOnStart = true;
        return a;
    }

    // J23: the same seed makes the same deformed sphere, another seed another one (also with no distortions); each
    // gets its mesh, a collider on it and a rigidbody that drifts and spins, with no gravity.
    [Fact]
    public void SeedDecidesTheAsteroidShape()
    {
        Game.Start();
        var a = Asteroid(7);
        var b = Asteroid(7);
        var c = Asteroid(8);
        c.distortions = 0;
        Until(() => new[] { a, b, c }.All(x => x.GetComponent<MeshCollider>() != null));

        Assert.Equal(a.mesh.vertices, b.mesh.vertices);
        Assert.NotEqual(a.mesh.vertices, c.mesh.vertices);
        Assert.DoesNotContain(c.mesh.vertices, v => float.IsNaN(v.x));
        Assert.Same(a.mesh, a.GetComponent<MeshFilter>().mesh);
        Assert.Same(a.mesh, a.GetComponent<MeshCollider>().sharedMesh);
        var rb = a.GetComponent<Rigidbody>();
        Host.Frames(1);
        Vector3 drift = rb.velocity;
        Host.Frames(5);
        Assert.NotEqual(Vector3.zero, drift);
        Assert.Equal(drift, rb.velocity);
        Assert.NotEqual(Vector3.zero, rb.angularVelocity);
    }

    // Vertices that share a place on the base sphere (its seams) still share one on the asteroid: no cracks.
    static void AssertNoCracks(Mesh mesh)
    {
        var sphere = OctahedronSphereCreator.Create(3).vertices;
        var v = mesh.vertices;
        for (int i = 0; i < sphere.Length; i++)
            for (int j = 0; j < sphere.Length; j++)
                if (sphere[i] == sphere[j]) Assert.Equal(v[i], v[j]);
    }

    // The scene's field (a convex unit sphere scaled by 60) places asteroids inside it (they drift from there at their
    // velocity), each with its own shape.
    [Fact]
    public void FieldAsteroidsEachHaveTheirOwnShapeInsideTheField()
    {
        Game.Launch();
        var field = GameObject.Find("AsteroidField").transform;
        var asteroids = field.GetComponentsInChildren<AsteroidGenerator>();
        Until(() => asteroids.All(x => x.GetComponent<MeshCollider>() != null));

        Assert.Equal(9, asteroids.Length);
        Assert.Equal(9, asteroids.Select(a => a.GetComponent<MeshFilter>().mesh.vertices[0]).Distinct().Count());
        Assert.All(asteroids, a => Assert.InRange(a.transform.localPosition.magnitude, 0f, 60f + a.GetComponent<Rigidbody>().velocity.magnitude * Time.time));
        AssertNoCracks(asteroids[0].mesh);
    }

    // A non-convex field with its own placement mesh: asteroids at different places inside it, their seams closed.
    [Fact]
    public void NonConvexFieldSpreadsItsAsteroids()
    {
        Game.Start();
        var field = Build.Obj("Field", null).AddComponent<AsteroidFieldGenerator>();
        field.mesh = OctahedronSphereCreator.Create(4);
        field.meshScale = new Vector3(60, 60, 60);
        field.generationData.radius = new Vector2(2, 6);
        field.generationData.noise = new Vector2(0.05f, 0.2f);
        field.generationData.distortion = new Vector2(0.5f, 2f);
        field.generationData.density = 0.01f;
        Host.Frames(1);
        var asteroids = field.GetComponentsInChildren<AsteroidGenerator>();
        Assert.All(asteroids, a => Assert.InRange(a.transform.localPosition.magnitude, 0f, 60f));
        Until(() => asteroids.All(x => x.GetComponent<MeshCollider>() != null));

        Assert.Equal(asteroids.Length, asteroids.Select(a => a.transform.localPosition).Distinct().Count());
        Assert.All(asteroids, a => AssertNoCracks(a.mesh));
    }

    // InvertNormals turns its mesh inside out: normals negated, each triangle's winding reversed, the collider on it.
    [Fact]
    public void InvertNormalsTurnsTheMeshInsideOut()
    {
        Game.Launch();
        var dome = UnityEngine.Object.FindObjectOfType<InvertNormals>();
        var sphere = OctahedronSphereCreator.Create(3);
        var mesh = dome.meshFilter.mesh;

        Assert.Equal(sphere.normals.Select(n => -n), mesh.normals);
        Assert.Equal(sphere.triangles[1], mesh.triangles[0]);
        Assert.Equal(sphere.triangles[0], mesh.triangles[1]);
        Assert.Equal(sphere.triangles[2], mesh.triangles[2]);
        Assert.Same(mesh, dome.GetComponent<MeshCollider>().sharedMesh);
    }

    // ---- J24 scene effects ----

    // J24: the game blend fades out after its delay and reaches zero; faded in again it reaches one.
    [Fact]
    public void GameBlendFadesOutAndBackIn()
    {
        Game.Launch();
        var blend = Engine.inst.gameBlend;
        var cg = blend.GetComponent<CanvasGroup>();
        Assert.Equal(0f, cg.alpha);

        blend.FadeIn();
        Game.Run("frames 40");
        Assert.InRange(cg.alpha, 0.01f, 0.99f);
        Game.Run("frames 40");
        Assert.Equal(1f, cg.alpha);
    }

    // Each kill adds an entry (victim, killer) 40 units below the last; each goes after 10 s.
    [Fact]
    public void KillListShowsKillsForTenSeconds()
    {
        Game.Launch();
        var list = KillUI.local.transform;
        KillUI.AddMessage("Alice", "Bob");
        Game.Run("frames 100");
        KillUI.AddMessage("Carol", "Dave");
        Game.Run("frames 1");

        Assert.Equal(2, list.childCount);
        var second = (RectTransform)list.GetChild(1);
        Assert.Equal("Dave", second.GetComponent<Text>().text);
        Assert.Equal("Carol", second.GetChild(0).GetChild(0).GetComponent<Text>().text);
        Assert.Equal(-40f, second.anchoredPosition.y);

        Game.Run("frames 420");
        Assert.Equal(1, list.childCount);
        Game.Run("frames 100");
        Assert.Equal(0, list.childCount);
    }

    // The HUD: the fps text, the loading bar kept from the title at its last progress, the sensor list fitted to its
    // rows, and the station turret turning with its dish held within its limit.
    [Fact]
    public void HudAndTurretUpdateEachFrame()
    {
        var player = Game.Launch();
        Contact(player, 300);
        Contact(player, 600);
        PlayerShipUI.local.ForceUpdate();
        Game.Run("frames 100");

        Assert.Equal("50 fps", GameObject.Find("Canvas/DevCanvas/FPS").GetComponent<Text>().text);
        var bar = TiledProgressBar.inst;
        Assert.Equal(string.Format("{0:0.}%", bar.visibleProgress * 100), bar.text.text);
        Assert.Equal(bar.progress * bar.segments, bar.targetImage.uvRect.width);
        Assert.Equal(bar.progress, bar.targetImage.rectTransform.anchorMax.x);
        var content = (RectTransform)PlayerShipUI.local.sensorContent;
        var lowest = content.Cast<RectTransform>().Max(r => -r.anchoredPosition.y + r.sizeDelta.y);
        Assert.Equal(lowest, content.sizeDelta.y);
        Assert.True(content.childCount >= 3);

        var turret = UnityEngine.Object.FindObjectOfType<TurretBehaviour>();
        var yaw = turret.rotators[0].transform.localEulerAngles.y;
        Game.Run("frames 100");
        Assert.NotEqual(yaw, turret.rotators[0].transform.localEulerAngles.y);
        Assert.Equal(turret.rotators[1].maxAngle, turret.rotators[1].rot.x);

        // A part starting just below 0 within a clamp range around 0 turns on from there.
        var arm = new TurretBehaviour.Rotator { axisToRotate = Vector3.right, transform = new GameObject("Arm").transform, minAngle = -30, maxAngle = 30 };
        arm.transform.localEulerAngles = new Vector3(-5, 0, 0);
        arm.Init();
        arm.Rotate(1);
        Assert.Equal(-4f, arm.rot.x, 3);
    }

    // The title's effects: the panel glow between min and max, the line's height jitter within 4, the flash light
    // fading over 3 s, the camera turning toward the mouse, and the Start icon turning only while pointed at.
    [Fact]
    public void TitleEffectsAnimate()
    {
        Game.Start();
        var glow = GameObject.Find("PanelBG").GetComponent<RawImage>();
        var line = (RectTransform)GameObject.Find("Line").transform;
        var flash = GameObject.Find("Flash").GetComponent<Light>();
        var cam = GameObject.Find("Main Camera").transform;
        var start = cam.eulerAngles;
        var height = line.sizeDelta.y;
        Example.Build.UI("PanelBG", glow.transform.parent, typeof(PanelBGIceAnimation)); // one without a RawImage
        Game.Run("frames 20", "mouse 0 0", "key S", "key Return", "frames 50");

        var ice = glow.GetComponent<PanelBGIceAnimation>();
        Assert.InRange(glow.color.a, ice.min, ice.max);
        Assert.InRange(line.sizeDelta.y, height - 4, height + 4);
        Assert.NotEqual(height, line.sizeDelta.y);
        Assert.InRange(flash.intensity, 0.95f - Time.time / 3f, 1.05f - Time.time / 3f);
        Assert.True(Quaternion.Angle(Quaternion.Euler(start), cam.rotation) > 1f);

        var icon = GameObject.Find("Icon").transform;
        var angle = icon.eulerAngles.z;
        Game.Run("frames 50");
        Assert.Equal(angle, icon.eulerAngles.z);
        Game.Run("point Start", "frames 100");
        Assert.NotEqual(angle, icon.eulerAngles.z);
        Assert.False(Game.Logged("PanelBGIceAnimation"));
    }
}
