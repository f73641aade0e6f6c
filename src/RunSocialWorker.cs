/*
 * Takes a screenshot and opens the SocialWorker share chooser with it, along with a fixed message
 * and link. Run picks a file name and starts the coroutine, which waits for the file to exist
 * before sharing.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace TelvaBex
{
    public class RunSocialWorker : MonoBehaviour
    {
        bool isRunning = false;

        public void Run()
        {
            // Random.Range with ints excludes the maximum, so names run from screenshot1.png to
            // screenshot9999.png.
            string fileName = "screenshot" + Random.Range(1, 10000) + ".png";

            StartCoroutine(CaptureScreenshotAndSend(fileName));
        }

        IEnumerator CaptureScreenshotAndSend(string fileName)
        {
            // A call made while a capture is pending exits at once; the flag clears only after the
            // chooser is opened.
            if (isRunning)
            {
                yield break;
            }

            isRunning = true;

            string filePath = Path.Combine(Application.persistentDataPath, fileName);
            // Only the bare file name is passed; the loop below waits each frame until the image
            // appears under persistentDataPath.
            ScreenCapture.CaptureScreenshot(fileName);
            while (!File.Exists(filePath))
            {
                yield return null;
            }

            string msg = "#ポプテピピック ";
            string url = "http://www.studio.example/game";

            SWorker.SocialWorker.CreateChooser(msg + url, filePath, null);

            isRunning = false;
        }
    }
}
