/*
 * Channel asset that carries a GameObject payload, creatable from the asset menu.
 */
using UnityEngine;

namespace Core.Channels
{
    [CreateAssetMenu(menuName = "Core/Channels/GameObject")]
    public class GameObjectChannelSo : Core.Generic.ChannelSo<GameObject> { }
}
