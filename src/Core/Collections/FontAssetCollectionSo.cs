/*
 * Creatable collection asset of TextMeshPro font assets, with no added behavior.
 */
using Core.Generic;
using TMPro;
using UnityEngine;

namespace Core.Collections
{
    [CreateAssetMenu(menuName = "Core/Collections/Font Asset")]
    public class FontAssetCollectionSo : CollectionSo<TMP_FontAsset>
    {

    }
}
