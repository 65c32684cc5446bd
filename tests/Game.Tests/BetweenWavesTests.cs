using System;
using System.Linq;
using Core;
using Core.Itens;
using Core.UIElements;
using GameplayInterface;
using Policies;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using Xunit;
using Button = UnityEngine.UI.Button;
using Object = UnityEngine.Object;
using ScriptableObject = UnityEngine.ScriptableObject;

namespace Game.Tests
{
    /// <summary>J19: between waves, from Wave.EndWave: shop, policies, merchant, diplomat, king switch, the year, the last wave.</summary>
    public class BetweenWavesTests
    {
        /// <summary>A run of kings[king] (after <paramref name="before"/> edits the boot's assets) in its built Gameplay scene with a day cycle, once placing.</summary>
        private static VisualElement Begin(int king = 0, Action before = null)
        {
            GameplayScene.Boot();
            // This runs after Boot and before StartNewGame, so its asset edits are the ones the
            // run starts with.
            before?.Invoke();
            Wave.StartNewGame(king, GameplayScene.Kings, "Gameplay");
            Assert.True(GameplayScene.RunUntil(() => SceneManager.GetActiveScene().name == "Gameplay", 10));
            GameplayScene.Build();
            GameplayScene.DayCycle();

            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Placing, 3));
            return Object.FindObjectOfType<CardUI>().GetComponent<UIDocument>().rootVisualElement;
        }

        /// <summary>Ends the given day's wave (index day - 1) as won, into the shop, and buys its first card.</summary>
        private static void ShopAfterDay(int day)
        {
            // The wave index is the day less one: day 1 is index 0.
            Wave.Data.SetWave(day - 1);
            // The second argument marks the wave as won.
            Wave.EndWave(UIState.Shop, true);
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Shop, 1));
            // Buying closes the store; on a policy day the state then becomes Policy.
            Click(CardUI.CardsInStore[0]);
        }

        private static void Click(CardInterface card) => card.Btn.SendEvent(new ClickEvent());

        private static string Price(CardInterface card) => card.Btn.Q<UILabel>("CardPrice").text;

        [Fact]
        public void TheShopSellsOneOfThreeWaveKingCardsThenTheYearTurnsToTheNextDay()
        {
            VisualElement root = Begin();
            int hand = CardUI.CardsOnHand;

            Wave.EndWave(UIState.Shop, true);
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Shop, 1));
            CardInterface[] offer = CardUI.CardsInStore;
            Assert.Equal(3, offer.Length);
            Assert.All(offer, card => Assert.Contains(Wave.WaveKing.Scriptable.Deck.GroupArray, entry => entry.Card == card.Card));

            Click(offer[0]);
            // Taking one card empties the store and leaves the state None until the next placing.
            Assert.Equal((hand + 1, 0, UIState.None), (CardUI.CardsOnHand, CardUI.CardsInStore.Length, CardUI.State));
            Assert.Equal(offer[0].Card, CardUI._onHandCards[^1].Card);
            var year = GameplayUI.Instance.GetSubController<GameplayUI_YearShowcasePanel>();
            Assert.Equal("Year 2", year.Q<TMP_Text>("YearText").text);

            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Placing, 5));
            Assert.Equal("Day 2", root.Q<UILabel>("WaveText").text);
        }

        [Fact]
        public void APolicyYearOffersTwoOpenPoliciesAndTheKingsOwnAndTheChosenOneApplies()
        {
            // King 1 owns the KingOfSpells policy that the middle slot offers.
            Begin(king: 1);
            ShopAfterDay(Wave.Options.PolicyChoosingWave);

            Assert.Equal(UIState.Policy, CardUI.State);
            CardInterface[] offer = CardUI.CardsInStore;
            // The king's own policy sits in the middle, with an open policy on each side.
            Assert.Equal(new[] { CardOwnership.No_King, CardOwnership.KingOfSpells, CardOwnership.No_King }, offer.Select(card => card.Policy.Owner));
            Assert.NotEqual(offer[0].Policy, offer[2].Policy);

            Click(offer[1]);
            Assert.True(PolicyVariables.Instance.RANDOM_AUTO_THUNDERS);
            Assert.Empty(CardUI.CardsInStore);
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Placing, 5));
        }

        [Fact]
        public void TheMerchantSellsAtRisingPricesRerollsAtRisingCostsRefusesWhatTheCoinsMissAndGoesOnToTheShop()
        {
            Begin();
            var merchant = GameplayUI.Instance.GetSubController<GameplayUI_MerchantView>();
            var store = ScriptableObject.CreateInstance<MerchantStoreSO>();
            // The private serialized fields are set by reflection; the store holds the first deck
            // card of each king.
            GameplayHud.SetField(store, "_groupArray", GameplayScene.Kings.GroupArray.Select(king => king.Deck[0].Card).ToArray());
            var so = ScriptableObject.CreateInstance<MerchantSO>();
            GameplayHud.SetField(so, "_groupArray", new[] { store });
            // A card costs 10, and 5 more for each one bought; a reroll costs 3, and 2 more for
            // each reroll; each store holds 2 cards.
            foreach ((string field, int value) in new[] { ("m_InitialCardCost", 10), ("m_CostIncreasePerCard", 5), ("m_InitialRollCost", 3), ("m_CostIncreasePerRoll", 2), ("m_CardsPerStore", 2) })
                GameplayHud.SetField(so, field, value);
            GameplayHud.SetField(merchant, "m_MerchantSO", so);
            // This is the merchant day's index, so ending this wave opens the merchant.
            Wave.Data.SetWave(Wave.Options.MerchantDays - 1);
            // ModifyCurrencyBy takes a change, so this sets the coins to exactly 13. Then 13 - 10
            // leaves 3, which falls short of the next card at 15. The first reroll at 3 leaves 0,
            // and the second at 5 is refused.
            Wave.Data.ModifyCurrencyBy(13 - Wave.Data.Currency);
            int hand = CardUI.CardsOnHand;

            // As the last enemy's death ends a merchant day's wave.
            Wave.EndWave(Wave.ShowMerchantOnWaveEnd ? UIState.Merchant : UIState.Shop, true);
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Merchant, 1));
            CardInterface[] offer = CardUI.CardsInStore;
            Assert.Equal(new[] { "10", "10" }, offer.Select(Price));

            Click(offer[0]);
            Assert.Equal((3, hand + 1, "15"), (Wave.Data.Currency, CardUI.CardsOnHand, Price(offer[1])));
            Click(offer[1]);
            // A refused purchase leaves both the coins and the hand as they were.
            Assert.Equal((3, hand + 1), (Wave.Data.Currency, CardUI.CardsOnHand));
            Assert.Equal(new[] { offer[1] }, CardUI.CardsInStore);

            Button reroll = merchant.Q<Button>("RerollBtn");
            reroll.onClick.Invoke();
            Assert.Equal((0, "Reroll (5)"), (Wave.Data.Currency, reroll.GetComponentInChildren<TMP_Text>().text));
            CardInterface[] rerolled = CardUI.CardsInStore;
            // Both prices are 15 because the card cost rose after the first purchase.
            Assert.Equal(new[] { "15", "15" }, rerolled.Select(Price));
            Assert.DoesNotContain(offer[1], rerolled);
            reroll.onClick.Invoke();
            // The refused reroll leaves the store unchanged.
            Assert.Equal(rerolled, CardUI.CardsInStore);

            merchant.Q<Button>("ContinueBtn").onClick.Invoke();
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Shop, 1));
            // Continuing moves the index on to the next wave and opens a shop of three cards.
            Assert.Equal((Wave.Options.MerchantDays, 0, 3), (Wave.Data.Wave, Wave.Data.Currency, CardUI.CardsInStore.Length));
        }

        [Fact]
        public void MoneyForTheDiplomatBuysPeaceWithTheWaveKingAndSkipsTheBattle()
        {
            VisualElement root = Begin();
            Wave.Data.SetWave(Wave.Options.DiplomaticDays - 1);
            // The coins are set to exactly CurrencyPerWave, the sum the money button hands over.
            Wave.Data.ModifyCurrencyBy(Wave.Options.CurrencyPerWave - Wave.Data.Currency);
            // With two kings, the one rival is the enemy.
            KingAffection rival = Wave.GetEnemyKings().Single();

            // Placing the card on a diplomat day opens the diplomat before any battle.
            Wave.PlacedCard();
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Diplomat, 3));
            root.Q("DiplomatMoneyBtn").SendEvent(new ClickEvent());

            // All the coins go to the rival, which stops being an enemy.
            Assert.Equal((0, (uint)Wave.Options.CurrencyPerWave, false), (Wave.Data.Currency, rival.Money, rival.IsEnemy));
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Shop, 1));
            // The index moves on without the wave ever running.
            Assert.Equal((Wave.Options.DiplomaticDays, false), (Wave.Data.Wave, Wave.Data.Running));
        }

        [Fact]
        public void ADiplomatUnpaidStaysAndTheBattleChoiceFights()
        {
            VisualElement root = Begin();
            Wave.Data.SetWave(Wave.Options.DiplomaticDays - 1);
            Wave.PlacedCard();
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Diplomat, 3));

            // Without the coins set as in the test above, the money choice changes neither the
            // state nor the enmity.
            root.Q("DiplomatMoneyBtn").SendEvent(new ClickEvent());
            Assert.Equal((UIState.Diplomat, true), (CardUI.State, Wave.WaveKing.IsEnemy));

            root.Q("DiplomatEnemyBtn").SendEvent(new ClickEvent());
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.Running, 1));
            Assert.Equal(UIState.Battle, CardUI.State);
        }

        [Fact]
        public void AtTheKingSwitchYearFriendsAndEnemiesSwapAndTheNewEnemiesAreShown()
        {
            // A third king, so that one rival starts as a friend.
            Begin(before: () =>
            {
                // The castle is copied as well, so that setting its Owner leaves king 1's castle
                // asset untouched.
                KingSo third = Object.Instantiate(GameplayScene.Kings[1]);
                third.name = "KingOfBlood";
                third.Castle = Object.Instantiate(third.Castle);
                third.Castle.Owner = CardOwnership.KingOfBlood;
                // The kings group's private array is replaced by reflection to append the third
                // king.
                GameplayHud.SetField(GameplayScene.Kings, "_groupArray", GameplayScene.Kings.GroupArray.Append(third).ToArray());
            });
            KingAffection enemy = Wave.GetEnemyKings().Single();
            // With three kings, the run starts with one rival as an enemy and the other as a
            // friend.
            KingAffection friend = Wave.Data.Kings.Single(king => !king.IsEnemy);

            ShopAfterDay(Wave.Options.KingSwitchWave);
            Assert.Equal((false, true), (enemy.IsEnemy, friend.IsEnemy));
            var showcase = GameplayUI.Instance.GetSubController<GameplayUI_EnemyShowcase>();
            // One card is shown for the one new enemy.
            Assert.Equal(1, showcase.transform.Find("CardHolder").childCount);

            // Accept is pressed only once the showcase can take input.
            Assert.True(GameplayScene.RunUntil(() => showcase.GetComponent<CanvasGroup>().interactable, 2));
            showcase.Q<Button>("AcceptBtn").onClick.Invoke();
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Placing, 2));
            Assert.False(showcase.gameObject.activeSelf);
        }

        [Fact]
        public void TheLastWaveEndsTheRunSavedAndBackToTheMenu()
        {
            Begin();
            Wave.Data.SetWave(Wave.Options.MaximumWaves - 1);

            Wave.EndWave(UIState.Shop, true);
            Assert.True(GameplayScene.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 3));
            Assert.Equal(Wave.Options.MaximumWaves, SaveSettings.Instance.GAME_STATISTICS.Single().Wave);
        }

        [Fact]
        public void TheDayGivesTheWaveTypePolicyBeforeMerchantBeforeDiplomat()
        {
            GameplayScene.Boot();
            Wave.StartNewGame(0, GameplayScene.Kings, "Gameplay");
            Assert.True(GameplayScene.RunUntil(() => SceneManager.GetActiveScene().name == "Gameplay", 10));
            WaveType Day(int day) => Wave.GetWaveType(day - 1);

            // In order, days 1, 8, 9, 10, 72 and 90 map to Battle, Diplomat, Merchant, Policy,
            // Merchant and Policy.
            Assert.Equal(new[] { WaveType.Battle, WaveType.Diplomat, WaveType.Merchant, WaveType.Policy, WaveType.Merchant, WaveType.Policy },
                new[] { 1, 8, 9, 10, 72, 90 }.Select(Day));
            // With the merchant off, day 72 falls to the diplomat, so the merchant ranks above the
            // diplomat.
            Wave.Options.DisableMerchant = true;
            Assert.Equal(WaveType.Diplomat, Day(72));
        }
    }
}
