using Core.Generic;
using UnityEngine;

namespace Core.Entities
{
    /// <summary>
    /// The kings in the order the selection screen shows them.
    /// </summary>
    [CreateAssetMenu(menuName = "Core/Collections/Kings")]
    public class KingCollectionSo : CollectionSo<KingSo>
    {

    }
}
