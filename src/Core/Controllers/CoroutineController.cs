/*
 * Runs coroutines on a given MonoBehaviour under string nicknames and keeps at most one entry per
 * nickname: starting a nickname stops the coroutine stored under it, and Stop ends that coroutine
 * and forgets it.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Core.Controllers
{
    public class CoroutineController
    {
        private readonly MonoBehaviour _instance;
        private readonly Dictionary<string, Coroutine> _activeList;

        private CoroutineController()
        {
            _activeList = new();
        }

        public CoroutineController(MonoBehaviour instance) : this()
        {
            _instance = instance;
        }

        public Coroutine Start(string nickname, IEnumerator coroutine)
        {
            // Find the previous if we hace same stuff 
            if (_activeList.Remove(nickname, out Coroutine previous) && previous is not null)
            {
                _instance.StopCoroutine(previous);
            }

            // Lets start with a clear mind
            previous = _instance.StartCoroutine(coroutine);
            // Add cannot collide, because any earlier entry under this nickname was removed above.
            _activeList.Add(nickname, previous);
            return previous;
        }

        public void Stop(string nickname)
        {
            // An unknown nickname returns without effect.
            if (!_activeList.Remove(nickname, out Coroutine previous) || previous is null) return;
            _instance.StopCoroutine(previous);
        }
    }
}
