// Stand-in for Unity's audio module (UnityEngine): an audio source keeps its settings and its
// playing state; no sound is output. A clip that does not loop ends once its length (scaled by the
// pitch) has passed in unscaled player-loop time.
namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic,
    }

    public class AudioSource : Behaviour
    {
        bool m_Playing;
        float m_StartTime;

        public AudioClip clip { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float spread { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float panStereo { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float spatialBlend { get; set; }
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
        public int priority { get; set; } = 128;

        public bool isPlaying
        {
            get
            {
                if (m_Playing && !loop && pitch != 0
                    && Time.unscaledTime - m_StartTime > clip.length / Mathf.Abs(pitch))
                {
                    m_Playing = false;
                }
                return m_Playing;
            }
        }

        /// <summary>
        /// Plays the clip from its start; without a clip nothing plays.
        /// </summary>
        public void Play()
        {
            m_Playing = clip != null;
            m_StartTime = Time.unscaledTime;
        }

        public void Stop() => m_Playing = false;
    }
}
