/*
 * Editor-created asset holding an ordered list of scene asset paths; SceneSequencer loads them in
 * order and makes the first one active.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelvaBex
{
    [CreateAssetMenu(menuName = "TelvaBex/SceneList")]
    public class SceneList : ScriptableObject
    {
        [SerializeField]
        private List<string> scenePaths;

        public List<string> ScenePaths
        {
            get
            {
                return scenePaths;
            }
        }
    }
}
