/*
 * Declares a MonoBehaviour type with a static hook that Unity calls at subsystem registration.
 */
using TMPro;
using UnityEngine;

namespace Core
{
    public class FontIcon : MonoBehaviour
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void Init() 
        {
            
        }
    }
}
