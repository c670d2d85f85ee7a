using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using VS;
using VS.Shields;
using VS.Ships;
using VS.UI;
using VS.Weapons;
using Xunit;

public class CombatTests
{
    static void L(string s) { File.AppendAllText("/tmp/j7/log.txt", s + "\n"); }

    [Fact]
    public void Explore()
    {
        File.WriteAllText("/tmp/j7/log.txt", "");
        Game.Start();
        Game.Run("frames 5", "key S", "key Return", "frames 40", "press Szenario", "press Item 1: Free Flight", "press Start", "frames 200");
        Engine.inst.spawnerEnabled = false;
        Player.local.SpawnAs(Assets.ships[0]);
        Game.Run("frames 5");
        var me = Player.local.shipBehaviour;
        var gun = Engine.inst.componentDictionary.GetByComponentName("Chaingun");
        me.AutoEquipItem(ShipComponent.CreateInstanceFrom(gun));
        me.AutoEquipItem(ShipComponent.CreateInstanceFrom(gun));
        me.inventory.AddItem(Engine.inst.componentDictionary.GetByComponentName("Chaingun 120mm NATO"), 800);
        var enemy = Engine.inst.spawner.SpawnEnemyEntryAtPosition(Assets.ships[1], me.transform.position + new Vector3(0, 0, 60), Quaternion.LookRotation(Vector3.back), false);
        Game.Run("frames 400");
        L("me " + me.transform.position + " enemy " + enemy.transform.position + " armor " + enemy.armor);
        var sh = enemy.GetComponent<ShieldBehaviour>();
        L("shield " + (sh == null ? "none" : sh.currAmount + " rt " + sh.repairTimeout));
        for (int i = 0; i < me.ship.weaponMounts.Count; i++) { var m = me.ship.weaponMounts[i]; L("mount " + i + " " + m.MountedWeapon + " heat " + m.heat.curr + " children " + m.children.Count + " parent " + (m.MountedWeapon == null ? "-" : "" + m.MountedWeapon.Parent)); }
        L("power " + me.currPower + " temp " + me.temperature);
        Debug.history.Clear();
        L("cam " + Camera.main.transform.position + " fwd " + Camera.main.transform.forward);
        Game.Run("hold Mouse1 3");
        foreach (var go in GameObject.all.Where(g => g.name.StartsWith("Chaingun Round"))) L("proj " + go.transform.position + " v " + (go.GetComponent<Rigidbody>() ? go.GetComponent<Rigidbody>().velocity.ToString() : "-") + " layer " + go.layer);
        Game.Run("frames 2");
        foreach (var go in GameObject.all.Where(g => g.name.StartsWith("Chaingun Round"))) L("proj " + go.transform.position + " v " + (go.GetComponent<Rigidbody>() ? go.GetComponent<Rigidbody>().velocity.ToString() : "-"));
        foreach (var c in enemy.GetComponentsInChildren<Collider>()) L("enemy collider " + c.gameObject.name + " layer " + c.gameObject.layer + " en " + c.enabled + " b " + c.bounds.center + " " + c.bounds.extents);
        Game.Run("hold Mouse1 30");
        L("power " + me.currPower + " temp " + me.temperature);
        for (int i = 0; i < me.ship.weaponMounts.Count; i++) { var m = me.ship.weaponMounts[i]; L("mount " + i + " heat " + m.heat.curr); }
        Game.Run("frames 30");
        L("enemy armor " + enemy.armor + " shield " + (sh == null ? "none" : "" + sh.currAmount));
        var ammo = Engine.inst.componentDictionary.GetByComponentName("Chaingun 120mm NATO");
        L("ammo " + me.inventory.GetAmount<Ammo>(((Weapon)gun).ammoUsed) + " money " + Player.local.money + " active " + Engine.inst.activeShips.Count);
        Game.Run("hold Mouse1 400");
        L("enemy armor " + enemy.armor + " alive " + (enemy != null) + " money " + Player.local.money + " active " + Engine.inst.activeShips.Count + " kills " + GameObject.Find("KillUI").transform.childCount);
        L("ammo " + me.inventory.GetAmount<Ammo>(((Weapon)gun).ammoUsed) + " power " + me.currPower);
        for (int i = 0; i < me.ship.weaponMounts.Count; i++) { var m = me.ship.weaponMounts[i]; L("mount " + i + " heat " + m.heat.curr); }
        Game.Run("frames 100");
        for (int i = 0; i < me.ship.weaponMounts.Count; i++) { var m = me.ship.weaponMounts[i]; L("mount " + i + " heat " + m.heat.curr); }
        L(Game.Run("screen"));
        Debug.history.Clear();
        var oldShip = me.gameObject;
        Input.PressKey(KeyCode.LeftControl);
        Game.Run("key K");
        Input.ReleaseKey(KeyCode.LeftControl);
        L("own dead " + (oldShip == null) + " active " + Engine.inst.activeShips.Count + " money " + Player.local.money + " psui " + (PlayerShipUI.local != null));
        Game.Run("frames 150");
        L("rspwn alpha " + (PlayerShipUI.local == null ? "-" : PlayerShipUI.local.rspwnMsgCG.alpha + " " + PlayerShipUI.local.rspwnMsgCG.blocksRaycasts) + " dialog " + ShipSelectionDialog.inst.GetComponent<CanvasGroup>().alpha);
        L(Game.Run("screen"));
        PlayerShipUI.local.ShowRespawnMessage(true);
        Game.Run("frames 60", "click 0", "frames 5");
        L("respawned " + (Player.local.ship != null) + " psui " + (PlayerShipUI.local != null) + " ctrl " + Player.local.GetComponents<VS.Controllers.PlayerShipController>().Length);
        Game.Run("frames 5");
        foreach (var l in Debug.history.Distinct().Take(200)) L(l);
    }
}
