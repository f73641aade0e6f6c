/*
 * A Timeline control hook that plays a sound effect through SEPlayer when a control clip starts.
 * Timeline calls the ITimeControl methods on this component.
 */
using UnityEngine.Timeline;
using TelvaBex;

namespace TelvaBex
{
    // MonoBehaviour上で宣言されているとInterface経由で検索（？）して、
    // ITimeControl のコールバックにしてくれる。
    public class TimelinePlayablePlaySE : UnityEngine.MonoBehaviour, ITimeControl
    {
        [UnityEngine.SerializeField] private string fileName;

        public string FileName {
            get {
                return this.fileName;
            }

            set {
                this.fileName = value;
            }
        }

        public void SetTime( double time )
        {
        }

        public void OnControlTimeStart()
        {
            // Uses IsNullInstance, which never searches the scene, so nothing plays before an
            // SEPlayer has registered.
            if( SingletonMonoBehaviour<SEPlayer>.IsNullInstance ) {
                return;
            }

            // Always plays on one-shot channel 0, overlapping anything already playing there.
            SEPlayer.Instance.PlayOneShot( 0, this.fileName );
        }

        public void OnControlTimeStop()
        {
        }
    }
}
