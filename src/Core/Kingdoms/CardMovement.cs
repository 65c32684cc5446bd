/*
 * Counts how many times each card has been used, with one dictionary entry per card.
 * RegisterCardUsage adds a card with a count of 1 or raises its count, and UsedCount reads a count
 * or returns 0 for an unknown card. DoubleEffects doubles every stored count at once. HasCard and
 * GetCard find cards by matching their name field rather than by reference.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Itens;
using UnityEngine;

namespace Core.Kingdoms
{
    public class CardMovement
    {
        Dictionary<CardSo, int> m_CardMovements;

        public CardMovement()
        {
            m_CardMovements = new Dictionary<CardSo, int>();
        }

        public void RegisterCardUsage(CardSo card)
        {
            // When a stored key equals the card, that stored key is used for the increment, so the
            // card keeps a single entry.
            if (m_CardMovements.Any(storedCard => storedCard.Key.Equals(card)))
            {
                card = m_CardMovements.First(storedCard => storedCard.Key.Equals(card)).Key;
                m_CardMovements[card]++;
                return;
            }

            m_CardMovements.Add(card, 1);
        }

        public int UsedCount(CardSo card)
        {
            if (m_CardMovements.TryGetValue(card, out int value))
                return value;
            return 0;
        }

        public KeyValuePair<CardSo, int>[] GetValues()
        {
            return m_CardMovements.ToArray();
        }

        public void DoubleEffects()
        {
            // The loop walks a copied array, not the dictionary, so it is not walking the
            // collection it writes to.
            foreach (var kvp in GetValues())
            {
                m_CardMovements[kvp.Key] *= 2;
            }
        }

        public void Clear()
        {
            m_CardMovements.Clear();
        }

        public void DebugCardNames()
        {
            m_CardMovements.Foreach((CardSo card, int quantity)
                => Debug.Log($"Card: {card.name} - Quantity: {quantity}"));
        }
        public bool HasCard(string friendlyName)
        {
            return m_CardMovements.Any(card => card.Key.name == friendlyName);
        }

        /// <summary>
        /// First throws when no card has that name, so callers should check HasCard first.
        /// </summary>
        public CardSo GetCard(string friendlyName)
        {
            return m_CardMovements.First(card => card.Key.name == friendlyName).Key;
        }
    }
}
