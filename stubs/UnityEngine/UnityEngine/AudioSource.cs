// Stand-in for UnityEngine.AudioSource: plays a clip by advancing its time with the frames (no sound is output).
namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
        Custom = 2
    }

    public sealed class AudioSource : Behaviour, IMediaClocked
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private float m_SpatialBlend;
        [SerializeField] private AudioRolloffMode m_RolloffMode;
        [SerializeField] private float m_MinDistance = 1f;
        [SerializeField] private float m_MaxDistance = 500f;
        [SerializeField] private float m_DopplerLevel = 1f;
        private bool m_Playing;
        private bool m_Paused;
        private float m_Time;

        public AudioSource()
        {
            MediaClock.Add(this);
        }

        public AudioClip clip
        {
            get => m_Clip;
            set => m_Clip = value;
        }

        public float volume
        {
            get => m_Volume;
            set => m_Volume = Mathf.Clamp01(value);
        }

        public float pitch
        {
            get => m_Pitch;
            set => m_Pitch = Mathf.Clamp(value, -3f, 3f);
        }

        public bool loop
        {
            get => m_Loop;
            set => m_Loop = value;
        }

        public float spatialBlend
        {
            get => m_SpatialBlend;
            set => m_SpatialBlend = Mathf.Clamp01(value);
        }

        public AudioRolloffMode rolloffMode
        {
            get => m_RolloffMode;
            set => m_RolloffMode = value;
        }

        public float minDistance
        {
            get => m_MinDistance;
            set => m_MinDistance = Mathf.Max(0f, value);
        }

        public float maxDistance
        {
            get => m_MaxDistance;
            set => m_MaxDistance = Mathf.Max(0f, value);
        }

        public float dopplerLevel
        {
            get => m_DopplerLevel;
            set => m_DopplerLevel = Mathf.Clamp(value, 0f, 5f);
        }

        // Seconds into the clip.
        public float time
        {
            get => m_Time;
            set => m_Time = m_Clip == null ? 0f : Mathf.Clamp(value, 0f, m_Clip.length);
        }

        public bool isPlaying => m_Playing && !m_Paused;

        // A paused source goes on from where it was.
        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (m_Clip == null)
            {
                return;
            }
            if (!m_Paused)
            {
                m_Time = 0f;
            }
            m_Playing = true;
            m_Paused = false;
        }

        /// <summary>
        /// Unity also has UnPause; here only Play resumes a paused source, from its kept time.
        /// </summary>
        public void Pause() => m_Paused = m_Playing;

        public void Stop()
        {
            m_Playing = m_Paused = false;
            m_Time = 0f;
        }

        // Audio runs in real time, untouched by Time.timeScale; a disabled source stops.
        void IMediaClocked.Tick()
        {
            if (!isPlaying)
            {
                return;
            }
            if (!isActiveAndEnabled || m_Clip == null)
            {
                Stop();
                return;
            }
            // Time always moves forward here, by the pitch's absolute value; Unity plays a clip
            // backwards at a negative pitch.
            m_Time += Time.unscaledDeltaTime * Mathf.Abs(m_Pitch);
            float length = m_Clip.length;
            if (m_Time < length)
            {
                return;
            }
            if (m_Loop && length > 0f)
            {
                m_Time %= length;
            }
            else
            {
                Stop();
            }
        }
    }
}
