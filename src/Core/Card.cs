/*
 * Drives the card flow between waves. It fills the shop from a king's deck, swaps a bought card
 * into the player's deck, offers three policy cards, and chooses the UI state and day cycle that
 * follow shopping or the policy choice. Awake stores the instance that CastleArea reads and resets
 * the selection and the used-policy list, so the static calls depend on this component having
 * woken in the scene.
 */
using Core.Entities;
using Core.Itens;
using GameplayInterface;
using Policies;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Core
{
    public class Card : MonoBehaviour
    {
        #region Public
        private static Card Instance;
        public static CardInterface Selected { get; set; }
        public static CardInterface LastUsed { get; set; }
        /// <summary>
        /// Reads through Instance, so it throws until Awake has run.
        /// </summary>
        public static Components.RectCollider CastleArea => Instance._friendlyAttackArea;
        #endregion
        [SerializeField] Entities.Castle _castle;
        [SerializeField] Components.RectCollider _friendlyAttackArea;

        [Space]
        [SerializeField] private KingCollectionSo _kings;

        /// <summary>
        /// Non-repeatable policies already picked; reset in Awake and filled by the policy card
        /// callbacks.
        /// </summary>
        static List<Policy> m_UsedPolicies;

        void Awake()
        {
            Instance = this;
            Selected = null;
            m_UsedPolicies = new List<Policy>();
        }
        void Start()
        {
            if (SpawnRepeatingStarters())
                return;

            Wave.PlayerKing.Scriptable.SpawnStarters(null);
        }

        /// <summary>
        /// Creates cards to the store based on the input KingSo.
        /// </summary>
        public static void CreateStoreCards(KingSo king)
        {
            if (SpawnRepeatingStoreCards())
                return;

            Debug.Log($"Spawning store cards for {king.name} - Current: {Wave.WaveKing.Name} - LastKing: {Wave.LastWaveKing.Name}");
            CardUI.BuysLeft = 1;

            bool spawnedCastle = false;
            HashSet<(string card, CardOwnership owner)> set = new();
            for (int i = 0; i < 3; i++)
            {
                var card = king.GetRandomFromDeck();
                // && binds tighter than ||, so once a castle is placed, further castles are
                // redrawn without limit. A duplicate name and owner pair is redrawn at most ten
                // times, after which the duplicate is kept.
                for (int c = 0; ((card is CastleSo && spawnedCastle) || c < 10 &&
                                set.Contains((card.name, card.Owner))); card = king.GetRandomFromDeck(), c++) ;

                // A drawn castle becomes the player king's own castle, and the flag keeps it to
                // one per shop.
                if (card is CastleSo)
                {
                    card = Wave.PlayerKing.Scriptable.Castle;
                    spawnedCastle = true;
                }

                set.Add((card.name, card.Owner));
                CardUI.CreateStoreCard(new(card, king), null);
            }                
        }
        public static void BuyCard(CardSo card)
        {
            var lastKing = Wave.LastWaveKing;
            // The last used card is the one replaced in the deck; with none, the bought card only
            // appears in the UI.
            if (LastUsed != null)
                SubstituteCard(LastUsed.Card, card);

            CardUI.CreateCard(new(card, lastKing.Scriptable), Wave.PlayerKing.Scriptable.KingColor, null, false);
        }

        private void OnDrawGizmos() => _friendlyAttackArea.DrawGizmo(new Color(0.1f, 0.2f, 1f, 0.1f), new Color(0.1f, 0.2f, 1f, 1f));
        #region Custom Functions
        #region Deck
        public static void SubstituteCard(CardSo oldCard, CardSo newCard)
        {
            // Only the first entry holding the old card is replaced, and nothing changes when the
            // card is absent.
            int index = Array.FindIndex(Wave.PlayerDeck.GroupArray, entry => entry.Card == oldCard);
            if (index < 0)
                return;

            Wave.PlayerDeck.GroupArray[index] = new DeckEntry()
            {
                Card = newCard,
                SpawnOnDeck = true
            };
        }
        #endregion

        #region Shopping
        internal static void FinishedShopping()
        {
            CardUI.DeleteStoreCards();
            GameplayUI.Instance.GetSubController<GameplayUI_ShopView>().Hide();

            // The king-switch wave is checked before the policy wave; e.g. with PolicyChoosingWave
            // 3, waves 3, 6 and 9 open the policy choice unless one equals KingSwitchWave.
            if (Wave.Data.Wave == Wave.Options.KingSwitchWave)
            {
                Wave.SwitchEnemyKings();
                GameplayUI.Instance.GetSubController<GameplayUI_EnemyShowcase>().ShowcaseEnemies();
            }
            else if (Wave.Data.Wave % Wave.Options.PolicyChoosingWave == 0)
            {
                CardUI.SetState(UIState.Policy);
            }
            else
            {
                var tutorial = GameplayUI.Instance.GetSubController<GameplayUI_Tutorial>();
                // Tutorial stages 1 and 3 are followed by a day cycle that shows stages 2 and 4
                // instead of returning to placing.
                if (tutorial.IsLastStage(1))
                {
                    CardUI.SetState(UIState.None);
                    DayCycle.Instance.CycleDay(() =>
                    {
                        tutorial.ShowStage(2);
                    });
                }
                else if (tutorial.IsLastStage(3))
                {
                    CardUI.SetState(UIState.None);
                    DayCycle.Instance.CycleDay(() =>
                    {
                        tutorial.ShowStage(4);
                    });
                }
                else
                {
                    // Normal flow: the year is shown, UIState.None holds input during the day
                    // cycle, and placing resumes when the cycle completes.
                    GameplayUI.Instance.GetSubController<GameplayUI_YearShowcasePanel>().ShowcaseYear();
                    CardUI.SetState(UIState.None);
                    DayCycle.Instance.CycleDay(() =>
                    {
                        CardUI.SetState(UIState.Placing);
                    });
                }
            }
        }

        internal static void FinishedPolicies()
        {
            CardUI.DeleteStoreCards();
            GameplayUI.Instance.GetSubController<GameplayUI_PolicyView>().Hide();

            // With the marketplace enabled the merchant opens next; otherwise the flow matches the
            // normal end of shopping.
            if (PolicyVariables.Instance.MARKETPLACE_ENABLED)
            {
                CardUI.SetState(UIState.Merchant);
            }
            else
            {
                GameplayUI.Instance.GetSubController<GameplayUI_YearShowcasePanel>().ShowcaseYear();
                CardUI.SetState(UIState.None);
                DayCycle.Instance.CycleDay(() =>
                {
                    CardUI.SetState(UIState.Placing);
                });
            }
        }

        internal static void CreatePolicyCards()
        {
            if (SpawnRepeatingPolicyCards())
                return;

            var currentOwner = Wave.PlayerKing.Scriptable.Castle.Owner;
            // Offers one policy tied to the player's castle owner and two ownerless ones, all
            // taken from policies not yet recorded as used.
            var remainingPolicies = Policy.GetAll().Without(m_UsedPolicies);
            var openPolicies =
                remainingPolicies.Where(policy => policy.Owner == CardOwnership.No_King).ToArray();
            var currentActive =
                remainingPolicies.Where(policy => policy.Owner == currentOwner).GetRandom();
            var ownerless01 =
                openPolicies.GetRandom();
            var ownerless02 =
                openPolicies.Where(policy => policy != ownerless01).GetRandom();

            var lastWaveKing = Wave.LastWaveKing.Scriptable;
            var playerKing = Wave.PlayerKing.Scriptable;

            void addToUsedPolicies(Policy policy)
            {
                if (policy.Repeatable)
                    Debug.Log($"{policy.name} was NOT added to the used policies pool because it is repeatable.");
                else
                {
                    m_UsedPolicies.Add(policy);
                    Debug.Log($"Added {policy.name} to the used policies pool...");
                }
            }

            // Each card's callback receives the card and records its policy through
            // addToUsedPolicies.
            CardUI.CreatePolicyCard(
                new CardInterface(ownerless01, lastWaveKing),
                x => addToUsedPolicies(x.Policy));

            CardUI.CreatePolicyCard(
                new CardInterface(currentActive, playerKing),
                x => addToUsedPolicies(x.Policy));

            CardUI.CreatePolicyCard(
                new CardInterface(ownerless02, lastWaveKing),
                x => addToUsedPolicies(x.Policy));

        }
        #endregion


        bool SpawnRepeatingStarters()
        {
            return false;
        }
        static bool SpawnRepeatingStoreCards()
        {
            return false;
        }

        static bool SpawnRepeatingPolicyCards()
        {
            return false;
        }
        #endregion

        #region Merchant
        public static void CreateMerchantCard(MerchantStoreSO store, Action<MerchantStoreSO> onBuyCard)
        {
            var cards = CardUI.CardsInStore.Select(cardInterface => cardInterface.Card).ToArray();
            // The predicate is true for cards whose name matches a card currently in the store.
            var selected = store.GetRandom(card => cards.Any(c => c.name == card.name));

            // As in the shop, a castle becomes the player king's own castle.
            if (selected is CastleSo)
                selected = Wave.PlayerKing.Scriptable.Castle;

            var cardInterface = new CardInterface(selected, Wave.PlayerKing.Scriptable);
            CardUI.CreateMerchantCard(cardInterface, cardBought =>
            {
                // The callback ignores the bought card and reports the store to the caller.
                onBuyCard?.Invoke(store);
            });
        }
        #endregion
    }
}
