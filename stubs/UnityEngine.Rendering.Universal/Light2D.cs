// Stand-in for the Universal Render Pipeline (UnityEngine.Rendering.Universal): a 2D light keeps
// its colour; nothing is lit.
namespace UnityEngine.Rendering.Universal
{
    public class Light2D : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }
}
