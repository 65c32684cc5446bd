/*
 * Channel asset that carries a bool payload, creatable from the asset menu.
 */
using UnityEngine;

namespace Core.Channels
{
    [CreateAssetMenu(menuName = "Core/Channels/Bool")]
    public class BoolChannelSo : Core.Generic.ChannelSo<bool> { }
}
