/*
 * Forwards Unity mouse events on this collider to an assigned KingdomArea, ThePit, or both; either
 * may be left empty. Leaving the collider clears hover and placing state and hides the area's
 * popup.
 */
using UnityEngine;

namespace Core.Kingdoms
{
    public class SectionCollider : MonoBehaviour
    {
        [SerializeField] private KingdomArea _area;
        [SerializeField] private ThePit _pit;

        private void OnMouseOver()
        {
            _area?.MouseOver();
            _area?.SetMouseOver(true);

            _pit?.MouseOver();
        }

        private void OnMouseExit()
        {
            _area?.SetMouseOver(false);
            _area?.SetGoingToPlace(false);

            _pit?.SetGoingToPlace(false);
            _area?.HidePopup();
            _area?.MouseNotOver();
            _pit?.MouseNotOver();
        }

        private void OnMouseDown()
        {
            _area?.MouseDown();
            _pit?.MouseDown();
        }
    }
}
