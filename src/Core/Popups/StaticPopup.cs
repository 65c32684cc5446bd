/*
 * Shows and hides the popup instantly by switching its GameObject on and off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Core.Popups
{
    public class StaticPopup: Popup
    {
        protected override void In()
        {
            gameObject.SetActive(true);
        }

        protected override void Out()
        {
            // Deactivating also hides all child objects and stops their Update calls.
            gameObject.SetActive(false);
        }
    }

}  
