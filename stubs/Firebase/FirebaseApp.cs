// Stand-in for Firebase.FirebaseApp, Firebase.LogLevel and Firebase.DependencyStatus (Firebase Unity
// SDK): there is no native SDK to check, so the dependency check answers Available at once.
using System.Threading.Tasks;

namespace Firebase
{
    public enum LogLevel
    {
        Info,
        Error,
    }

    public enum DependencyStatus
    {
        Available,
    }

    public sealed class FirebaseApp
    {
        private FirebaseApp()
        {
        }

        public static LogLevel LogLevel { get; set; } = LogLevel.Info;

        /// <summary>
        /// An already completed task. Like the real one, a ContinueWith on it runs on a thread-pool
        /// thread, so its result reaches the game shortly after, not within this call.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}
