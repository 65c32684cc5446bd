/*
 * Creatable collection asset of GameObject references, with no added behavior.
 */
using Core.Generic;
using UnityEngine;

namespace Core.Collections
{
    [CreateAssetMenu(menuName = "Core/Collections/GameObject")]
    public class GameObjectCollectionSo : CollectionSo<GameObject>
    {

    }
}
