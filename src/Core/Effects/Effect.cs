/*
 * On Start, enables the assigned component if one is set; with none assigned it does nothing.
 */
using UnityEngine;

namespace Core.Effects
{
    public class Effect : MonoBehaviour
    {
        [SerializeField] private MonoBehaviour component;

        private void Start()
        {
            if (component == null) return;

            EnableComponent(true);
        }

        private void EnableComponent(bool arg)
        {
            component.enabled = arg;
        }
    }
}
