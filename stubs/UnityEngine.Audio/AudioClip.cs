// Stand-in for Unity's audio module (UnityEngine): an audio clip is a name and a length in seconds,
// loaded from a JSON asset ({"m_Length": 2.5}) or made with Create; it holds no samples.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] float m_Length;

        public float length => m_Length;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Length = (float)lengthSamples / frequency };
        }
    }
}
