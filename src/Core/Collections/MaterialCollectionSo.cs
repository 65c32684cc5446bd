/*
 * Creatable collection asset of materials, with no added behavior.
 */
using Core.Generic;
using UnityEngine;

namespace Core.Collections
{
    [CreateAssetMenu(menuName = "Core/Collections/Material")]
    public class MaterialCollectionSo : CollectionSo<Material>
    { 
    
    }
}
