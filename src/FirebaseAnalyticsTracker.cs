using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Firebase;
using Firebase.Analytics;

namespace TelvaBex
{
    public class FirebaseAnalyticsTracker : MonoBehaviour
    {
        private static readonly string LogPrefix = "<Analytics> ";
        private static bool isInitialized = false;

        private static string DebugPrefix
        {
            get { return Debug.isDebugBuild ? "[Dev] " : string.Empty; }
        }

        private class Argument
        {
            public string name;
            public Parameter[] parameters;
            public string debugContentType;
            public string debugItemId;
            public string screenName;
            public string screenClass;
        }

        static Queue<Argument> arguments = new Queue<Argument>();

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            arguments.Enqueue(new Argument()
            {
                name = name,
                parameters = parameters
            });
        }

        public static void LogEventSelectContent(string contentType, string itemId)
        {
            var type = DebugPrefix + contentType;

            var parameters = new Parameter[]{
                new Parameter (FirebaseAnalytics.ParameterContentType, type),
                new Parameter (FirebaseAnalytics.ParameterItemId, itemId)
            };

            var arg = new Argument()
            {
                name = FirebaseAnalytics.EventSelectContent,
                parameters = parameters
            };

            if (Debug.isDebugBuild)
            {
                arg.debugContentType = type;
                arg.debugItemId = itemId;
            }

            arguments.Enqueue(arg);
        }

        public static void SetCurrentScreen(string screenName)
        {
            var modified = DebugPrefix + screenName;
            var screenClass = modified;

            arguments.Enqueue(new Argument()
            {
                screenName = modified,
                screenClass = screenClass
            });
        }

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
        public static void LogFormat(string format, params object[] args)
        {
            Debug.LogFormat(LogPrefix + format, args);
        }

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
        public static void LogErrorFormat(string format, params object[] args)
        {
            Debug.LogErrorFormat(LogPrefix + format, args);
        }

        void Start()
        {
            FirebaseApp.LogLevel = Debug.isDebugBuild ? LogLevel.Info : LogLevel.Error;

            FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
            {
                var dependencyStatus = task.Result;
                if (dependencyStatus == DependencyStatus.Available)
                {
                    isInitialized = true;
                }
                else
                {
#if UNITY_EDITOR || DEVELOPMENT_BUILD
                    LogErrorFormat("Could not resolve all Firebase dependencies: {0}", dependencyStatus);
#endif
                }
            });

            StartCoroutine(SendAnalytics());
        }

        IEnumerator SendAnalytics()
        {
            yield return new WaitUntil(() => isInitialized);

            while (true)
            {
                if (arguments.Count > 0)
                {
                    var args = arguments.Dequeue();

                    if (!string.IsNullOrEmpty(args.name))
                    {
                        FirebaseAnalytics.LogEvent(args.name, args.parameters);
                    }
                    else if (!string.IsNullOrEmpty(args.screenName))
                    {
                        FirebaseAnalytics.SetCurrentScreen(args.screenName, args.screenClass);
                    }
                }

                yield return null;
            }
        }
    }
}
