using System;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The stand-in's "build settings": every public static builder method of Scenes is the scene
    /// of the same name (GameStart, Common, Title, ...).
    /// </summary>
    public static partial class Scenes
    {
        public static void Register()
        {
            foreach (var method in typeof(Scenes).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (method.GetParameters().Length == 0 && method.ReturnType == typeof(void) && method.Name != nameof(Register))
                {
                    Engine.RegisterScene(method.Name, (Action)method.CreateDelegate(typeof(Action)));
                }
            }
        }
    }
}
