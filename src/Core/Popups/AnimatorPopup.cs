/*
 * Shows and hides a popup through an Animator.
 */
using UnityEngine;

namespace Core.Popups
{
    public class AnimatorPopup : Popup
    {
        [Space, SerializeField]
        private float _animationDuration = 1F;

        private Animator _animator;

        /// <summary>
        /// Awake checks that the Animator has a "Transition" parameter. Without it the popup logs
        /// an error and destroys its own object.
        /// </summary>
        private void Awake()
        {
            _animator = GetComponent<Animator>();
            if(!_animator.HasParameter("Transition"))
            {
                Debug.LogError($"{gameObject.name}'s animator doesn't have the 'Transition'(bool) parameter");
                Destroy(gameObject);
                return;
            }
        }

        public override void Destroy()
        {
            // Out runs first, then the object is destroyed after _animationDuration, so the out
            // animation has time to play.
            Out();
            Routinef.Invoke(() => Destroy(gameObject), _animationDuration, this);
        }

        /// <summary>
        /// In sets Transition to true and starts the "In" state directly.
        /// </summary>
        protected override void In()
        {
            _animator.SetBool("Transition", true);
            _animator.Play("In");
        }

        protected override void Out()
        {
            _animator.SetBool("Transition", false);
        }
    }
}
