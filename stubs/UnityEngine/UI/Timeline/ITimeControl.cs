// Stand-in for UnityEngine.Timeline.ITimeControl (Unity Timeline): a script driven by a timeline's
// control track.
namespace UnityEngine.Timeline
{
    public interface ITimeControl
    {
        void SetTime(double time);

        void OnControlTimeStart();

        void OnControlTimeStop();
    }
}
