// The start: does Unity's part of a host. It registers the scenes "title" and "main" (built in code, as
// Unity's scene files would hold them), loads "title", runs the frame loop and feeds keyboard and mouse from
// commands typed on standard input, one a line.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Host.Start must come before the first command, and Host.Stop runs once the loop ends,
        /// whether input ran out or Loop.quit was set; the exit code is always 0.
        /// </summary>
        public static int Main(string[] args)
        {
            Host.Start();
            string line;
            while (!Loop.quit && (line = Console.ReadLine()) != null) Host.Run(line, Console.Out);
            Host.Stop();
            return 0;
        }
    }

    public static class Host
    {
        // Registers the scene builders and loads the first scene, as Unity does at start.
        public static void Start()
        {
            Assets.Create();
            SceneManager.builders["title"] = TitleScene.Build;
            SceneManager.builders["main"] = MainScene.Build;
            SceneManager.LoadScene("title");
        }

        // Unity's part at quit: every object is destroyed (OnDestroy runs).
        public static void Stop() { Loop.Shutdown(); }

        /// <summary>
        /// Stops early when a frame sets Loop.quit, so Frames(5) with a quit during the second
        /// frame runs just two frames.
        /// </summary>
        public static void Frames(int n)
        {
            for (int i = 0; i < n && !Loop.quit; i++) Loop.Frame();
        }

        static GameObject UI(string name)
        {
            var go = EventSystem.FindByName(name);
            // Run turns this ArgumentException into a "? cannot read" reply instead of ending the
            // program.
            if (go == null) throw new ArgumentException("no UI object named " + name);
            return go;
        }

        static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }
        /// <summary>
        /// Invariant culture, so "0.5" reads the same under any system locale.
        /// </summary>
        static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        public static void Run(string line, TextWriter output)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            var w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // press and point take the whole rest of the line as one UI object name, so a name
            // with spaces stays one word; both keywords are five letters plus a space, hence
            // Substring(6).
            if (w[0] == "press" || w[0] == "point") w = new[] { w[0], line.Substring(6).Trim() };
            try
            {
                // The case key pairs the command with its word count, e.g. "hold Space 10" gives
                // "hold/3"; a wrong count falls through to default.
                switch (w[0] + "/" + w.Length)
                {
                    case "frames/2": Frames(int.Parse(w[1])); break;
                    // The key is down for one frame and up in the next, so a tap spans two frames.
                    case "key/2": Input.PressKey(Key(w[1])); Frames(1); Input.ReleaseKey(Key(w[1])); Frames(1); break;
                    case "chord/3": Input.PressKey(Key(w[1])); Input.PressKey(Key(w[2])); Frames(1); Input.ReleaseKey(Key(w[1])); Input.ReleaseKey(Key(w[2])); Frames(1); break;
                    case "hold/3": Input.PressKey(Key(w[1])); Frames(int.Parse(w[2])); Input.ReleaseKey(Key(w[1])); Frames(1); break;
                    // axis and mouse only set input state and run no frame; the value takes effect
                    // in the next frame a later command runs.
                    case "axis/3": Input.SetAxis(w[1], Num(w[2])); break;
                    case "button/2": Input.PressButton(w[1]); Frames(1); break;
                    case "mouse/3": Input.SetMousePosition(new Vector2(Num(w[1]), Num(w[2]))); break;
                    case "click/2":
                        int b = int.Parse(w[1]);
                        // The click goes first to the UI object the pointer is over, if any; then
                        // the button is pressed for one frame and released in the next.
                        var hovered = EventSystem.Pointer.pointerEnter;
                        if (hovered != null) EventSystem.Click(hovered, b);
                        Input.PressMouse(b); Frames(1); Input.ReleaseMouse(b); Frames(1);
                        break;
                    case "scroll/2": Input.SetScroll(Num(w[1])); Frames(1); break;
                    case "point/2": EventSystem.Point(UI(w[1])); Frames(1); break;
                    case "press/2": EventSystem.Click(UI(w[1]), 0); Frames(1); break;
                    case "drag/3": EventSystem.Drag(UI(w[1]), UI(w[2])); Frames(1); break;
                    case "screen/1": output.WriteLine(Screen.Print()); break;
                    case "quit/1": Application.Quit(); break;
                    default: output.WriteLine("? cannot read: " + line); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
            {
                output.WriteLine("? cannot read: " + line + " (" + e.Message + ")");
            }
        }
    }
}
