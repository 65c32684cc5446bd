/*
 * Runs wave start or end effects one area at a time. Each coroutine walks every KingdomArea found
 * in the scene, skips areas with nothing placed, and waits for the placed object's effect routine
 * before moving on. It then invokes the callback. Both public methods pass the same name,
 * WaveEvents, to Routine.Play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Entities;
using Core.Kingdoms;

namespace Core.Controllers
{
    public class WaveEffectProcessor : SubController<Wave>
    {
        private const bool DEBUG_ENABLED = false;

        // Process Effects
        private IEnumerator ProcessStartEffectsCoroutine(Action onFinish)
        {
            foreach (KingdomArea area in UnityEngine.Object.FindObjectsOfType<KingdomArea>())
            {
                // Areas are visited in the order FindObjectsOfType returns them, which Unity does
                // not guarantee.
                if (area.Placed == null) continue;
                yield return area.Placed.WaveStartEffects();
            }

            onFinish?.Invoke();
        }

        private IEnumerator ProcessEndEffectsCoroutine(Action onFinish)
        {
            foreach (KingdomArea area in UnityEngine.Object.FindObjectsOfType<KingdomArea>())
            {
                if (area.Placed == null) continue;
                yield return area.Placed.WaveEndEffects();
            }

            onFinish?.Invoke();
        }

        public void ProcessStartEffects(Action onFinish)
        {
            Routine.Play("WaveEvents", ProcessStartEffectsCoroutine(onFinish), this);
        }

        public void ProcessEndEffects(Action onFinish)
        {
            Routine.Play("WaveEvents", ProcessEndEffectsCoroutine(onFinish), this);
        }
    }
}
