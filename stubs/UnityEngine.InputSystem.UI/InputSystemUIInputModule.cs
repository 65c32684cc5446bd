// Stand-in for the Input System package (UnityEngine.InputSystem.UI): the UI input module, a plain
// component.
namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : MonoBehaviour
    {
    }
}
