using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VS;
using VS.Shields;
using VS.Ships;
using VS.UI;
using VS.Weapons;
using Xunit;

public class CombatTests
{
    // The Chimera launched and armed as the tutorial arms it (two chainguns, 800 rounds), and a Wraith spawned by the
    // game's spawner 60 units ahead, facing it, without AI (its loadout: shield, chaingun, rocket pod).
    static ShipBehaviour Fight(out ShipBehaviour target)
    {
        Game.FreeFlight();
        Engine.inst.spawnerEnabled = false;
        Player.local.SpawnAs(Assets.ships[0]);
        var me = Player.local.shipBehaviour;
        me.AutoEquipItem(ShipComponent.CreateInstanceFrom(Assets.Component("Chaingun")));
        me.AutoEquipItem(ShipComponent.CreateInstanceFrom(Assets.Component("Chaingun")));
        me.inventory.AddItem(Assets.Component("Chaingun 120mm NATO"), 800);
        target = Engine.inst.spawner.SpawnEnemyEntryAtPosition(Assets.ships[1], me.transform.position + Vector3.forward * 60, Quaternion.LookRotation(Vector3.back), false);
        return me;
    }

    static int Ammo(ShipBehaviour ship) { return (int)ship.inventory.GetAmount<Ammo>(((Weapon)Assets.Component("Chaingun")).ammoUsed); }

    class KillLog : MonoBehaviour
    {
        public ShipBehaviour killed;
        void OnKillObject(ShipBehaviour b) { killed = b; }
    }

    // J7: holding the fire button (the right mouse button, as the tutorial says) for 30 frames fires both chainguns at
    // the cursor (the target, in the middle of the screen) at their rate of fire (8/s: 5 shots each); each shot costs
    // 5 power, 15 heat on its mount (which its chaingun cools by 4/s) and a round. The rounds fly at 400/s and hit: the
    // target's shield goes down to 0, then its armor by the rest of the 10 x 20 damage.
    [Fact]
    public void FiringAtTheCursorHitsTheTargetsShieldThenArmor()
    {
        ShipBehaviour target;
        var me = Fight(out target);
        var shield = target.GetComponent<ShieldBehaviour>();
        Game.Run("frames 300");
        float shieldBefore = shield.currAmount, power = me.currPower;
        int ammo = Ammo(me);

        Game.Run("hold Mouse1 30");
        Assert.Equal(ammo - 10, Ammo(me));
        Assert.Equal(power + 31 * 0.02f * 100 - 10 * 5, me.currPower, 2);
        Assert.All(me.ship.weaponMounts, m => Assert.Equal(5 * 15 - 31 * 0.02f * 4, m.heat.curr, 2));
        Assert.All(Object.FindObjectsOfType<ProjectileBehaviour>(), r => Assert.Equal(400f, r.GetComponent<Rigidbody>().velocity.magnitude, 1));

        Game.Run("frames 10");
        Assert.Equal(0f, shield.currAmount);
        Assert.InRange(target.armor, 1500 - 200 + shieldBefore, 1500 - 200 + shieldBefore + 10);
    }

    // J7: a number key fires its gun alone, also with no target chosen and the cursor in the bottom-left corner.
    [Fact]
    public void ANumberKeyFiresItsGunWithoutATarget()
    {
        ShipBehaviour target;
        var me = Fight(out target);
        Game.Run("frames 10");
        int ammo = Ammo(me);
        Game.Run("mouse 5 5", "hold Alpha1 2");
        Assert.Equal(ammo - 1, Ammo(me));
    }

    // J7: a rocket (hard projectile) speeds up from its launcher and hits: fired by the target at the player's ship
    // (no shield) it takes the rocket pod's 120 damage off the armor. The next one, shot at by the chainguns, is shot
    // down (50 health, 20 a round) and does no harm.
    [Fact]
    public void RocketsHitAndCanBeShotDown()
    {
        ShipBehaviour target;
        var me = Fight(out target);
        Game.Run("frames 300");
        int pod = target.ship.weaponMounts.FindIndex(m => m.MountedWeapon.name.StartsWith("Rocket Pod"));

        target.TryShootWeapon(pod, me.transform.position);
        Game.Run("frames 60");
        Assert.Equal(1000f - 120f, me.armor);

        target.TryShootWeapon(pod, me.transform.position);
        var rocket = Object.FindObjectOfType<HardProjectileBehaviour>();
        float health = rocket.health;
        for (int i = 0; i < 60 && rocket != null; i++)
        {
            me.ShootAllWeapons(rocket.transform.position);
            Host.Frames(1);
            if (rocket != null) health = rocket.health;
        }
        Assert.True(rocket == null);
        Assert.Equal(50f - 2 * 20f, health);
        Assert.Equal(1000f - 120f, me.armor);
    }

