// Stand-in for UnityEngine.ScreenCapture (Unity engine): there is no renderer here, so a capture
// writes a blank 1x1 PNG placeholder at the end of the frame, a relative name under
// Application.persistentDataPath as on a phone.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        private const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=";
        private static readonly List<string> pending = new List<string>();

        public static void CaptureScreenshot(string filename)
        {
            pending.Add(Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename));
        }

        internal static void WritePending()
        {
            foreach (var path in pending)
            {
                try
                {
                    var folder = Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                    File.WriteAllBytes(path, Convert.FromBase64String(BlankPng));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            pending.Clear();
        }

        internal static void ResetState()
        {
            pending.Clear();
        }
    }
}
