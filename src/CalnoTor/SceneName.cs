/*
 * Holds the scene names as constants, so every scene load shares one spelling.
 */
namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// シーン名の定数
    /// </summary>
    public static class SceneName
    {
        public const string Game = "Game";
        public const string Laboratory = "Laboratory";
        public const string ModeSelection = "ModeSelection";
    }
}
