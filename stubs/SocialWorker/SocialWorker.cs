// Stand-in for SWorker.SocialWorker (SocialWorker share plugin): there is no share sheet here.
// CreateChooser logs the message and the image path, and reports Success to the callback when one is
// given and the image file exists, else Error.
using System;
using System.IO;
using UnityEngine;

namespace SWorker
{
    public static class SocialWorker
    {
        public static void CreateChooser(string message, string imagePath, Action<SocialWorkerResult> onResult)
        {
            Debug.Log("<SocialWorker stand-in> share: " + message + " image: " + imagePath);
            if (onResult != null)
            {
                bool exists = !string.IsNullOrEmpty(imagePath) && File.Exists(imagePath);
                onResult(exists ? SocialWorkerResult.Success : SocialWorkerResult.Error);
            }
        }
    }
}
