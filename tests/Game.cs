using System;
using System.IO;
using Example;
using UnityEngine;

// A fresh game per test: the stand-in starts over, saves go to a new temporary folder, the host loads "title".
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
        Debug.quiet = true;
        Host.Start();
    }

    public static string Run(params string[] lines)
    {
        var output = new StringWriter();
        foreach (var line in lines) Host.Run(line, output);
        return output.ToString();
    }

    public static bool Logged(string text) { return Debug.history.Exists(l => l.Contains(text)); }
}
