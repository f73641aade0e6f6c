/*
 * Turns text commands into engine actions so a script can play the game. Boot prepares the data
 * directory and engine settings, registers the scene builders and loads GameStart. After that,
 * each line goes to Run, which splits it into a verb and an argument and dispatches it. Taps,
 * finger presses and waits all advance the game in fixed FrameTime steps. Tap and Show share
 * Find's name lookup and the same Button or EventTrigger rule, so the names Show lists are ones
 * Tap can press. Quit sends the background pause message and returns the engine's error count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The host's command interpreter. Program feeds it standard input; the tests drive it with the
    /// same commands, so a test runs a job the way the host does.
    /// </summary>
    public class Player
    {
        /// <summary>
        /// Every command that advances the game steps in this fixed increment, so a run never
        /// depends on real time.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        public const string Version = "1.0.0";

        private readonly bool debug;
        private readonly string dataDir;
        private readonly TextWriter output;

        public Player(bool debug, string dataDir, TextWriter output)
        {
            this.debug = debug;
            this.dataDir = dataDir;
            // A null writer becomes TextWriter.Null, so the writes in Run need no null check.
            this.output = output ?? TextWriter.Null;
        }

        /// <summary>Sets the engine up as the built game's settings would and loads GameStart.</summary>
        public void Boot()
        {
            Directory.CreateDirectory(dataDir);
            // The directory is created first, and its relative path is resolved against the
            // working directory at boot.
            Engine.Reset(Path.GetFullPath(dataDir));
            Engine.SetLayer(8, "Enemies");
            Application.version = Version;
            Debug.isDebugBuild = debug;
            Scenes.Register();
            Engine.LoadFirstScene("GameStart");
            // One frame is stepped after loading, as every command that acts on the game does.
            Frames(1);
        }

        /// <summary>Runs one command line; false on `quit`.</summary>
        public bool Run(string line)
        {
            // Splits into at most two parts, the verb and the rest. For example, "tap Play#2"
            // gives "tap" and "Play#2". Blank lines and lines starting with # are skipped.
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#"))
            {
                return true;
            }
            string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (parts[0])
            {
                // Tap steps its frame here, while down, move and up step theirs inside Finger.
                case "tap": Tap(arg); Frames(1); break;
                case "down": Finger(arg, Input.HostDown); break;
                case "move": Finger(arg, Input.HostMove); break;
                case "up": Finger(arg, Input.HostUp); break;
                // Converts seconds to whole frames, with at least one. For example, "wait 0.5"
                // gives 0.5 / (1/60) = 30 frames, and "wait 0" gives 1. The invariant culture
                // means the decimal point is always a dot.
                case "wait": Frames(Math.Max(1, (int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) / FrameTime))); break;
                case "show": output.Write(Show()); break;
                case "quit": return false;
                // An unknown verb is reported, and the loop goes on.
                default: output.WriteLine("unknown command: " + parts[0]); break;
            }
            return true;
        }

        /// <summary>The phone sends the app to the background (the game saves there); returns the error count.</summary>
        public int Quit()
        {
            // Pausing every object is the game's save path. The error count becomes Program's exit
            // code.
            Engine.SendToAll("OnApplicationPause", true);
            return Engine.ErrorCount;
        }

        public void Frames(int count)
        {
            // A zero or negative count steps nothing.
            for (int i = 0; i < count; i++)
            {
                Engine.Step(FrameTime);
            }
        }

        private void Finger(string arg, Action<float, float> press)
        {
            // The argument is "x y" in two invariant-culture floats; one frame follows the press.
            var xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            press(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
            Frames(1);
        }

        /// <summary>The K-th active object named NAME (with or without "(Clone)"), in hierarchy order.</summary>
        public static GameObject Find(string nameAndIndex)
        {
            // K is 1-based and defaults to 1. For example, "Enemy#2" is the second active object
            // named Enemy or Enemy(Clone). The result is null when there are fewer matches, and #0
            // behaves like #1 because Skip ignores a negative count.
            var parts = nameAndIndex.Split('#');
            int index = parts.Length > 1 ? int.Parse(parts[1]) : 1;
            return Engine.ActiveObjects()
                .Where(go => go.name == parts[0] || go.name == parts[0] + "(Clone)")
                .Skip(index - 1).FirstOrDefault();
        }

        /// <summary>Taps as the EventSystem does: an exception in a handler is logged, not thrown.</summary>
        private void Tap(string name)
        {
            try
            {
                TapObject(name);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        private void TapObject(string name)
        {
            var go = Find(name);
            if (go == null)
            {
                // No object has that name: it is an IMGUI button label.
                GUI.HostTap(name);
                return;
            }
            var button = go.GetComponent<Button>();
            // A disabled or non-interactable button falls through to the EventTrigger check.
            if (button != null && button.enabled && button.interactable)
            {
                button.onClick.Invoke();
                return;
            }
            var trigger = go.GetComponent<EventTrigger>();
            if (trigger != null)
            {
                // The host pointer is placed on the object before the handlers run.
                Input.HostPoint(go.transform.position.x, go.transform.position.y);
                var data = new PointerEventData(EventSystem.current) { position = go.transform.position };
                // Only PointerDown entries run. ToList snapshots them, so a handler that edits the
                // trigger list does not disturb the loop.
                foreach (var entry in trigger.triggers.Where(e => e.eventID == EventTriggerType.PointerDown).ToList())
                {
                    entry.callback.Invoke(data);
                }
            }
        }

        /// <summary>
        /// Mirrors TapObject's two object branches, so the taps line lists what Tap would act on.
        /// </summary>
        private static bool Tappable(GameObject go)
        {
            var button = go.GetComponent<Button>();
            return (button != null && button.enabled && button.interactable) || go.GetComponent<EventTrigger>() != null;
        }

        /// <summary>The loaded scenes, the texts on screen, the tappable names and the IMGUI labels.</summary>
        public string Show()
        {
            var sb = new System.Text.StringBuilder();
            // The active scene is marked with "*" in the scenes line.
            var active = SceneManager.GetActiveScene();
            var scenes = Enumerable.Range(0, SceneManager.sceneCount).Select(SceneManager.GetSceneAt)
                .Select(s => s == active ? s.name + "*" : s.name);
            sb.AppendLine("scenes: " + string.Join(" ", scenes));
            foreach (var go in Engine.ActiveObjects())
            {
                var text = go.GetComponent<Text>();
                var tmp = go.GetComponent<TMP_Text>();
                // A Text takes precedence over a TMP_Text. Newlines become " | ", so each text
                // stays on one output line.
                if (text != null && text.enabled)
                {
                    sb.AppendLine("text " + go.name + ": " + text.text.Replace("\n", " | "));
                }
                else if (tmp != null && tmp.enabled)
                {
                    sb.AppendLine("text " + go.name + ": " + tmp.text.Replace("\n", " | "));
                }
            }
            // Duplicate names appear once per object; reach the later ones with Name#K.
            sb.AppendLine("taps: " + string.Join(" ", Engine.ActiveObjects().Where(Tappable).Select(go => go.name)));
            sb.AppendLine("gui: " + string.Join(" | ", GUI.LastLabels));
            return sb.ToString();
        }
    }
}
