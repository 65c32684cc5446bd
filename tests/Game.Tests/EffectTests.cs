/*
 * Boots straight into Gameplay with a started run, then builds a pooled hit-number effect, two
 * virtual cameras with a brain, and a CameraController. It then checks each effect helper: default
 * popups place their text in the world or under a canvas, and hit numbers show the damage in the
 * side's colour and go back to the pool. The controller switches cameras and records impulses, and
 * cursor overrides take precedence over plain visibility.
 */
using Cinemachine;
using Core;
using Core.Cameras;
using TMPro;
using UnityEngine;
using ScriptableObject = UnityEngine.ScriptableObject;
using Xunit;

namespace Game.Tests
{
    /// <summary>J09: popups, hit numbers, the camera switcher and the cursor.</summary>
    public class EffectTests
    {
        [Fact]
        public void EachCreatesOrMovesWhatItNames()
        {
            Host.Boot(first: "Gameplay");
            Host.Run();
            GameplayHud.Build(boot: false);
            GameObject hitPrefab = Player.CreatePrefab("Effects/Hit");
            new GameObject("Text", typeof(TMP_Text)).transform.SetParent(hitPrefab.transform);
            var hitSettings = ScriptableObject.CreateInstance<HitEffectSO>();
            // Fills the settings' serialized fields: a pool of two, with a 0.5 s lifetime and a
            // 0.2 s ending, both shorter than the 1 s run below.
            JsonUtility.FromJsonOverwrite("{\"m_StartPoolSize\":2,\"m_MaxPoolSize\":2,\"m_HitEffectPrefab\":\"Effects/Hit\",\"m_MinScale\":1,\"m_MaxScale\":1,\"m_Lifetime\":0.5,\"m_EndDuration\":0.2}", hitSettings);
            var hits = new GameObject("HitEffect");
            hits.SetActive(false);
            GameplayHud.SetField(hits.AddComponent<HitEffect>(), "m_Settings", hitSettings);
            hits.SetActive(true);
            var main = new GameObject("Cine_Main", typeof(CinemachineVirtualCamera)).GetComponent<CinemachineVirtualCamera>();
            new GameObject("Cine_Left", typeof(CinemachineVirtualCamera));
            new GameObject("Main Camera", typeof(Camera), typeof(CinemachineBrain));
            var cameras = new GameObject("Cameras", typeof(CinemachineImpulseSource));
            cameras.SetActive(false);
            GameplayHud.SetField(cameras.AddComponent<CameraController>(), "_initial", main);
            GameplayHud.SetField(cameras.GetComponent<CameraController>(), "_impSource", cameras.GetComponent<CinemachineImpulseSource>());
            cameras.SetActive(true);
            Player.Step(0.1f);

            Popup world = Popup.WorldDefault("+3", new Vector3(1f, 2f));
            var canvas = new GameObject("Canvas", typeof(RectTransform)).GetComponent<RectTransform>();
            Popup screen = Popup.ScreenDefault("Hi", new Vector2(5f, 6f), canvas);
            Assert.Equal(("+3", new Vector3(1f, 2f), true), (world.GetComponent<TMP_Text>().text, world.transform.position, world.gameObject.activeSelf));
            Assert.Equal(("Hi", canvas.transform, new Vector3(5f, 6f)), (screen.GetComponent<TMP_Text>().text, screen.transform.parent, screen.transform.localPosition));

            // 2.2 damage shows as "3"; the green and red expected here are the HitColor values
            // Host.Run gives the first and second kings.
            GameObject ally = HitEffect.Request(Vector2.zero, 2.2f, false, false, HitEffectColor.Allies);
            // With the third argument true, the number reads "5!".
            GameObject enemy = HitEffect.Request(Vector2.zero, 5f, true, false, HitEffectColor.Enemies);
            TMP_Text allyText = ally.GetComponentInChildren<TMP_Text>(), enemyText = enemy.GetComponentInChildren<TMP_Text>();
            Assert.Equal(("3", Color.green, "5!", Color.red), (allyText.text, allyText.color, enemyText.text, enemyText.color));
            Player.Run(1f);
            Assert.False(ally.activeSelf);
            // After 1 s the ally number is inactive, and the next request hands back that same
            // object from the pool.
            Assert.Same(ally, HitEffect.Request(Vector2.zero, 1f, false, false, HitEffectColor.Allies));

            Assert.Equal((main, 1), (CameraController.Current, main.Priority));
            // Switching to Left drops the main camera's priority from 1 to 0 and deactivates it;
            // Impulse then records one impulse at (1, 1, 0) on the controller's source.
            CameraController.Set(GameCams.Left);
            CameraController.Impulse(Vector2.one);
            Assert.Equal(("Cine_Left", 0, false), (CameraController.Current.name, main.Priority, main.gameObject.activeSelf));
            Assert.Equal((Vector3)Vector2.one, Assert.Single(cameras.GetComponent<CinemachineImpulseSource>().GeneratedImpulses).position);

            // Overhide wins over a visible, confined request: the real cursor stays hidden and
            // locked until Overhide is cleared, when visibility, confinement and the KingSpell
            // texture apply.
            Core.Cursor.LockMode = CursorLockMode.Confined;
            Core.Cursor.Overhide = true;
            Core.Cursor.Visibility = true;
            Core.Cursor.Texture = Core.Cursor.Textures.KingSpellCursor;
            Assert.Equal((false, CursorLockMode.Locked), (UnityEngine.Cursor.visible, UnityEngine.Cursor.lockState));
            Core.Cursor.Overhide = false;
            Assert.Equal((true, CursorLockMode.Confined, "KingSpell"), (UnityEngine.Cursor.visible, UnityEngine.Cursor.lockState, Core.Cursor.Texture.name));
            // Overshow wins over Overhide and refuses it: Overhide reads back false, and the
            // cursor stays visible though Visibility is false until Overshow is cleared.
            Core.Cursor.Overshow = true;
            Core.Cursor.Overhide = true;
            Core.Cursor.Visibility = false;
            Assert.Equal((true, false), (UnityEngine.Cursor.visible, Core.Cursor.Overhide));
            Core.Cursor.Overshow = false;
            Assert.False(UnityEngine.Cursor.visible);
        }
    }
}
