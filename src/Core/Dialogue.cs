/*
 * A component whose only member is an empty static hook that runs at subsystem registration.
 */
using System.Runtime;

using UnityEngine;
using UnityEngine.Events;

using TMPro;
using Core.OperatingModes;

namespace Core
{
    public class Dialogue : MonoBehaviour
    {

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void Init()
        {
        }
    }
}
