using Core;
using Core.Kingdoms;
using Core.Levels;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>J17: the king's starter cards in hand, dragged onto a kingdom area.</summary>
    public class HandTests
    {
        private static KingdomArea StartRun(int turns = 1)
        {
            GameplayScene.Boot();
            Resources.Load<WaveOptionsSo>("Levels/WaveOptions").TurnsPerWave = turns;
            Wave.StartNewGame(0, GameplayScene.Kings, "Gameplay");
            Assert.True(GameplayScene.RunUntil(() => SceneManager.GetActiveScene().name == "Gameplay", 10));
            KingdomArea area = GameplayScene.Build();
            GameplayScene.Section(area, "_area");
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Placing, 3));
            return area;
        }

        [Fact]
        public void DraggedStarterCardsSpawnTroopsThenLevelThemAndTheLastTurnStartsTheWave()
        {
            KingdomArea area = StartRun(2);
            Assert.Equal(3, CardUI.CardsOnHand);

            GameplayScene.Drag(CardUI._onHandCards[0], area.transform.position);
            Assert.Equal((1, 1, 2, 1), (area.Placed.CardLevel, area.InPlot.Count, CardUI.CardsOnHand, Wave.Data.TurnsLeft));

            GameplayScene.Drag(CardUI._onHandCards[0], area.transform.position);
            Assert.Equal((2, 1, 1, 0), (area.Placed.CardLevel, area.InPlot.Count, CardUI.CardsOnHand, Wave.Data.TurnsLeft));
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.Running, 3));
        }
    }
}
