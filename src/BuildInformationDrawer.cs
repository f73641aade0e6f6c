/*
 * Draws a debug overlay into a UI Text showing managed and total memory use, the frame rate from a
 * CalculateFPS component on the same object, and the build details from BuildInformation. In
 * non-debug builds the object destroys itself; otherwise it persists across scene loads. Start
 * builds the build-details line once, and UpdateText then rebuilds the whole text every frame in
 * one reused StringBuilder.
 */
using System.Text;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.UI;

namespace TelvaBex
{
    public class BuildInformationDrawer : MonoBehaviour
    {

        [SerializeField]
        private Text text = default;

        private BuildInformation buildInformation;
        private CalculateFPS calculateFPS;
        [SerializeField]
        private bool showMemory = true;
        [SerializeField]
        private bool showFPS = true;
        /// <summary>
        /// Set once in Start and appended unchanged on every frame.
        /// </summary>
        string buildInfoText = string.Empty;
        private StringBuilder stringBuilder = new StringBuilder();

        void Awake()
        {
            // Destroying the whole object in release builds removes the overlay, and Start and
            // Update never run.
            if (!Debug.isDebugBuild)
            {
                Destroy(this.gameObject);
                return;
            }

            DontDestroyOnLoad(this.gameObject);
        }

        private void Start()
        {
            // Start turns the Text on; if anything later disables it, UpdateText stops writing.
            text.enabled = true;

            buildInformation = BuildInformation.Load();

            if (buildInformation != null)
            {
                buildInfoText = string.Format("{0} {1} {2}", buildInformation.date, buildInformation.branchName, buildInformation.revision);
            }
            else
            {
                buildInfoText = "BuildInformation not find";
            }

            // GetComponent returns null when this object has no CalculateFPS, and the FPS line is
            // then skipped.
            calculateFPS = GetComponent<CalculateFPS>();
            UpdateText();
        }

        void Update()
        {
            UpdateText();
        }

        void UpdateText()
        {
            if (!text.enabled)
            {
                return;
            }

            // Setting Length to zero reuses the same buffer each frame instead of allocating a new
            // builder.
            stringBuilder.Length = 0;

            if (showMemory && Debug.isDebugBuild)
            {
                // The profiler values are bytes held as doubles, so the divisions below give
                // fractional megabytes: 52428800 bytes / 1048576 = 50.0 MB. If a total is 0, the
                // double percentage becomes NaN or infinity rather than throwing.
                double monoMemoryUsage = Profiler.GetMonoUsedSizeLong();
                double monoTotalMemory = Profiler.GetMonoHeapSizeLong();
                double allocatedMemory = Profiler.GetTotalAllocatedMemoryLong();
                double reservedMemory = Profiler.GetTotalReservedMemoryLong();

                stringBuilder.AppendFormat(
                    "mono: {0:f1} / {1:f1} MB ({2:f1}%)\n" +
                    "total: {3:f1} / {4:f1} MB ({5:f1}%)\n",
                    monoMemoryUsage / BytesPerMegabyte,
                    monoTotalMemory / BytesPerMegabyte,
                    monoMemoryUsage / monoTotalMemory * 100,
                    allocatedMemory / BytesPerMegabyte,
                    reservedMemory / BytesPerMegabyte,
                    allocatedMemory / reservedMemory * 100
                    );
            }

            // The bool conversion uses Unity's object check, so a destroyed component counts as
            // absent.
            if (showFPS && calculateFPS)
            {
                stringBuilder.AppendFormat("{0} FPS\n", calculateFPS.Current);
            }

            stringBuilder.Append(buildInfoText);

            text.text = stringBuilder.ToString();
        }

        /// <summary>
        /// 1024 × 1024 = 1048576 bytes per megabyte.
        /// </summary>
        const double BytesPerMegabyte = 1024d * 1024d;
    }
}
