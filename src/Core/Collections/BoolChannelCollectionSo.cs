/*
 * Bool channel collection asset that reports whether every channel's Baked value is true, or any
 * is; an empty collection counts as all true and none true.
 */
using Core.Channels;
using Core.Generic;
using System.Linq;
using UnityEngine;

namespace Core.Collections
{
    [CreateAssetMenu(menuName = "Core/Collections/Bool Channel")]
    public class BoolChannelCollectionSo : CollectionSo<BoolChannelSo>
    {
        public bool IsAllTrue() => !GroupArray.Any(x => !x.Baked);
        public bool HasAnyTrue() => GroupArray.Any(x => x.Baked);
    }
}
