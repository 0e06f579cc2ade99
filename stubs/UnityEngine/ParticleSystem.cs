// Stand-in for the Unity engine's ParticleSystem (state and module values only, no particles), written for this project's build.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField]
        private bool m_Playing;
        [SerializeField]
        private bool m_Paused;
        [SerializeField]
        private bool m_EmissionEnabled = true;
        [SerializeField]
        private MinMaxCurve m_EmissionRate = new MinMaxCurve(10f);
        [SerializeField]
        private bool m_ColorOverLifetimeEnabled;
        [SerializeField]
        private MinMaxGradient m_ColorOverLifetime = new MinMaxGradient(Color.white);

        public float startSpeed = 5f;
        public Color startColor = Color.white;

        protected ParticleSystem()
        {
        }

        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        public void Play()
        {
            m_Playing = true;
            m_Paused = false;
        }

        public void Pause()
        {
            if (m_Playing)
                m_Paused = true;
        }

        // No particles are simulated in this build.
        public void Emit(int count)
        {
        }

        // Module views write straight through to their particle system, as in Unity.
        public struct EmissionModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal EmissionModule(ParticleSystem particleSystem)
            {
                m_ParticleSystem = particleSystem;
            }

            public bool enabled
            {
                get { return m_ParticleSystem.m_EmissionEnabled; }
                set { m_ParticleSystem.m_EmissionEnabled = value; }
            }

            public MinMaxCurve rate
            {
                get { return m_ParticleSystem.m_EmissionRate; }
                set { m_ParticleSystem.m_EmissionRate = value; }
            }
        }

        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal ColorOverLifetimeModule(ParticleSystem particleSystem)
            {
                m_ParticleSystem = particleSystem;
            }

            public bool enabled
            {
                get { return m_ParticleSystem.m_ColorOverLifetimeEnabled; }
                set { m_ParticleSystem.m_ColorOverLifetimeEnabled = value; }
            }

            public MinMaxGradient color
            {
                get { return m_ParticleSystem.m_ColorOverLifetime; }
                set { m_ParticleSystem.m_ColorOverLifetime = value; }
            }
        }

        /// <summary>
        /// Holds only one constant; Unity's MinMaxCurve also carries a minimum, curves, a curve
        /// multiplier and a mode, and reads its constant through a constant property, which this
        /// stub lacks.
        /// </summary>
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField]
            private float m_ConstantMax;

            public MinMaxCurve(float constant)
            {
                m_ConstantMax = constant;
            }

            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
        }

        /// <summary>
        /// Stores its colour or gradient with no mode and nothing to read either back; Unity's
        /// MinMaxGradient exposes mode, color and gradient.
        /// </summary>
        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField]
            private Gradient m_GradientMax;
            [SerializeField]
            private Color m_ColorMax;

            public MinMaxGradient(Color color)
            {
                m_GradientMax = null;
                m_ColorMax = color;
            }

            public MinMaxGradient(Gradient gradient)
            {
                m_GradientMax = gradient;
                m_ColorMax = Color.black;
            }
        }
    }
}
