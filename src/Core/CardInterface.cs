/*
 * Wraps either a card or a policy, together with its king, an optional button and callbacks, for a
 * selection list. Each constructor appends ten random numbers to SelectionSalt, so two wrappers of
 * the same asset still get different GetName results. Place runs the button-removal callback and
 * then marks the wrapper as placed.
 */
using System;

using Core.Entities;
using Core.Itens;
using Core.UIElements;

using UnityEngine;

namespace Core
{
    public class CardInterface
    {
        public KingSo King;
        public CardSo Card;
        public Policies.Policy Policy;
        public UIButton Btn;
        public string SelectionSalt;

        public Action DeleteBtn;
        public Action<int> UpdateCost;

        /// <summary>
        /// Falls back to the policy's name when no card is set. Each constructor sets exactly one
        /// of Card or Policy.
        /// </summary>
        public string GetName()
            => (Card == null ? Policy.name : Card.name) + SelectionSalt;

        public bool Placed
        { get; set; }

        public CardInterface(CardSo card,KingSo king)
        {
            if (card == null)
                throw new ArgumentNullException(nameof(card));
            Card = card;
            King = king;
            Btn = null;
            DeleteBtn = null;
            Placed = false;
            SelectionSalt = "";
            // Concatenates ten random integers, each in [0, 890890), into one suffix string.
            for (int i = 0; i < 10; i++)
            {
                SelectionSalt += $"{UnityEngine.Random.Range(0, 890890)}";
            }
        }
        public CardInterface(Policies.Policy policy, KingSo king)
        {
            if (policy == null)
                throw new ArgumentNullException(nameof(policy));
            Policy = policy;
            King = king;
            Btn = null;
            DeleteBtn = null;
            Placed = false;
            SelectionSalt = "";
            for (int i = 0; i < 10; i++)
            {
                SelectionSalt += $"{UnityEngine.Random.Range(0, 890890)}";
            }
        }

        public void Place()
        {
            // If no DeleteBtn callback has been assigned, the call is skipped and only the flag
            // changes.
            DeleteBtn?.Invoke();
            Placed = true;
        }

        /// <summary>
        /// Needs a card-backed instance; Card is null when the wrapper is built from a policy.
        /// </summary>
        public CardContainer ToCardContainer() => Card.ToCardContainer();
    }
}
