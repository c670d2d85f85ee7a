using System;
using System.IO;
using Example;
using UnityEngine;

// A fresh game per test, as a new process: the stand-in and the game's statics start over, saves go to a new
// temporary folder, the host loads "title".
static class Game
{
    public static string DataPath;

    public static void Start()
    {
        Loop.Reset();
        DataPath = Path.Combine(Path.GetTempPath(), "vs-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        VS.UI.PlayMenu.saveDir = Path.Combine(DataPath, "Saves") + Path.DirectorySeparatorChar;
        VS.UI.PlayMenu.saveToLoad = null;
        VS.UI.Windows.VSWindow.current = null;
        VS.UI.Windows.VSWindow.stack.Clear();
        typeof(VS.Sensor.SensorBehaviour).GetField("nextUpdaterSchedule", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0);
        Debug.quiet = true;
        Host.Start();
    }

    // Free Flight's main scene as New Game loads it (host mode, past the host search).
    public static void FreeFlight()
    {
        Start();
        VS.UI.PlayMenu.saveToLoad = null;
        VS.Engine.szenario = Assets.szenarios[1];
        UnityEngine.SceneManagement.SceneManager.LoadScene("main");
        Host.Frames(60);
    }

    // Free Flight through the title menu, the spawner off, the Chimera launched as ShipSelectionDialog.Launch does.
    public static VS.Player Launch()
    {
        Start();
        Run("frames 5", "key S", "key Return", "frames 40", "press Szenario", "press Item 1: Free Flight", "press Start", "frames 200");
        VS.Engine.inst.spawnerEnabled = false;
        VS.Player.local.SpawnAs(Assets.ships[0]);
        Run("frames 5");
        return VS.Player.local;
    }

    public static string Run(params string[] lines)
    {
        var output = new StringWriter();
        foreach (var line in lines) Host.Run(line, output);
        return output.ToString();
    }

    public static bool Logged(string text) { return Debug.history.Exists(l => l.Contains(text)); }
}
