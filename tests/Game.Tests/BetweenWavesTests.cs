using System.Linq;
using Core;
using Core.UIElements;
using GameplayInterface;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using Xunit;

namespace Game.Tests
{
    /// <summary>J19: between waves, from Wave.EndWave: shop, policies, merchant, diplomat, king switch, the year, the last wave.</summary>
    public class BetweenWavesTests
    {
        /// <summary>A run of kings[king] from the given wave with the given coins, in its built Gameplay scene with a day cycle, once placing.</summary>
        private static VisualElement Begin(int wave, int coins = 0, int king = 0)
        {
            GameplayScene.Boot();
            SaveSettings.Instance.START_WAVE = wave;
            SaveSettings.Instance.START_COINS = coins;
            Wave.StartNewGame(king, GameplayScene.Kings, "Gameplay");
            Assert.True(GameplayScene.RunUntil(() => SceneManager.GetActiveScene().name == "Gameplay", 10));
            GameplayScene.Build();

            var day = new GameObject("DayCycle");
            day.SetActive(false);
            GameplayHud.SetField(day.AddComponent<DayCycle>(), "_globalLight", new GameObject("GlobalLight", typeof(Light2D)).GetComponent<Light2D>());
            GameplayHud.SetField(day.GetComponent<DayCycle>(), "_lerpSpeed", 1f);
            day.SetActive(true);

            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Placing, 3));
            return Object.FindObjectOfType<CardUI>().GetComponent<UIDocument>().rootVisualElement;
        }

        private static void Click(CardInterface card) => card.Btn.SendEvent(new ClickEvent());

        [Fact]
        public void TheShopSellsOneOfThreeWaveKingCardsThenTheYearTurnsToTheNextDay()
        {
            VisualElement root = Begin(0);
            int hand = CardUI.CardsOnHand;

            Wave.EndWave(UIState.Shop, true);
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Shop, 1));
            CardInterface[] offer = CardUI.CardsInStore;
            Assert.Equal(3, offer.Length);
            Assert.All(offer, card => Assert.Contains(Wave.WaveKing.Scriptable.Deck.GroupArray, entry => entry.Card == card.Card));

            Click(offer[0]);
            Assert.Equal((hand + 1, 0, UIState.None), (CardUI.CardsOnHand, CardUI.CardsInStore.Length, CardUI.State));
            Assert.Equal(offer[0].Card, CardUI._onHandCards[^1].Card);
            var year = GameplayUI.Instance.GetSubController<GameplayUI_YearShowcasePanel>();
            Assert.Equal("Year 2", year.Q<TMP_Text>("YearText").text);

            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Placing, 5));
            Assert.Equal("Day 2", root.Q<UILabel>("WaveText").text);
        }
    }
}
