// Stand-in for Unity's AudioClip and AudioSource (engine; not rebuilt here): no sound, only what plays and for how long, in game time.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float seconds;

        /// <summary>Host-made clip asset of the given length in seconds.</summary>
        public static AudioClip Create(string name, float lengthSeconds)
        {
            return new AudioClip { name = name, seconds = lengthSeconds };
        }

        public float length
        {
            get { return seconds; }
        }
    }

    /// <summary>
    /// Plays from Play until Stop, or, unless looping, until the clip's length has passed in game
    /// time. Disabling the component or its object stops it; playOnAwake plays on enable.
    /// </summary>
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] float m_MinDistance = 1f;
        [SerializeField] float m_SpatialBlend;

        [NonSerialized] bool playing;
        [NonSerialized] float startTime;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        /// <summary>Clamped to 0..1 as Unity does.</summary>
        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Math.Clamp(value, 0f, 1f); }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set { m_PlayOnAwake = value; }
        }

        public float minDistance
        {
            get { return m_MinDistance; }
            set { m_MinDistance = Math.Max(0f, value); }
        }

        public float spatialBlend
        {
            get { return m_SpatialBlend; }
            set { m_SpatialBlend = Math.Clamp(value, 0f, 1f); }
        }

        public bool isPlaying
        {
            get
            {
                if (!playing || m_Clip == null)
                {
                    return false;
                }
                if (!m_Loop && Time.time - startTime >= m_Clip.length)
                {
                    playing = false;
                }
                return playing;
            }
        }

        /// <summary>Starts the clip from its beginning; a source without a clip, disabled or on an inactive object does not play.</summary>
        public void Play()
        {
            if (m_Clip == null)
            {
                playing = false;
                return;
            }
            if (!enabled || !gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            playing = true;
            startTime = Time.time;
        }

        public void Stop()
        {
            playing = false;
        }

        void OnEnable()
        {
            if (m_PlayOnAwake)
            {
                Play();
            }
        }

        void OnDisable()
        {
            playing = false;
        }
    }
}