    // J7: a rocket launched from a ship flying ahead at 250/s starts at the ship's speed less its drop-back (0.8 x its
    // acceleration of 200: 90/s) and speeds up from there (by 4 a step).
    [Fact]
    public void ARocketFromAMovingShipStartsAtItsLaunchSpeed()
    {
        ShipBehaviour target;
        Fight(out target);
        Game.Run("frames 300");
        int pod = target.ship.weaponMounts.FindIndex(m => m.MountedWeapon.name.StartsWith("Rocket Pod"));
        target.GetComponent<Rigidbody>().velocity = target.transform.forward * 250;
        target.TryShootWeapon(pod, target.transform.position + target.transform.forward * 1000);
        Host.Frames(1);
        var rocket = Object.FindObjectOfType<HardProjectileBehaviour>();
        Assert.Equal(94f, rocket.GetComponent<Rigidbody>().velocity.magnitude, 1);
    }

    // J8: the target's shield (from its loadout: ShieldMount -> Shield.Init -> ShieldBehaviour.Init) sits under its
    // ShieldPivot on the Shield layer. It starts down and comes up after repairTimeout (5 s) at repairStartAmount (10%
    // of 300). Shot to 0 it goes down (its collider off), comes back 5 s later at 30 and regenerates (15/s, slowing
    // near full) to its maximum.
    [Fact]
    public void ShieldGoesDownAndComesBackAfterItsRepairTimeout()
    {
        ShipBehaviour target;
        Fight(out target);
        var shield = target.GetComponent<ShieldBehaviour>();
        Assert.Equal("ShieldPivot", shield.shieldObject.transform.parent.name);
        Assert.Equal(LayerMask.NameToLayer("Shield"), shield.shieldObject.layer);
        Assert.Equal(0f, shield.currAmount);
        Assert.InRange(FramesUntil(() => shield.currAmount > 0), 250, 253);
        Assert.Equal(30f, shield.currAmount);

        Game.Run("frames 50", "hold Mouse1 30", "frames 10");
        Assert.Equal(0f, shield.currAmount);
        Assert.False(shield.shieldCollider.enabled);
        int down = FramesUntil(() => shield.shieldCollider.enabled);
        Assert.InRange(down, 200, 250);
        Assert.Equal(30f, shield.currAmount);
        Game.Run("frames 50");
        Assert.Equal(30f + 15f, shield.currAmount, 1);
        Game.Run("frames 1200");
        Assert.InRange(shield.currAmount, 299.5f, 300f);
    }

    // J9: the ship launches with an empty power core, which regenerates 100/s and heats the ship (5/s; above 1 the ship
    // sheds 25/s). One volley draws 2 x 5 power and puts 15 heat on each gun mount. The right mount loses only the 4/s
    // its chaingun takes away; the left one also has a Cooler Mk1: 0.666 s after the shot it cools 20/s more, drawing
    // 1 power per 4 heat, down to 0.
    [Fact]
    public void CorePowersShotsAndCoolersCoolTheirMountsWithPower()
    {
        ShipBehaviour target;
        var me = Fight(out target);
        Game.Run("frames 100");
        Assert.Equal(200f, me.currPower, 2);
        Assert.InRange(me.temperature, 0.4f, 1.1f);

        Game.Run("click 1");
        Assert.Equal(200f + 2 * 2 - 2 * 5, me.currPower, 2);
        Assert.All(me.ship.weaponMounts, m => Assert.Equal(15f - 2 * 0.08f, m.heat.curr, 2));

        Game.Run("frames 80");
        Assert.Equal(0f, me.ship.weaponMounts[0].heat.curr);
        Assert.Equal(15f - 82 * 0.08f, me.ship.weaponMounts[1].heat.curr, 2);
        Assert.Equal(194f + 80 * 2 - 26 * 0.1f, me.currPower, 1);
    }

