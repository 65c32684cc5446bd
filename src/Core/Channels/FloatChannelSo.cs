/*
 * Channel asset that carries a float payload, creatable from the asset menu.
 */
using UnityEngine;

namespace Core.Channels
{
    [CreateAssetMenu(menuName = "Core/Channels/Float")]
    public class FloatChannelSo : Core.Generic.ChannelSo<float> { }
}
