/*
 * Base for card effects, each run as a coroutine through Effect.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Core
{
    public abstract class CardEffect
    {
        public abstract IEnumerator Effect();
    }
}
