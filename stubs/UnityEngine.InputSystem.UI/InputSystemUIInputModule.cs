// Stand-in for the Input System package (UnityEngine.InputSystem.UI): the UI input module, a plain
// component that, as every input module, brings an EventSystem onto its object.
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : BaseInputModule
    {
    }
}
