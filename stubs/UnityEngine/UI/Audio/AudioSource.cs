// Stand-in for UnityEngine.AudioSource (Unity audio): plays clips silently, keeping the playback
// state as Unity's does. The play position advances with unscaled time (Time.realtimeSinceStartup)
// times the pitch and is worked out whenever it is read; a clip that is not looping stops at its
// end, and one-shots play on beside the main clip until their own end.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField]
        private AudioClip m_Clip;

        [SerializeField]
        private float m_Volume = 1f;

        [SerializeField]
        private float m_Pitch = 1f;

        [SerializeField]
        private bool m_Loop;

        // Playback state is not serialized: a clone starts silent.
        [NonSerialized]
        private bool playing;
        // Seconds into the clip at the time `since`.
        [NonSerialized]
        private double position;
        [NonSerialized]
        private double since;
        // The times at which the one-shots still sounding end.
        [NonSerialized]
        private List<double> oneShotEnds = new List<double>();

        // Setting another clip stops the main clip.
        public AudioClip clip
        {
            get { return m_Clip; }
            set
            {
                Settle();
                if (!ReferenceEquals(value, m_Clip))
                {
                    m_Clip = value;
                    playing = false;
                    position = 0;
                }
            }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set
            {
                Settle();
                m_Pitch = Mathf.Clamp(value, -3f, 3f);
            }
        }

        public bool loop
        {
            get { return m_Loop; }
            set
            {
                Settle();
                m_Loop = value;
            }
        }

        // The play position of the main clip in seconds; 0 once it has stopped.
        public float time
        {
            get
            {
                Settle();
                return (float)position;
            }
            set
            {
                Settle();
                position = Math.Max(0.0, Math.Min(value, ClipLength()));
            }
        }

        public bool isPlaying
        {
            get
            {
                Settle();
                return playing || oneShotEnds.Count > 0;
            }
        }

        // Plays the clip from the position set through `time` (from the start if it was playing).
        // A disabled source or one without a clip plays nothing, as in Unity.
        public void Play()
        {
            Settle();
            if (!enabled || ReferenceEquals(m_Clip, null))
            {
                return;
            }
            if (playing)
            {
                position = 0;
            }
            m_Clip.dataLoaded = true;
            playing = true;
        }

        public void Stop()
        {
            Settle();
            playing = false;
            position = 0;
            oneShotEnds.Clear();
        }

        // Plays a clip once without touching `clip`, `time` or `loop`.
        public void PlayOneShot(AudioClip clip)
        {
            Settle();
            if (!enabled || ReferenceEquals(clip, null))
            {
                return;
            }
            clip.dataLoaded = true;
            oneShotEnds.Add(since + clip.length / Math.Abs((double)m_Pitch));
        }

        // Unity stops a source when it is disabled or its object deactivated.
        private void OnDisable()
        {
            Stop();
        }

        private double ClipLength()
        {
            return ReferenceEquals(m_Clip, null) ? 0.0 : m_Clip.length;
        }

        // Brings the play state up to the current time.
        private void Settle()
        {
            double now = Time.realtimeSinceStartup;
            if (playing)
            {
                double length = ClipLength();
                position += (now - since) * m_Pitch;
                if (m_Loop)
                {
                    position = length > 0 ? ((position % length) + length) % length : 0.0;
                }
                else if (position >= length || position < 0)
                {
                    playing = false;
                    position = 0;
                }
            }
            since = now;
            oneShotEnds.RemoveAll(end => end <= now);
        }
    }
}
