// Stand-in for UnityEngine.Playables.PlayableDirector and PlayState (Unity Timeline): plays a
// timeline of `duration` seconds in scaled game time. The timeline asset is art and is not here:
// its length is a serialized value, and its control track is the list of objects in
// `controlTargets`, whose ITimeControl scripts get OnControlTimeStart, SetTime every frame and
// OnControlTimeStop, over the whole timeline. At the end the director stops and rewinds.
using System;
using System.Collections.Generic;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused = 0,
        Playing = 1,
    }

    public class PlayableDirector : Behaviour
    {
        [SerializeField]
        private double length;

        // Host handle: the objects on the timeline's control track.
        public List<GameObject> controlTargets = new List<GameObject>();

        // Playback state is not serialized: a clone starts stopped.
        [NonSerialized]
        private PlayState playState = PlayState.Paused;
        [NonSerialized]
        private double elapsed;
        [NonSerialized]
        private bool started;
        [NonSerialized]
        private List<ITimeControl> controlled = new List<ITimeControl>();

        // The setter is the host's handle (the length of the timeline asset).
        public double duration
        {
            get { return length; }
            set { length = value; }
        }

        public PlayState state
        {
            get { return playState; }
        }

        // Starts playing from the beginning on the next update; playing on if already playing.
        public void Play()
        {
            if (state == PlayState.Playing)
            {
                return;
            }
            playState = PlayState.Playing;
            elapsed = 0;
            started = false;
        }

        private void Update()
        {
            if (state != PlayState.Playing)
            {
                return;
            }
            if (!started)
            {
                started = true;
                controlled = FindControlled();
                foreach (var control in controlled)
                {
                    control.OnControlTimeStart();
                }
            }
            else
            {
                elapsed += Time.deltaTime;
            }
            if (elapsed < length)
            {
                foreach (var control in controlled)
                {
                    control.SetTime(elapsed);
                }
                return;
            }
            foreach (var control in controlled)
            {
                control.SetTime(length);
                control.OnControlTimeStop();
            }
            controlled = new List<ITimeControl>();
            playState = PlayState.Paused;
            elapsed = 0;
        }

        // The ITimeControl behaviours on the (active) control targets, in hierarchy order.
        private List<ITimeControl> FindControlled()
        {
            var found = new List<ITimeControl>();
            foreach (var behaviour in Engine.Live<MonoBehaviour>())
            {
                if (behaviour is ITimeControl control && controlTargets.Contains(behaviour.gameObject))
                {
                    found.Add(control);
                }
            }
            return found;
        }
    }
}
