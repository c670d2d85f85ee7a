using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using VS;
using VS.Shields;
using VS.Ships;
using VS.UI;
using VS.Weapons;
using Xunit;

public class CombatTests
{
    // Free Flight's main scene (host mode), the Chimera launched and armed as the tutorial arms it (two chainguns, 800
    // rounds), and a Wraith spawned by the game's spawner 60 units ahead, facing it, without AI (its loadout: shield,
    // chaingun, rocket pod).
    static ShipBehaviour Fight(out ShipBehaviour target)
    {
        Game.Start();
        PlayMenu.saveToLoad = null;
        Engine.szenario = Assets.szenarios[1];
        SceneManager.LoadScene("main");
        Host.Frames(60);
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

    // J7: a rocket (hard projectile) speeds up from its launcher and hits: fired by the target at the player's ship
    // (no shield) it takes the rocket pod's 120 damage off the armor. The next one, shot at by the chainguns, is shot
    // down (50 health, 20 a round) and does no harm.
    [Fact]
    public void RocketsHitAndCanBeShotDown()
    {
        ShipBehaviour target;
        var me = Fight(out target);
        Game.Run("frames 300");
        int pod = target.ship.weaponMounts.FindIndex(m => m.MountedWeapon.name == "Rocket Pod");

        target.TryShootWeapon(pod, me.transform.position);
        System.IO.File.WriteAllText("/tmp/j7/r.txt", "rockets " + Object.FindObjectsOfType<HardProjectileBehaviour>().Length + " auth " + target.hasAuthority + " " + string.Join("|", Debug.history.Where(l => l.Contains("Error") || l.Contains("Warn")).Distinct()));
        Game.Run("frames 60");
        Assert.Equal(1000f - 120f, me.armor);

        target.TryShootWeapon(pod, me.transform.position);
        var rocket = Object.FindObjectOfType<HardProjectileBehaviour>();
        float health = rocket.health;
        System.IO.File.AppendAllText("/tmp/j7/r.txt", "\nfound " + (rocket != null) + " " + rocket.transform.position + " all " + string.Join(",", GameObject.all.Where(g => g.name.StartsWith("Rocket")).Select(g => g.name + g.activeInHierarchy + g.transform.position)) + " cd " + target.mounts[pod].cooldown);
        for (int i = 0; i < 60 && rocket != null; i++)
        {
            me.ShootAllWeapons(rocket.transform.position);
            Host.Frames(1);
            if (rocket != null) health = rocket.health;
            System.IO.File.AppendAllText("/tmp/j7/r.txt", "\n" + i + " " + (rocket != null ? rocket.transform.position + " " + rocket.health : "gone") + " armor " + me.armor + " rounds " + string.Join(",", Object.FindObjectsOfType<ProjectileBehaviour>().Where(p => !(p is HardProjectileBehaviour)).Select(p => p.transform.position.ToString())));
        }
        Assert.True(rocket == null);
        Assert.True(health < 50f);
        Assert.Equal(1000f - 120f, me.armor);
    }

    [Fact]
    public void Measure()
    {
        ShipBehaviour target;
        var me = Fight(out target);
        var shield = target.GetComponent<ShieldBehaviour>();
        Game.Run("frames 300");
        float shieldBefore = shield.currAmount, power = me.currPower;
        int ammo = Ammo(me);
        Game.Run("hold Mouse1 30");
        var rounds = Object.FindObjectsOfType<ProjectileBehaviour>();
        System.IO.File.WriteAllText("/tmp/j7/m.txt", "shield " + shieldBefore + " power " + power + " -> " + me.currPower + " ammo " + (ammo - Ammo(me)) + " heat " + string.Join(",", me.ship.weaponMounts.Select(m => m.heat.curr)) + " rounds " + rounds.Length + " " + string.Join(",", rounds.Select(r => r.transform.position + "/" + r.GetComponent<Rigidbody>().velocity)));
        Game.Run("frames 10");
        System.IO.File.AppendAllText("/tmp/j7/m.txt", "\nshield " + shield.currAmount + " armor " + target.armor + " col " + shield.shieldCollider.enabled + " rt " + shield.repairTimeout);
    }
}
