using UnityEngine;

namespace Host
{
    /// <summary>The stand-in's "build settings": one builder per scene name.</summary>
    public static partial class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene("GameStart", GameStart);
            Engine.RegisterScene("Common", Common);
            Engine.RegisterScene("Title", Title);
        }
    }
}