    // J10: the player's guns bring the target's shield and armor to 0 and it dies once (both guns' rounds hit in the
    // same steps): the killer's ship gets OnKillObject, the player the reward (the Wraith's price), the kill list a
    // line (victim, killer); the ship leaves Engine.activeShips and goes back to its pool (inactive).
    [Fact]
    public void AKillPaysTheRewardOnceAndRemovesTheShip()
    {
        ShipBehaviour target;
        var me = Fight(out target);
        var kills = me.gameObject.AddComponent<KillLog>();
        Game.Run("frames 300");
        int money = Player.local.money;
        var killed = target;

        Game.Run("hold Mouse1 300", "frames 10");
        Assert.False(target.gameObject.activeSelf);
        Assert.Equal(new[] { me }, Engine.inst.activeShips);
        Assert.Same(killed, kills.killed);
        Assert.Equal(money + 35000, Player.local.money);
        var line = KillUI.local.transform;
        Assert.Equal(1, line.childCount);
        Assert.Equal("Wraith(Clone)", line.GetChild(0).GetComponent<Text>().text);
        Assert.Equal(Player.local.name, line.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text);
    }

    // J10: the player's own ship dies (Ctrl+K): after the ship selection dialog the respawn prompt fades in (1 s); a
    // click then respawns the player (Player.Respawn) in a new ship of its type.
    [Fact]
    public void OwnShipsDeathOffersARespawn()
    {
        ShipBehaviour target;
        var me = Fight(out target);
        Game.Run("frames 10");
        Input.PressKey(KeyCode.LeftControl);
        Game.Run("key K");
        Input.ReleaseKey(KeyCode.LeftControl);
        Assert.True(me == null);
        Assert.Equal(new[] { target }, Engine.inst.activeShips);

        var prompt = PlayerShipUI.local.rspwnMsgCG;
        Game.Run("frames 80");
        Assert.Equal(1f, prompt.alpha);
        Assert.True(prompt.blocksRaycasts);
        Assert.Equal(1f, ShipSelectionDialog.inst.GetComponent<CanvasGroup>().alpha);

        Game.Run("click 0");
        var ship = Player.local.shipBehaviour;
        Assert.True(ship != null);
        Assert.Equal("Chimera", ship.ship.name);
        Assert.Contains(ship, Engine.inst.activeShips);
        Assert.Equal(0f, prompt.alpha);
        Game.Run("frames 5");
        Assert.Same(ship, PlayerShipUI.local.behaviour);
    }

    // Damage with shields takes the shield first: what exceeds it goes to the armor and the shield is 0; with the shield
    // at 0 all goes to the armor. Damage ignoring shields goes straight to the armor.
    [Fact]
    public void DamageTakesTheShieldFirstThenTheArmor()
    {
        ShipBehaviour target;
        var me = Fight(out target);
        Game.Run("frames 1");
        var shield = target.GetComponent<ShieldBehaviour>();
        var gun = (Weapon)Assets.Component("Chaingun");
        shield.currAmount = 50;
        target.Damage(me, gun, gun.projectile, 30, false);
        Assert.Equal(new[] { 20f, 1500f }, new[] { shield.currAmount, target.armor });
        target.Damage(me, gun, gun.projectile, 30, false);
        Assert.Equal(new[] { 0f, 1490f }, new[] { shield.currAmount, target.armor });
        target.Damage(me, gun, gun.projectile, 30, false);
        Assert.Equal(new[] { 0f, 1460f }, new[] { shield.currAmount, target.armor });
        shield.currAmount = 50;
        target.Damage(me, gun, gun.projectile, 30);
        Assert.Equal(new[] { 50f, 1430f }, new[] { shield.currAmount, target.armor });
    }

    // Lethal damage without a damager (from the surroundings) kills the ship, through the armor or the downed shield.
    [Fact]
    public void LethalDamageWithoutADamagerKillsTheShip()
    {
        ShipBehaviour target;
        var me = Fight(out target);
        Game.Run("frames 1");
        target.Damage(null, null, null, 1000000000, false);
        me.Damage(null, null, null, 1000000000, true);
        Game.Run("frames 2");
        Assert.False(target.gameObject.activeSelf);
        Assert.True(me == null);
        Assert.Empty(Engine.inst.activeShips);
    }

