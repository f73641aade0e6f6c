// Stand-in for DOTween's hidden runner component: the engine calls its Update every frame, and it
// advances the running tweens.
using UnityEngine;

namespace DG.Tweening
{
    internal sealed class TweenRunner : MonoBehaviour
    {
        private void Update()
        {
            DOTween.UpdateAll();
        }
    }
}
