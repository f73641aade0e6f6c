// Stand-in for UnityEngine.ParticleSystem (Unity engine): no particles are drawn; the system keeps
// its settings and, once played, is alive until its duration plus its longest start lifetime have
// passed in game time (Time.time), as the last particle emitted would then be gone. Module structs
// read and write through to their system, as Unity's do.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private float m_StartLifetimeMin = 5f;
        [SerializeField] private float m_StartLifetimeMax = 5f;
        [SerializeField] private bool m_ColorOverLifetimeEnabled;
        [SerializeField] private Gradient m_ColorOverLifetime;

        // Play state is not copied by Instantiate.
        [System.NonSerialized] private bool m_Played;
        [System.NonSerialized] private float m_PlayTime;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public ColorOverLifetimeModule colorOverLifetime
        {
            get { return new ColorOverLifetimeModule(this); }
        }

        // Starts (or restarts) emitting now.
        public void Play()
        {
            m_Played = true;
            m_PlayTime = Time.time;
        }

        public bool IsAlive()
        {
            return m_Played && Time.time - m_PlayTime < m_Duration + m_StartLifetimeMax;
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public float duration
            {
                get { return m_System.m_Duration; }
                set { m_System.m_Duration = value; }
            }

            public MinMaxCurve startLifetime
            {
                get { return new MinMaxCurve(m_System.m_StartLifetimeMin, m_System.m_StartLifetimeMax); }
                set
                {
                    m_System.m_StartLifetimeMin = value.constantMin;
                    m_System.m_StartLifetimeMax = value.constantMax;
                }
            }
        }

        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem m_System;

            internal ColorOverLifetimeModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled
            {
                get { return m_System.m_ColorOverLifetimeEnabled; }
                set { m_System.m_ColorOverLifetimeEnabled = value; }
            }

            public MinMaxGradient color
            {
                get { return new MinMaxGradient(m_System.m_ColorOverLifetime); }
                set { m_System.m_ColorOverLifetime = value.gradient; }
            }
        }

        // A value picked between two constants.
        public struct MinMaxCurve
        {
            private float m_Min;
            private float m_Max;

            public MinMaxCurve(float min, float max)
            {
                m_Min = min;
                m_Max = max;
            }

            public float constantMin
            {
                get { return m_Min; }
                set { m_Min = value; }
            }

            public float constantMax
            {
                get { return m_Max; }
                set { m_Max = value; }
            }
        }

        // A colour source for a module; here always a gradient.
        public struct MinMaxGradient
        {
            private Gradient m_Gradient;

            public MinMaxGradient(Gradient gradient)
            {
                m_Gradient = gradient;
            }

            public Gradient gradient
            {
                get { return m_Gradient; }
                set { m_Gradient = value; }
            }

            public static implicit operator MinMaxGradient(Gradient gradient)
            {
                return new MinMaxGradient(gradient);
            }
        }
    }
}
