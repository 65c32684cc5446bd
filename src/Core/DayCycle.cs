/*
 * Tints a global 2D light between night and day colours from a clock kept in 0–23.99 hours.
 * InstantSetTime sets the clock and the colour at once. SetTime advances the clock by _lerpSpeed
 * every 0.01 s in a coroutine until it lands on the target. CycleDay runs the clock to noon,
 * refreshes the wave text on passing midnight, then raises DayStarted. Awake publishes Instance
 * and starts at midnight before Start begins the first cycle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace Core
{
    /// <summary>
    /// Simulates a 24 hours day cycle.
    /// </summary>
    public class DayCycle : MonoBehaviour
    {
        /// <summary>
        /// Set by CycleDay. It clears the first time the clock then wraps near zero, and at that
        /// point the wave label moves to the next wave.
        /// </summary>
        bool _waitNextDay = false;

        public static DayCycle Instance;
        Coroutine _timeCoroutine;

        [SerializeField, Range(0, 23.99f)]
        float _time;

        [SerializeField, Range(0.02f, 1)]
        float _lerpSpeed;

        [SerializeField]
        AnimationCurve _timeCurve;

        [Space]
        [SerializeField]
        Light2D _globalLight;

        [Space]
        [SerializeField]
        Color _day;

        [SerializeField]
        Color _night;

        public static Action DayStarted;

        private void OnValidate()
        {
            // The editor preview needs the light, because InstantSetTime writes to it.
            if (_globalLight == null) return;

            InstantSetTime(_time);
        }

        /// <summary>
        /// Unity Method
        /// </summary>
        void Awake()
        {
            Instance = this;

            InstantSetTime(0);
        }

        /// <summary>
        /// Unity Method
        /// </summary>
        void Start()
        {
            CycleDay();
        }

        private void OnDestroy()
        {
            // The static event outlives this object, so its subscribers are dropped here.
            DayStarted = null;
        }

        /// <summary>
        /// Runs the clock forward only, wrapping past midnight, until it reaches the value; from the
        /// value itself it runs a whole day. A new call stops the running one, whose completed
        /// callback then never fires.
        /// </summary>
        public void SetTime(float value, Action completed = null)
        {
            float rVal = Mathf.Repeat(value, 23.99f);
            if (_timeCoroutine != null)
                StopCoroutine(_timeCoroutine);

            _timeCoroutine = StartCoroutine(EnumeratorSetTime());


            IEnumerator EnumeratorSetTime ()
            { 
                do
                {
                    if (_waitNextDay && _time <= _lerpSpeed)
                    {
                        _waitNextDay = false;
                        CardUI.SetWaveText(Wave.Data.Wave + 1);
                    }

                    InstantSetTime(_time + _lerpSpeed);
                    yield return new WaitForSeconds(0.01f);


                    // Stops once the clock is at or below the target and within one step plus 0.2
                    // of it. For example, with target 12 and step 0.5, a clock of 11.8 snaps to
                    // 12.
                    if (_time <= rVal && Mathf.Abs(_time - rVal) <= _lerpSpeed + 0.2f)
                    {
                        InstantSetTime(rVal);
                        completed?.Invoke();
                        break;
                    }
                } while (_time != rVal);
            }
        }

        public void AddTime(float value)
        {
            InstantSetTime(_time + value);
        }

        public void CycleDay(Action completed = null)
        {
            _waitNextDay = true;

            SetTime(12, ()=> {
                DayStarted?.Invoke();
                completed?.Invoke();
            });
        }


        void InstantSetTime(float value, Action completed = null)
        {
            _time = Mathf.Repeat(value, 23.99f);

            // The weight |sin(hours × 7.5°)| is 0 at midnight and 1 at noon (90°); the curve then
            // reshapes it.
            _globalLight.color = Color.Lerp(_night, _day, _timeCurve.Evaluate(Mathf.Abs(Mathf.Sin((value * 7.5f) * Mathf.Deg2Rad))));

            completed?.Invoke();
        }
    }
}
