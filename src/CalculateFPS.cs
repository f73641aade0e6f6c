using UnityEngine;

namespace TelvaBex
{
    /// <summary>
    /// Counts frames over each second of unscaled time, for the debug overlay.
    /// </summary>
    public class CalculateFPS : MonoBehaviour
    {
        private int frameCount = 0;
        private float startTime = 0f;
        private int current = 0;

        /// <summary>
        /// The frames counted over the last whole second.
        /// </summary>
        public int Current
        {
            get { return current; }
        }

        private void Start()
        {
            startTime = Time.realtimeSinceStartup;
        }

        private void Update()
        {
            // realtimeSinceStartup ignores timeScale, so a paused game still shows its frame rate.
            // The frame that closes a window opens the next, so each window counts whole frames.
            if (Time.realtimeSinceStartup - startTime >= 1f)
            {
                current = frameCount;
                frameCount = 0;
                startTime = Time.realtimeSinceStartup;
            }

            frameCount++;
        }
    }
}
