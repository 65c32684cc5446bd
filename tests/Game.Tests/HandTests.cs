/*
 * Plays whole turns through the real input path. StartRun boots the GameplayScene content, lets a
 * test reshape the first king's deck and starts a run. It waits for the Gameplay scene, builds its
 * objects, and waits for the UI to reach Placing. Each test then drags or clicks with the
 * simulated mouse and checks the hand size, turns left, the plot's card level and troops, spell
 * stacks, the pit's payment and delete mode.
 */
using System;
using Core;
using Core.Itens;
using Core.Kingdoms;
using Core.Levels;
using GameplayInterface;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>J17/J20: the king's starter cards in hand, dragged onto a kingdom area or thrown into the pit.</summary>
    public class HandTests
    {
        /// <summary>A run of the first king, with the given turns a wave and its deck as <paramref name="deck"/> leaves it, in the Gameplay scene with a kingdom area under the mouse.</summary>
        private static KingdomArea StartRun(int turns = 1, Action<DeckSo> deck = null)
        {
            GameplayScene.Boot();
            Resources.Load<WaveOptionsSo>("Levels/WaveOptions").TurnsPerWave = turns;
            // Runs before StartNewGame, so the hand dealt from the start slots already holds the
            // changed cards.
            deck?.Invoke(GameplayScene.Kings[0].Deck);
            Wave.StartNewGame(0, GameplayScene.Kings, "Gameplay");
            // Waits up to 10 s of 1/30 s frames for the scene load; Build comes after it so its
            // objects belong to the loaded Gameplay scene.
            Assert.True(GameplayScene.RunUntil(() => SceneManager.GetActiveScene().name == "Gameplay", 10));
            KingdomArea area = GameplayScene.Build();
            GameplayScene.Section(area, "_area");
            // Drags start only once the UI has reached Placing, within 3 s.
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Placing, 3));
            return area;
        }

        [Fact]
        public void DraggedStarterCardsSpawnTroopsThenLevelThemAndTheLastTurnStartsTheWave()
        {
            KingdomArea area = StartRun(2);
            // Three cards, one from each start slot, which GameplayScene fills with the same
            // troop.
            Assert.Equal(3, CardUI.CardsOnHand);
            int pauseListeners = GameplayUI_PauseMenu.OnPause.GetInvocationList().Length;

            // The placed card and the drag's clone leave the pause event.
            GameplayScene.Drag(CardUI._onHandCards[0], area.transform.position);
            // With 2 turns a wave, the first soldier sits at level 1 with one troop, two cards
            // remain and one turn is left.
            Assert.Equal((1, 1, 2, 1, pauseListeners - 1), (area.Placed.CardLevel, area.InPlot.Count, CardUI.CardsOnHand, Wave.Data.TurnsLeft,
                GameplayUI_PauseMenu.OnPause.GetInvocationList().Length));

            // A second soldier on the same plot raises it to level 2 without adding a troop and
            // uses the last turn; the wave then starts.
            GameplayScene.Drag(CardUI._onHandCards[0], area.transform.position);
            Assert.Equal((2, 1, 1, 0), (area.Placed.CardLevel, area.InPlot.Count, CardUI.CardsOnHand, Wave.Data.TurnsLeft));
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.Running, 3));
        }

        /// <summary>A spell card as its asset sets it: the stack it gives, shown on the plot.</summary>
        internal static StackSpellSo Spell(string name, Boost stack)
        {
            var spell = UnityEngine.ScriptableObject.CreateInstance<StackSpellSo>();
            (spell.name, spell.Stack, spell.ShowTerrainPopup) = (name, stack, true);
            return spell;
        }

        [Fact]
        public void ASpellDraggedOnATroopPlotStacksItsEffectOnTheTroopsAndABuildingPlotRefusesIt()
        {
            // The spell replaces slot 2, so once the first soldier is placed the spell is the
            // first card in hand.
            KingdomArea area = StartRun(2, deck => deck.StartCards_Slot02 = new CardSo[] { Spell("Static", new Boost(thunder: 1)) });
            KingdomArea building = Kinds.Area(new Vector3(2, 0));
            GameplayScene.Section(building, "_area");
            building.SetCard(Kinds.Vault);
            GameplayScene.Drag(CardUI._onHandCards[0], area.transform.position);

            // Dropped on a Vault building plot, the spell is refused: hand, turns and the
            // building's thunder boost stay at 2, 1 and 0.
            GameplayScene.Drag(CardUI._onHandCards[0], building.transform.position);
            Assert.Equal((2, 1, 0), (CardUI.CardsOnHand, Wave.Data.TurnsLeft, building.LocalBoost().ThunderBoost));
            GameplayScene.Drag(CardUI._onHandCards[0], area.transform.position);
            Assert.Equal((1, 0, 1), (CardUI.CardsOnHand, Wave.Data.TurnsLeft, area.CardEffects.UsedCount(area.CardEffects.GetCard("Static"))));
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.Running, 3));
            // The stacked thunder reaches the troop on the plot once the wave runs.
            Assert.Equal(1, area.InPlot[0].EntityData.ThunderPower);
        }

        [Fact]
        public void ADropOffTheAreasOrOfAnotherCardOrPastTheLastLevelKeepsTheCardAndTheTurnAsACardOfNoMoveKeepsTheTurn()
        {
            CardSo soldier = null, imp = null;
            KingdomArea area = StartRun(3, deck =>
            {
                soldier = deck.StartCards_Slot01[0];
                imp = GameplayScene.Kings[1].Deck.GroupArray[0].Card;
                // A card of power 3 places at the last level at once.
                CardSo strong = UnityEngine.Object.Instantiate(soldier);
                strong.CardPower = 3;
                strong.CountAsMove = false;
                deck.StartCards_Slot01 = new[] { strong };
                deck.StartCards_Slot02 = new[] { imp };
            });

            // The imp dropped at (4, 3), off every area, stays in hand, uses no turn and leaves
            // the UI in Placing.
            GameplayScene.Drag(CardUI._onHandCards[1], new Vector2(4, 3));
            Assert.Equal((3, 3, UIState.Placing), (CardUI.CardsOnHand, Wave.Data.TurnsLeft, CardUI.State));

            // Power 3 puts the copied soldier straight at level 3.
            GameplayScene.Drag(CardUI._onHandCards[0], area.transform.position);
            Assert.Equal(3, area.Placed.CardLevel);
            // Both remaining cards are dropped on the level-3 plot: one is another card and the
            // other a soldier past the last level, so neither is placed.
            GameplayScene.Drag(CardUI._onHandCards[1], area.transform.position);
            GameplayScene.Drag(CardUI._onHandCards[0], area.transform.position);
            // Equals counts the instantiated copy as the soldier it came from.
            Assert.True(area.Placed.Equals(soldier));
            Assert.Equal((3, 1), (area.Placed.CardLevel, area.InPlot.Count));
            // The card that counts no move used no turn either.
            Assert.Equal((2, 3), (CardUI.CardsOnHand, Wave.Data.TurnsLeft));
        }

        [Fact]
        public void ACardThrownInThePitPaysAndLeavesTheHandAndDeleteModeClearsAPlacedAreaButNotTheCastle()
        {
            KingdomArea area = StartRun(3);
            ThePit pit = GameplayScene.Pit(new Vector2(2, 0));
            KingdomArea castle = GameplayScene.Castle().Area;
            GameplayScene.Section(castle, "_area");
            int coins = Wave.Data.Currency;

            // Thrown into the pit, the card pays PitCurrency and uses a turn, so 3 turns become 2.
            GameplayScene.Drag(CardUI._onHandCards[0], pit.transform.position);
            Assert.Equal((coins + Wave.Options.PitCurrency, 2, 2), (Wave.Data.Currency, CardUI.CardsOnHand, Wave.Data.TurnsLeft));

            GameplayScene.Drag(CardUI._onHandCards[0], area.transform.position);
            Assert.Single(area.InPlot);
            // A click on the pit with no card dragged switches the UI to Destroy.
            GameplayScene.Click(pit.transform.position);
            Assert.Equal(UIState.Destroy, CardUI.State);
            GameplayScene.Click(area.transform.position);
            Assert.Equal((null, 0), (area.Placed, area.InPlot.Count));
            // In delete mode, a click on the castle's area leaves it a castle.
            GameplayScene.Click(castle.transform.position);
            Assert.True(castle.IsCastle);
            // The delete view's exit button leaves the mode.
            var view = GameplayUI.Instance.GetSubController<GameplayUI_DeleteView>();
            view.Q<Button>("DestroyExitBtn").onClick.Invoke();
            Assert.Equal((false, UIState.Placing), (view.DeleteModeEnabled, CardUI.State));
        }
    }
}
