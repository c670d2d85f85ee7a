using System.Linq;
using Example;
using UnityEngine;
using VS;
using VS.AI.Ships;
using VS.Ships;
using Xunit;

public class CameraTests
{
    static string MouseAt(Vector3 world) { var s = Camera.main.WorldToScreenPoint(world); return "mouse " + s.x + " " + s.y; }

    static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 0.1f, expected + " != " + actual); }

    // J13: the chase camera sits at the Chimera's camOffset (0, 2, -8) behind it; the wheel zooms it in (10 notches:
    // factor 1 - 0.3); a click on the ship targets it. Shift+C hands over to the RTS camera (straight above the
    // anchor at zoom 10, looking down at it), T tracks the target, a Space drag pans off it (tracking stops), and
    // Shift+C gives the chase camera back.
    [Fact]
    public void ChaseCameraFollowsAndZoomsShiftCSwitchesToTheRTSCameraAndBack()
    {
        var ship = Game.Launch().shipBehaviour.transform;
        var follow = SmoothFollow.inst;
        var rts = RTSCamera.inst;
        var cam = follow.transform;
        Game.Run("frames 100");
        Assert.Same(ship, follow.target);
        Near(ship.position + new Vector3(0, 2, -8), cam.position);

        Game.Run("scroll 10", "frames 100");
        Assert.Equal(0.7f, follow.zoomFactor, 3);
        Near(ship.position + new Vector3(0, 2, -8) * 0.7f, cam.position);
        Game.Run(MouseAt(ship.position), "click 0");
        Assert.Same(ship, PlayerShipUI.local.targets[0].t);

        Game.Run("chord LeftShift C", "frames 5");
        Assert.True(rts.enabled && !follow.enabled);
        Near(rts.anchor + new Vector3(0, 1, .5f).normalized * 10, cam.position);
        Game.Run("key T", "frames 100");
        Near(ship.position + new Vector3(0, 1, .5f).normalized * 10, cam.position);
        Game.Run("mouse 600 360", "hold Space 1", "frames 50");
        Assert.True(rts.trackedObject == null && (rts.anchor - ship.position).magnitude > 0.4f);

        Game.Run("chord LeftShift C", "frames 100");
        Assert.True(follow.enabled && !rts.enabled);
        Near(ship.position + new Vector3(0, 2, -8) * 0.7f, cam.position);
    }

    static Vector3 RTSView()
    {
        Game.Launch();
        Game.Run("chord LeftShift C", "frames 5");
        return RTSCamera.inst.anchor;
    }

    // J13: in the RTS view a click selects the ship under the cursor (it becomes the target and the HUD's owner); a
    // right click on a ship hostile to the selection replaces the selected ships' AI targets by that ship.
    [Fact]
    public void ClickSelectsAShipAndARightClickOrdersItToAttack()
    {
        var anchor = RTSView();
        var ally = Engine.inst.spawner.SpawnEnemyEntryAtPosition(Assets.ships[1], anchor + Vector3.left * 2, Quaternion.identity);
        var enemy = Engine.inst.spawner.SpawnEnemyEntryAtPosition(Assets.ships[1], anchor + Vector3.right * 2, Quaternion.identity);
        ally.faction = Assets.playerFaction;
        Game.Run("frames 2", MouseAt(ally.transform.position), "click 0");
        Assert.Same(ally.transform, PlayerShipUI.local.targets[0].t);
        Assert.Same(ally, PlayerShipUI.local.behaviour);

        Game.Run(MouseAt(enemy.transform.position), "click 1");
        var order = Assert.Single(ally.GetComponent<DefaultShipAIController>().targets);
        Assert.Same(enemy.transform, order.transform);

        // A right drag around two hostiles orders an attack on each.
        var second = Engine.inst.spawner.SpawnEnemyEntryAtPosition(Assets.ships[1], anchor + new Vector3(2, 0, -3), Quaternion.identity);
        Game.Run("frames 2");
        Vector3 a = enemy.screenPos, b = second.screenPos;
        Game.Run("mouse " + (System.Math.Min(a.x, b.x) - 60) + " " + (System.Math.Min(a.y, b.y) - 40));
        Input.PressMouse(1);
        Game.Run("frames 1", "mouse " + (System.Math.Max(a.x, b.x) + 60) + " " + (System.Math.Max(a.y, b.y) + 40), "frames 1");
        Input.ReleaseMouse(1);
        Game.Run("frames 1");
        Assert.Equal(new[] { enemy.transform, second.transform }, ally.GetComponent<DefaultShipAIController>().targets.Select(t => t.transform).OrderBy(t => t == second.transform));
    }

    // J13: a left drag around a ship above the screen's middle selects it (the box is in top-down pixels, the ship's
    // screen position bottom-up: RTSCamera flips it to compare).
    [Fact]
    public void ABoxDragSelectsTheShipsInside()
    {
        var anchor = RTSView();
        var ship = Engine.inst.spawner.SpawnEnemyEntryAtPosition(Assets.ships[1], anchor + Vector3.back * 3, Quaternion.identity, false);
        Game.Run("frames 2");
        var at = ship.screenPos;
        Assert.True(at.y > Screen.height / 2 + 40);

        Game.Run("mouse " + (at.x - 60) + " " + (at.y - 40));
        Input.PressMouse(0);
        Game.Run("frames 1", "mouse " + (at.x + 60) + " " + (at.y + 40), "frames 1");
        Input.ReleaseMouse(0);
        Game.Run("frames 1");
        Assert.Same(ship.transform, Assert.Single(PlayerShipUI.local.targets).t);
    }
}
