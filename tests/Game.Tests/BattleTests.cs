using System.Linq;
using Core;
using Core.Kingdoms;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>J18: the battle wave, and the combat rules its fights rest on.</summary>
    public class BattleTests
    {
        [Fact]
        public void OnTheLastLifeTheFormationOutfightsTheGarrisonReachesTheCastleAndTheRunEndsSaved()
        {
            GameplayScene.Boot();
            SaveSettings.Instance.START_WAVE = 4;
            Resources.Load<GameObject>("Levels/Formation").transform.position = new Vector3(4, 0);
            Wave.StartNewGame(0, GameplayScene.Kings, "Gameplay");
            Assert.True(GameplayScene.RunUntil(() => SceneManager.GetActiveScene().name == "Gameplay", 10));
            KingdomArea area = GameplayScene.Build();
            GameplayScene.Section(area, "_area");
            GameplayScene.Castle();
            PlayerLife.Instance.SetLife(1);
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Placing, 3));
            GameplayScene.Drag(CardUI._onHandCards[0], area.transform.position);

            // Wave 4 buys 4 * 5 ^ 1.1 points of imps, each on its own spot of the formation.
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.Running, 5));
            Assert.Equal(23, Wave.Enemies.Select(enemy => enemy.SpawnPosition).Where(spot => spot.x > 3).Distinct().Count());
            Assert.True(GameplayScene.RunUntil(() => Wave.AlliesAlive == 0, 5));
            Assert.InRange(Wave.EnemiesAlive, 1, 22);

            Assert.True(GameplayScene.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 10));
            Assert.Equal(0, PlayerLife.Instance.HealthPoints);
            Assert.Equal(5, Assert.Single(SaveSettings.Instance.GAME_STATISTICS).Wave);
        }
    }
}
