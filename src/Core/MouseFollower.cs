/*
 * Each frame, places this object at the mouse's world position under the main camera, plus a fixed
 * offset.
 */
using UnityEngine;

namespace Core
{
    public class MouseFollower : MonoBehaviour
    {
        [SerializeField]
        private Vector3 m_Offset;

        private void Update()
        {
            transform.position = Camera.main.ScreenToWorldPoint(Input.MousePosition.Value) + m_Offset;
        }
    }
}
