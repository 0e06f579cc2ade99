// Stand-in for the Unity engine's audio types (AudioSource, AudioClip): plain holders that keep a playback clock, no sound, written for this project's build.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        private int m_Samples;
        private int m_Channels = 1;
        private int m_Frequency = 44100;

        private AudioClip()
        {
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Samples = lengthSamples;
            clip.m_Channels = channels;
            clip.m_Frequency = frequency;
            return clip;
        }

        // Length in seconds.
        public float length { get { return m_Frequency > 0 ? m_Samples / (float)m_Frequency : 0f; } }
    }

    // Plays nothing; keeps the state Unity reports. A source plays from Play until Stop, Pause or,
    // when not looping, the end of a clip whose length is known (game time, scaled by pitch).
    public class AudioSource : Behaviour
    {
        [SerializeField]
        private AudioClip m_Clip;
        [SerializeField]
        private float m_Volume = 1f;
        [SerializeField]
        private float m_Pitch = 1f;
        public bool loop;
        public bool mute;

        private bool m_Playing;
        private float m_StartPosition;
        private float m_StartTime;

        protected AudioSource()
        {
        }

        public AudioClip clip
        {
            get { return m_Clip; }
            set
            {
                if (m_Clip != value)
                    Stop();
                m_Clip = value;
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
                float position = time;
                m_Pitch = Mathf.Clamp(value, -3f, 3f);
                Seek(position);
            }
        }

        // Playback position in seconds.
        public float time
        {
            get
            {
                float position = m_StartPosition;
                if (m_Playing)
                    position += (Time.time - m_StartTime) * Math.Abs(m_Pitch);
                float length = m_Clip != null ? m_Clip.length : 0f;
                if (length > 0f)
                    position = loop ? Mathf.Repeat(position, length) : Math.Min(position, length);
                return position;
            }
            set
            {
                float length = m_Clip != null ? m_Clip.length : 0f;
                Seek(length > 0f ? Mathf.Clamp(value, 0f, length) : Math.Max(0f, value));
            }
        }

        private void Seek(float position)
        {
            m_StartPosition = position;
            m_StartTime = Time.time;
        }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Clip == null)
                    return false;
                if (loop || m_Clip.length <= 0f)
                    return true;
                float position = m_StartPosition + (Time.time - m_StartTime) * Math.Abs(m_Pitch);
                return position < m_Clip.length;
            }
        }

        public void Play()
        {
            if (m_Clip == null)
                return;
            // A playing or finished source starts again from the beginning; a stopped or paused one
            // from its set time.
            bool atEnd = m_Clip.length > 0f && m_StartPosition >= m_Clip.length;
            Seek(m_Playing || atEnd ? 0f : m_StartPosition);
            m_Playing = true;
        }

        public void Stop()
        {
            m_Playing = false;
            m_StartPosition = 0f;
            m_StartTime = Time.time;
        }

        public void Pause()
        {
            if (!m_Playing)
                return;
            float position = time;
            m_Playing = false;
            m_StartPosition = position;
        }
    }
}
