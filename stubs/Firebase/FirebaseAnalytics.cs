// Stand-in for Firebase.Analytics.FirebaseAnalytics (Firebase Unity SDK): no analytics server here.
// Each event and screen change is kept in an in-memory list (read by tests) and written with
// Debug.Log. Entries read "event NAME(key=value, ...)" and "screen NAME (CLASS)".
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string EventSelectContent = "select_content";
        public const string ParameterContentType = "content_type";
        public const string ParameterItemId = "item_id";

        private static readonly List<string> logged = new List<string>();

        /// <summary>Everything sent since the last reset, oldest first (for tests).</summary>
        public static IReadOnlyList<string> Logged
        {
            get { return logged; }
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            var texts = new List<string>();
            if (parameters != null)
            {
                foreach (Parameter parameter in parameters)
                {
                    if (parameter != null)
                    {
                        texts.Add(parameter.ToString());
                    }
                }
            }
            Record("event " + name + "(" + string.Join(", ", texts) + ")");
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Record("screen " + screenName + " (" + screenClass + ")");
        }

        /// <summary>Clears the list (the engine's reset calls this).</summary>
        internal static void ResetState()
        {
            logged.Clear();
        }

        private static void Record(string entry)
        {
            logged.Add(entry);
            Debug.Log("<Firebase stand-in> " + entry);
        }
    }
}
