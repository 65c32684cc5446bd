/*
 * Creatable collection asset of ScriptableObject references, with no added behavior.
 */
using Core.Generic;
using UnityEngine;

namespace Core.Collections
{
    [CreateAssetMenu(menuName = "Core/Collections/Scriptable Object")]
    public class ScriptableCollectionSo : CollectionSo<ScriptableObject>
    {


    }
}
