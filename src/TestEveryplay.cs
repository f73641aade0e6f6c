/*
 * Exposes public methods that forward BGM play and stop calls to the BGMPlayer singleton, and
 * record, stop-record and sharing-modal calls to the EveryPlayController singleton. Each method
 * takes at most a file name and passes fixed values for every other argument.
 */
using UnityEngine;

namespace TelvaBex
{
    public class TestEveryplay : MonoBehaviour
    {
        public void PlayBGM(string fileName)
        {
            SingletonMonoBehaviour<BGMPlayer>.Instance.Play(fileName, 1.0f, 1.0f, 1.0f, true);
        }

        public void StopBGM()
        {
            SingletonMonoBehaviour<BGMPlayer>.Instance.Stop(1.0f);
        }

        public void Record()
        {
            SingletonMonoBehaviour<EveryPlayController>.Instance.Record();
        }

        public void StopRecord()
        {
            SingletonMonoBehaviour<EveryPlayController>.Instance.StopRecord();
        }

        public void ShowSharingModal()
        {
            SingletonMonoBehaviour<EveryPlayController>.Instance.ShowSharingModal();
        }
    }
}
