// Stand-in for UnityEngine.AudioListener (Unity audio): the ears of a camera. Nothing is heard;
// only its enabled switch (from Behaviour) is kept.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
    }
}
