// Stand-in for UnityEngine.ScriptableObject and TextAsset (Unity engine): data assets.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// Text only; Unity's TextAsset also exposes the raw bytes.
        /// </summary>
        public string text { get; }
    }
}
