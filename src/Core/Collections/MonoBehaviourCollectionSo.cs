/*
 * Creatable collection asset of MonoBehaviour references, with no added behavior.
 */
using Core.Generic;
using UnityEngine;

namespace Core.Collections
{
    [CreateAssetMenu(menuName = "Core/Collections/MonoBehaviour")]
    public class MonoBehaviourCollectionSo : CollectionSo<MonoBehaviour>
    {

    }
}
