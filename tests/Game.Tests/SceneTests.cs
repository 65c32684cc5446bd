/*
 * Tests scene loading through the Scene builder and its transition overlay, reading the overlay's
 * target alpha through reflection to tell a covered screen from a clear one.
 */
using System.Reflection;
using Core;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J06: scene loading behind a transition.</summary>
    public class SceneTests
    {
        /// <summary>
        /// Alpha of Transition's private static target colour: 1 means the screen is fully covered,
        /// 0 means clear.
        /// </summary>
        private static float Cover => ((Color)typeof(Transition).GetField("_targetColor", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).a;

        [Fact]
        public void FadesInLoadsFadesOutThenCompletes()
        {
            Host.Boot();
            bool complete = false;
            Scene.Begin("Gameplay").SetTransition(TransitionStyle.Fade, Color.black, 0.5f).SetCompleteEvent(() => complete = true).Load();
            float coverAtLoad = -1f;
            // At most 200 steps of 0.05 s, so a load that never completes fails after 10 simulated
            // seconds.
            for (int i = 0; i < 200 && !complete; i++)
            {
                Player.Step(0.05f);
                // Records the cover on the first frame Gameplay is active; it must be 1, so the
                // scene swap happens behind a full overlay.
                if (coverAtLoad < 0f && Scene.GetActive().name == "Gameplay")
                    coverAtLoad = Cover;
            }

            Assert.Equal((true, 1f, 0f), (complete, coverAtLoad, Cover));
        }

        [Fact]
        public void AnOverrideDuringAFadeStopsItAndKeepsTheOverlayAsSet()
        {
            Host.Boot();
            Transition.Begin(TransitionType.In).SetStyle(TransitionStyle.Fade).SetDuration(1f).PlayNow();
            Player.Step(0.05f);
            Transition.Override(new Rect(0, 0, 10, 10), Color.clear);
            Player.Run(1.5f, 0.05f);

            // 1.5 s is longer than the 1 s fade, yet the overridden clear colour stays, so the
            // fade did not resume.
            Assert.Equal(0f, Cover);
        }

        [Fact]
        public void RefusesAnUnknownSceneAndASecondLoadMeanwhile()
        {
            Host.Boot();
            var log = Host.Log();
            Scene.Begin("Nowhere").Load();
            Scene.Begin("Gameplay").Load();
            Player.Step(0.05f);
            Scene.Begin("KingSelection").Load();
            Player.Run(3f, 0.05f);

            Assert.Contains("The desired scene is not valid 'Nowhere'", log.ToString());
            Assert.Contains("Another scene is already loading", log.ToString());
            // Nowhere is rejected outright, and KingSelection is refused while Gameplay still
            // loads, so Gameplay remains the active scene.
            Assert.Equal("Gameplay", Scene.GetActive().name);
        }
    }
}
