// Stand-in for UnityEngine.Application and RuntimePlatform (Unity engine): the player's settings.
// There is no browser here: OpenURL logs the address and keeps it for the host and tests.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        LinuxPlayer = 13,
    }

    public static class Application
    {
        private static readonly List<string> openedURLs = new List<string>();

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        // The setter is the host's handle (the build's version setting).
        public static string version { get; set; } = string.Empty;

        public static string persistentDataPath { get; private set; } = string.Empty;

        public static int targetFrameRate { get; set; } = -1;

        // Host handle: the addresses OpenURL was given since the last Engine.Reset.
        public static IReadOnlyList<string> OpenedURLs
        {
            get { return openedURLs; }
        }

        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Debug.Log("OpenURL: " + url);
        }

        internal static void ResetState(string dataPath)
        {
            persistentDataPath = dataPath;
            version = string.Empty;
            targetFrameRate = -1;
            openedURLs.Clear();
        }
    }
}
