/*
 * A float channel asset named "Health" is registered during boot and reached four ways: its
 * inspector event, a ChannelActionFloat relay's appended action, a delegate linked by name through
 * Channel.Get, and a lifebar slider. One invoke by name reaches all four. Once the relay is
 * disabled and the delegate and slider are unlinked, a direct asset invoke reaches only the
 * inspector event. A FloatChannelAction and a space-key ChannelTester are then checked on channels
 * of their own.
 */
using Core.Actions;
using Core.Channels;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests
{
    /// <summary>J08: named channels, channel assets and the components that relay them.</summary>
    public class ChannelTests
    {
        [Fact]
        public void InvokesReachEveryLinkedListenerUntilUnlinked()
        {
            // Declared outside the callback so the asset built inside it, which Host.Boot runs
            // before the player boots, stays usable afterwards.
            ScriptableChannelfloat health = null;
            float inspector = 0f, appended = 0f, linked = 0f, shots = 0f;
            Host.Boot(() =>
            {
                health = ScriptableObject.CreateInstance<ScriptableChannelfloat>();
                var onCalled = new UnityEvent<float>();
                onCalled.AddListener(x => inspector = x);
                GameplayHud.SetField(health, "m_ChannelName", "Health");
                GameplayHud.SetField(health, "m_OnCalled", onCalled);
                Player.Register("Channels/Health", health);
            });
            var relay = new GameObject("Relay");
            // Kept inactive while its fields are set, so the component's Awake and OnEnable
            // already see m_Channel assigned.
            relay.SetActive(false);
            var action = relay.AddComponent<ChannelActionFloat>();
            GameplayHud.SetField(action, "m_Channel", health);
            action.Append(x => appended = x);
            relay.SetActive(true);
            System.Action<float> link = x => linked = x;
            Channel.Get<float>("Health").Link(link);
            var lifebar = new GameObject("Lifebar", typeof(UnityEngine.UI.Slider)).GetComponent<UnityEngine.UI.Slider>();
            // A new Slider's maxValue is 1, which would clamp the value 3 to 1.
            lifebar.maxValue = 10f;
            Channel.LinkLifebar(lifebar, "Health");

            Channel.Invoke("Health", 3f);
            Assert.Equal((3f, 3f, 3f, 3f), (inspector, appended, linked, lifebar.value));
            relay.SetActive(false);
            Channel.Get<float>("Health").Unlink(link);
            Channel.UnlinkLifebar(lifebar, "Health");
            health.Invoke(4f);
            // The int 7 reaches none of the listeners: inspector keeps the 4 from the direct asset
            // call.
            Channel.Invoke("Health", 7);
            Assert.Equal((4f, 3f, 3f, 3f), (inspector, appended, linked, lifebar.value));

            var hit = ScriptableObject.CreateInstance<FloatChannelSo>();
            var once = new GameObject("Once");
            once.SetActive(false);
            var onEvent = new UnityEvent<float>();
            onEvent.AddListener(x => shots += x);
            GameplayHud.SetField(once.AddComponent<FloatChannelAction>(), "channelSo", hit);
            GameplayHud.SetField(once.GetComponent<FloatChannelAction>(), "onEvent", onEvent);
            once.SetActive(true);
            hit.Invoke(2f);
            Player.Step(0.1f);
            hit.Invoke(5f);
            // shots is 2, not 7: the action destroyed its object after the first call and the step
            // let that happen, while Baked still records the last value, 5.
            Assert.Equal((2f, 5f, true), (shots, hit.Baked, once == null));

            var sent = new System.Collections.Generic.List<Transform>();
            var tester = new GameObject("Tester");
            tester.SetActive(false);
            var transformChannel = ScriptableObject.CreateInstance<ScriptableChannelTransform>();
            GameplayHud.SetField(transformChannel, "m_ChannelName", "Tester");
            transformChannel.Link(sent.Add);
            tester.AddComponent<Core.ChannelTester>().m_Channel = transformChannel;
            tester.SetActive(true);
            Player.Step(0.1f);
            Assert.Empty(sent);
            UnityEngine.InputSystem.Keyboard.current["space"].Set(1);
            // Two steps after pressing space must yield exactly one send of the tester's
            // transform.
            Player.Step(0.1f);
            Player.Step(0.1f);
            Assert.Equal(new[] { tester.transform }, sent);
            UnityEngine.InputSystem.Keyboard.current["space"].Set(0);
        }
    }
}
