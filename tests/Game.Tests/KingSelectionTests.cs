/*
 * Tests the choice of a king and the year showcase on objects built by MenuScenes. BootWithKings
 * registers three kings as the collection at "Levels/Kings". Enter loads the KingSelection scene,
 * lets a frame run and then builds the selection in it. The first test reads the cards and the
 * difficulty arrows, then leaves three ways: by Escape, by the back button and by picking an
 * unlocked king. The second test builds the Introduction and its TimerAction by hand and follows
 * the showcase into Gameplay.
 */
using System.Reflection;
using Core;
using Core.Actions;
using Core.Animations;
using Core.Entities;
using KingSelectionUI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.MenuScenes;

namespace Game.Tests
{
    /// <summary>J15-J16: choosing a king, and the year showcase that leads into the run.</summary>
    public class KingSelectionTests
    {
        /// <summary>Boots and registers the test's kings as the run's collection (the wave options name it by path).</summary>
        private static KingCollectionSo BootWithKings()
        {
            Host.Boot();
            KingCollectionSo kings = Kings(King("KingOfNothing", CardOwnership.KingOfNothing),
                King("KingOfSpells", CardOwnership.KingOfSpells), King("KingOfBlood", CardOwnership.KingOfBlood));
            Player.Register("Levels/Kings", kings);
            return kings;
        }

        private static KingSelection Enter(KingCollectionSo kings)
        {
            SceneManager.LoadScene("KingSelection");
            // LoadScene takes effect on the next frame, so the selection objects are built only
            // after one frame has run.
            Player.Step(1f / 60f);
            return KingSelection(kings);
        }

        private static string Active => SceneManager.GetActiveScene().name;

        [Fact]
        public void OneCardPerKingLockedOnesGreyArrowsStepAndSaveAndBackOrMenuReturns()
        {
            KingCollectionSo kings = BootWithKings();
            // Only KingOfBlood is unlocked here, so card 1 (KingOfSpells) shows locked and grey
            // while card 2 is open.
            SaveSettings.Instance.KING_OF_BLOOD_UNLOCKED = true;
            (SaveSettings.Instance.DIFFICULTY_COUNT, SaveSettings.Instance.DIFFICULTY_SELECTED) = (2, 5);
            KingSelection selection = Enter(kings);

            Transform holder = Q<Transform>(selection, "CardHolder");
            Assert.Equal(3, holder.childCount);
            GameObject locked = holder.GetChild(1).gameObject, open = holder.GetChild(2).gameObject;
            Assert.Equal((new Color(0.4f, 0.4f, 0.4f, 1f), kings[1].KingGrayPreviewCard, true, false),
                (locked.GetComponent<Image>().color, locked.GetComponent<Image>().sprite, Q<Transform>(locked.transform, "Lock").gameObject.activeSelf, locked.GetComponent<Animator>().enabled));
            Assert.Equal((Color.white, kings[2].KingPreviewCard, false, "KingOfBlood"),
                (open.GetComponent<Image>().color, open.GetComponent<Image>().sprite, Q<Transform>(open.transform, "Lock").gameObject.activeSelf, Q<TMP_Text>(open.transform, "KingName").text));

            Button left = Q<Button>(selection, "LeftBtn"), right = Q<Button>(selection, "RightBtn");
            Assert.Equal((true, false, "War", 1), (left.gameObject.activeSelf, right.gameObject.activeSelf, Q<TMP_Text>(selection, "Level").text, Save.LoadSettings().DIFFICULTY_SELECTED));
            left.onClick.Invoke();
            // The second left press at level 0 keeps it there: the left arrow is hidden and 0
            // ("Peace") is saved.
            left.onClick.Invoke();
            Assert.Equal((false, true, "Peace", 0), (left.gameObject.activeSelf, right.gameObject.activeSelf, Q<TMP_Text>(selection, "Level").text, Save.LoadSettings().DIFFICULTY_SELECTED));

            // A click on the locked card does not start the run: Escape afterwards still ends in
            // MainMenu.
            locked.GetComponent<Button>().onClick.Invoke();
            Keyboard.current["escape"].Set(1);
            Player.Run(3f);
            Keyboard.current["escape"].Set(0);
            Assert.Equal("MainMenu", Active);

            Q<Button>(Enter(kings), "BackBtn").onClick.Invoke();
            Player.Run(3f);
            Assert.Equal("MainMenu", Active);

            // Picking the unlocked KingOfBlood card makes it the player's king and loads the
            // showcase.
            Q<Transform>(Enter(kings), "CardHolder").GetChild(2).GetComponent<Button>().onClick.Invoke();
            Player.Run(3f);
            Assert.Equal(("YearShowcase", kings[2]), (Active, Wave.PlayerKing.Scriptable));
        }

        [Fact]
        public void TheIntroTypesTheYearShowsTheEnemyKingsThenLoadsGameplay()
        {
            // Starting the run at YearShowcase lets that scene load before the Introduction is
            // built in it.
            Wave.StartNewGame(0, BootWithKings(), "YearShowcase");
            Player.Run(3f);
            Assert.Equal("YearShowcase", Active);

            var root = new GameObject("Introduction");
            // The root stays inactive until every field is set, so Introduction and TimerAction
            // wake with their fields, as they would in a scene.
            root.SetActive(false);
            var intro = root.AddComponent<Introduction>();
            var card = Player.CreatePrefab("Test/EnemyCard");
            card.AddComponent<Image>();
            Set(intro, "_yearTxt", Add<TMP_Text>(root, "Year"));
            Set(intro, "_enemiesTitle", Add<TMP_Text>(root, "EnemiesTitle"));
            Set(intro, "_gameplayScene", "Gameplay");
            Set(intro, "m_YearTerm", "Year {year}");
            Set(intro, "m_EnemiesTerm", "GameplayUI_EnemyShowcase_Title");
            Transform holder = new GameObject("Enemies").transform;
            holder.SetParent(root.transform);
            Set(intro, "m_EnemiesHolder", holder);
            Set(intro, "m_EnemyCardPrefab", card);
            var timer = root.AddComponent<TimerAction>();
            Set(timer, "onStart", true);
            Set(timer, "delay", 4f);
            ((UnityEvent)typeof(TimerAction).GetField("onEnd", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(timer)).AddListener(intro.IntroFinished);
            root.SetActive(true);

            Player.Run(2f);
            KingAffection[] enemies = Wave.GetEnemyKings();
            // After 2 s, still inside the 4 s delay, the year has been written into the "{year}"
            // term as a number from 500 to 899.
            Assert.Matches("^Year [5-8][0-9][0-9]$", Q<TMP_Text>(root.transform, "Year").text);
            // The title term comes out as "Your enemies". With one enemy king there is one card,
            // and its sprite is that king's preview.
            Assert.Equal(("Your enemies", 1, 1), (Q<TMP_Text>(root.transform, "EnemiesTitle").text, enemies.Length, holder.childCount));
            Assert.Equal(enemies[0].Scriptable.KingPreviewCard, holder.GetChild(0).GetComponent<Image>().sprite);
            // The six seconds in all pass the timer's 4 s delay, whose end calls IntroFinished and
            // loads Gameplay.
            Player.Run(4f);
            Assert.Equal("Gameplay", Active);
        }
    }
}
