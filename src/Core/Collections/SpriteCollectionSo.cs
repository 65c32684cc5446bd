/*
 * Creatable collection asset of sprites, with no added behavior.
 */
using Core.Generic;
using UnityEngine;

namespace Core.Collections
{
    [CreateAssetMenu(menuName = "Core/Collections/Sprite")]
    public class SpriteCollectionSo : CollectionSo<Sprite>
    {

    }
}
