using System;
using System.Reflection;
using Core;
using Core.Kingdoms;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using Xunit;

namespace Game.Tests
{
    /// <summary>J17/J18: the run's wave loop, from a new game through a placement and a battle to the shop, whose card takes the placed card's deck slot.</summary>
    public class WaveTests
    {
        [Fact]
        public void APlacementStartsTheWaveKingsAttackAndWinningItPaysAndOpensTheShopWhoseCardTakesThePlacedOnesDeckSlot()
        {
            GameplayScene.Boot();
            Wave.StartNewGame(0, GameplayScene.Kings, "Gameplay");
            Assert.True(GameplayScene.RunUntil(() => SceneManager.GetActiveScene().name == "Gameplay", 10));
            KingdomArea area = GameplayScene.Build();
            GameplayScene.DayCycle();
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Placing, 3));
            int currency = Wave.Data.Currency;

            // A hand card dropped on the hovered area, as CardUI raises Place on a drop.
            Card.Selected = CardUI._onHandCards[0];
            area._goingToPlace = true;
            ((Action)typeof(CardUI).GetField("Place", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))();

            Assert.True(GameplayScene.RunUntil(() => Wave.Data.Running, 5));
            // Wave 0 buys StartPoints of the rival's one-point imps.
            Assert.Equal((UIState.Battle, 1, (int)Wave.Options.StartPoints), (CardUI.State, Wave.AlliesAlive, Wave.EnemiesAlive));
            Assert.True(GameplayScene.RunUntil(() => !Wave.Data.Running && CardUI.State == UIState.Shop, 30));
            Assert.Equal((1, currency + Wave.Options.CurrencyPerWave), (Wave.Data.Wave, Wave.Data.Currency));

            CardUI.CardsInStore[0].Btn.SendEvent(new ClickEvent());
            Assert.Equal(GameplayScene.Kings[1].Deck[0].Card, Wave.PlayerDeck[0].Card);
        }
    }
}
