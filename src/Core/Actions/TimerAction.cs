/*
 * Fires a UnityEvent once a delay has passed after StartTimer, optionally starting itself in Start
 * and then removing itself after the first firing; _started holds the start time, with -1 meaning
 * idle.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Core.Actions
{
    public class TimerAction : MonoBehaviour
    {
        [SerializeField] private bool onStart;
        [SerializeField] private float delay;
        
        [Space, SerializeField] private UnityEvent onEnd;

        private float _started = -1;

        private void Start()
        {
            if (onStart)
            {
                StartTimer();
            }
        }

        public void StartTimer()
        {
            _started = Time.time;
        }

        private void Update()
        {
            if (_started < 0)
            {
                return;
            }

            // The comparison is strict: with delay 2 started at time 10, the event fires on the
            // first frame where Time.time is above 12.
            if (Time.time > _started + delay)
            {
                _started = -1;
                onEnd.Invoke();

                if (onStart)
                {
                    Destroy(this);
                }
            }
        }
    }
}