    // The damage is scaled by the weapon's class against the target's ship class: missiles do 1.5 times against a light
    // corvette, guns always 1; without a weapon it is unscaled.
    [Fact]
    public void ShipClassModifiesTheDamage()
    {
        ShipBehaviour target;
        var me = Fight(out target);
        Game.Run("frames 1");
        target.ship.shipClass = ShipClass.LIGHT_CORVETTE;
        var pod = (Weapon)Assets.Component("Rocket Pod");
        var gun = (Weapon)Assets.Component("Chaingun");
        target.Damage(me, pod, pod.projectile, 100);
        Assert.Equal(1500f - 150f, target.armor);
        target.Damage(me, gun, gun.projectile, 100);
        Assert.Equal(1500f - 250f, target.armor);
        target.Damage(me, null, null, 100);
        Assert.Equal(1500f - 350f, target.armor);
    }

    // A shot needs its weapon's power per shot (5): with 4.9 nothing fires (no round, no ammo, no heat); with 5 it
    // fires and the power is used up.
    [Fact]
    public void NoShotWithoutEnoughPower()
    {
        ShipBehaviour target;
        var me = Fight(out target);
        Game.Run("frames 1");
        var mount = me.ship.weaponMounts[0];
        int ammo = Ammo(me);
        me.currPower = 4.9f;
        me.TryShootWeapon(0, target.transform.position);
        Assert.Equal(new object[] { ammo, 0f }, new object[] { Ammo(me), mount.heat.curr });
        Assert.Empty(Object.FindObjectsOfType<ProjectileBehaviour>());

        me.currPower = 5f;
        me.TryShootWeapon(0, target.transform.position);
        Assert.Equal(new object[] { ammo - 1, 15f, 0f }, new object[] { Ammo(me), mount.heat.curr, me.currPower });
    }

    // The HUD's weapon rows follow the mounted weapons: a weapon set on an armed mount takes the old one's row; one added
    // to an armed mount while the HUD is not there yet replaces the old one all the same.
    [Fact]
    public void WeaponRowsFollowTheMountedWeapons()
    {
        ShipBehaviour target;
        var me = Fight(out target);
        Game.Run("frames 1");
        var mounts = me.ship.weaponMounts;
        var gun = (Weapon)ShipComponent.CreateInstanceFrom(Assets.Component("Chaingun"));
        mounts[0].MountedWeapon = gun;
        Assert.Equal(new[] { mounts[1].MountedWeapon, gun }, PlayerShipUI.local.weaponTrackers.Select(w => w.data));

        var hud = PlayerShipUI.local;
        PlayerShipUI.local = null;
        var pod = ShipComponent.CreateInstanceFrom(Assets.Component("Rocket Pod"));
        Assert.True(mounts[1].AddChild(pod));
        PlayerShipUI.local = hud;
        Assert.Same(pod, mounts[1].MountedWeapon);
    }

    // A ship type whose mount comes with a weapon: the ship's own copy of the weapon is its mount's child (the mount its
    // parent), so the HUD's weapon row reads its heat and the weapon cools its mount (4/s).
    [Fact]
    public void AWeaponMountedByTheShipTypeIsItsMountsChild()
    {
        Game.FreeFlight();
        Engine.inst.spawnerEnabled = false;
        var type = Object.Instantiate(Assets.ships[1]);
        type.weaponMounts[1] = Object.Instantiate(type.weaponMounts[1]);
        type.weaponMounts[1].MountedComponent = Assets.Component("Chaingun");
        Player.local.SpawnAs(type);
        var mount = Player.local.shipBehaviour.ship.weaponMounts[1];
        Assert.Same(mount, mount.MountedWeapon.Parent);
        Assert.Contains(mount.MountedWeapon, mount.children);
        Assert.NotSame(Assets.Component("Chaingun"), mount.MountedWeapon);

        mount.heat.curr = 10;
        Game.Run("frames 25");
        Assert.Equal(10f - 25 * 0.08f, mount.heat.curr, 2);
        Assert.False(Game.Logged("WeaponTrackerGUIBehaviour"));
    }

    static int FramesUntil(System.Func<bool> done)
    {
        int n = 0;
        for (; n < 1000 && !done(); n++) Host.Frames(1);
        return n;
    }
}
