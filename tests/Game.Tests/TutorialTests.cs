using Core;
using Core.Kingdoms;
using GameplayInterface;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using Xunit;

namespace Game.Tests
{
    /// <summary>J22: the first run's tutorial, stage by stage, through two waves, the shop and the pit.</summary>
    public class TutorialTests
    {
        [Fact]
        public void TheStagesShowInOrderWithTheirGatesAndTheLastOneMarksTheTutorialPlayed()
        {
            GameplayScene.Boot();
            SaveSettings.Instance.TUTORIAL_ALREADY_PLAYED = false;
            Wave.StartNewGame(0, GameplayScene.Kings, "Gameplay");
            Assert.True(GameplayScene.RunUntil(() => SceneManager.GetActiveScene().name == "Gameplay", 10));
            KingdomArea area = GameplayScene.Build();
            GameplayScene.Section(area, "_area");
            ThePit pit = GameplayScene.Pit(new Vector2(2, 0));
            GameplayScene.Castle();
            GameplayScene.Effects();
            Player.CreatePrefab("Effects/KingOfNothingAttack");
            GameplayScene.DayCycle();
            var tutorial = GameplayUI.Instance.GetSubController<GameplayUI_Tutorial>();

            // Stage 0: place a card; the pit is closed.
            Assert.True(GameplayScene.RunUntil(() => tutorial.Stage == 0 && CardUI.State == UIState.Placing, 3));
            GameplayScene.Click(pit.transform.position);
            Assert.Equal(UIState.Placing, CardUI.State);
            GameplayScene.Drag(CardUI._onHandCards[0], area.transform.position);
            Assert.Equal(-1, tutorial.Stage);

            // Stage 1: the first wave runs slowly until the king casts.
            Assert.True(GameplayScene.RunUntil(() => tutorial.Stage == 1, 3));
            Player.Step(1f / 30f);
            Assert.Equal(0.3f, Time.timeScale);
            UnityEngine.InputSystem.Mouse.current.position.Set(new Vector2(960, 540));
            UnityEngine.InputSystem.Mouse.current.leftButton.Set(1);
            Assert.True(GameplayScene.RunUntil(() => tutorial.Stage == -1, 10));
            GameplayScene.Mouse(new Vector2(0, -4), false);

            // Stage 2: after the shop, a new day.
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Shop, 30));
            Player.Run(1f);
            CardUI.CardsInStore[0].Btn.SendEvent(new ClickEvent());
            Assert.True(GameplayScene.RunUntil(() => tutorial.Stage == 2 && CardUI.State == UIState.Placing, 10));

            // Stage 3: the second wave stands still until a speed button is pressed.
            GameplayScene.Drag(CardUI._onHandCards[0], area.transform.position);
            Assert.True(GameplayScene.RunUntil(() => tutorial.Stage == 3, 3));
            Player.Step(1f / 30f);
            Assert.Equal(0f, Time.timeScale);
            GameplayUI.Instance.GetSubController<GameplayUI_ChangeSpeedView>().transform.Find("FastSpeedBtn").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal(-1, tutorial.Stage);

            // Stage 4: after the shop the pit opens; its delete mode shows stage 6, leaving it stage 5.
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Shop, 30));
            Player.Run(1f);
            CardUI.CardsInStore[0].Btn.SendEvent(new ClickEvent());
            Assert.True(GameplayScene.RunUntil(() => tutorial.Stage == 4 && CardUI.State == UIState.Placing, 10));
            GameplayScene.Click(pit.transform.position);
            Assert.Equal(6, tutorial.Stage);
            GameplayScene.Click(pit.transform.position);
            Assert.Equal(5, tutorial.Stage);

            // Stage 5: the areas refuse cards, and a card thrown into the pit ends the tutorial.
            int hand = CardUI.CardsOnHand;
            GameplayScene.Drag(CardUI._onHandCards[0], area.transform.position);
            Assert.Equal((5, hand), (tutorial.Stage, CardUI.CardsOnHand));
            // The mask moved by the drag still ends its fade in.
            Player.Run(1f);
            Assert.Equal(1f, GameplayUI.Instance.GetSubController<GameplayUI_Mask>().GetComponent<CanvasGroup>().alpha);
            GameplayScene.Drag(CardUI._onHandCards[0], pit.transform.position);
            Assert.Equal(-1, tutorial.Stage);
            Assert.True(Save.LoadSettings().TUTORIAL_ALREADY_PLAYED);
        }
    }
}
