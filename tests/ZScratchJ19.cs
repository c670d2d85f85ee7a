using Example;
using UnityEngine;
using VS.UI;
using Xunit;
using Xunit.Abstractions;
public class ZScratchJ19
{
    readonly ITestOutputHelper o; public ZScratchJ19(ITestOutputHelper o) { this.o = o; }
    string last = "?";
    void Step(int n)
    {
        for (int i = 0; i < n; i++)
        {
            Host.Frames(1);
            var d = Dialog.inst;
            var s = d == null ? "-" : (d.CurrentPage == null ? "null" : (d.CurrentPage.GetID() + ":" + (d.CurrentPage.text ?? "").Substring(0, System.Math.Min(30, (d.CurrentPage.text ?? "").Length))));
            if (s != last) { o.WriteLine(Time.frameCount + " t=" + Time.time + " " + s + " ic=" + (VS.Controllers.PlayerShipController.local != null && VS.Controllers.PlayerShipController.local.inertiaCompensatorEnabled) + " fm=" + (VS.Controllers.PlayerShipController.local != null && VS.Controllers.PlayerShipController.local.freeModeEnabled) + (VS.Player.local != null && VS.Player.local.shipBehaviour != null ? " v=" + VS.Player.local.shipBehaviour.GetComponent<Rigidbody>().velocity + " w=" + VS.Player.local.shipBehaviour.GetComponent<Rigidbody>().angularVelocity.magnitude : "")); last = s; }
        }
    }
    void R(string line) { o.WriteLine(">> " + line); var w = line.Split(' '); if (w[0] == "frames") Step(int.Parse(w[1])); else { Game.Run(line); } }
    [Fact]
    public void Trace()
    {
        Game.Start();
        foreach (var l in System.IO.File.ReadAllLines("/tmp/j19/tut2.txt")) if (l.Trim().Length > 0 && !l.StartsWith("#")) R(l);
        foreach (var h in Debug.history) if (h.Contains("Error") || h.Contains("Exception") || h.Contains("Warn")) o.WriteLine("H " + h);
        var me = VS.Player.local.shipBehaviour;
        o.WriteLine("me " + me.transform.position + " fwd " + me.transform.forward + " inv " + string.Join(",", me.inventory.items.ConvertAll(i => i.type.name + " x" + i.amount)));
        foreach (var sb in Object.FindObjectsOfType<VS.Ships.ShipBehaviour>()) if (sb.gameObject.activeInHierarchy) o.WriteLine("ship " + sb.name + " " + sb.transform.position + " rot " + sb.transform.eulerAngles + " " + (sb == me));
        o.WriteLine("active " + VS.Engine.inst.activeShips.Count + " cam " + VS.SmoothFollow.inst.target.name + " mounted " + me.ship.weaponMounts.FindAll(m => m.MountedComponent != null).Count);
    }
}
