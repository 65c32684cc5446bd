/*
 * Creatable collection asset of Texture2D references, with no added behavior.
 */
using Core.Generic;
using UnityEngine;

namespace Core.Collections
{
    [CreateAssetMenu(menuName = "Core/Collections/Texture2D")]
    public class Texture2DCollectionSo : CollectionSo<Texture2D>
    {

    }
}
