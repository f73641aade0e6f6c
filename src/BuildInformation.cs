/*
 * Keeps a build's branch name, revision and date in a ScriptableObject asset and loads it by name
 * from Resources. BuildInformationDrawer reads it to show these details on screen.
 */
using UnityEngine;

namespace TelvaBex
{
    /// <summary>
    /// ビルドのバージョンを確認するための情報
    /// </summary>
    public class BuildInformation : ScriptableObject
    {
        public static readonly string ResourcePath = "BuildInformation";
        /// <summary>
        /// The asset sits in a Resources folder under the same name as ResourcePath, so Load finds
        /// the asset stored here.
        /// </summary>
        public static readonly string AssetPath = "Assets/TelvaBex/Resources/BuildInformation.asset";

        public string branchName;
        public string revision;
        public string date;
        public static BuildInformation Load()
        {
            // Resources.Load returns null when no such asset exists, so callers must check the
            // result.
            return Resources.Load<BuildInformation>(ResourcePath);
        }
    }
}
