// Stand-in for UnityEngine.EventSystems.RaycastResult (Unity UI): one UI object hit by
// EventSystem.RaycastAll.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}
