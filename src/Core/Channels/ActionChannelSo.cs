/*
 * Channel asset whose payload is itself an Action delegate, creatable from the asset menu.
 */
using System;
using UnityEngine;

namespace Core.Channels
{
    [CreateAssetMenu(menuName = "Core/Channels/Action")]
    public class ActionChannelSo : Core.Generic.ChannelSo<Action> { }
}
