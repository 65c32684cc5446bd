/*
 * Sets an Animator float parameter, named by property, to a random value from 0 to 1 once in
 * Start, then removes this component so it does no further work.
 */
using UnityEngine;

namespace Core.Animations
{
    public class CycleOffsetter : MonoBehaviour
    {
        [SerializeField] private string property = "CycleOffset";
        
        private Animator GetAnimator()
        {
            return GetComponent<Animator>();
        }

        private void SetOffset(Animator arg)
        {
            arg.SetFloat(property, Random.Range(0f, 1f));
        }

        private void Start()
        {
            SetOffset(GetAnimator());
            
            Destroy(this);
        }
    }
}
