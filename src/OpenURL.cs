/*
 * Opens a URL stored on the component when Run is called, for example from a button event.
 */
using UnityEngine;

namespace TelvaBex
{
    public class OpenURL : MonoBehaviour
    {
        [SerializeField] string urlNameForIOS = string.Empty;
        [SerializeField] string urlNameForAndroid = string.Empty;

        public string URLNameForIOS
        {
            get { return urlNameForIOS; }
            set { urlNameForIOS = value; }
        }

        public string URLNameForAndroid
        {
            get { return urlNameForAndroid; }
            set { urlNameForAndroid = value; }
        }

        public void Run()
        {
            var url = string.Empty;

            // Run uses the Android entry when it is non-empty, and otherwise passes an empty
            // string.
            if (urlNameForAndroid.Length > 0)
            {
                url = urlNameForAndroid;
            }

            Application.OpenURL(url);
        }
    }
}
