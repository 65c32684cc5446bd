// Stand-in for Unity's audio module (UnityEngine): an audio clip is a name and a length in seconds,
// loaded from a JSON asset ({"m_Length": 2.5}); it holds no samples.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] float m_Length;

        public float length => m_Length;
    }
}
