/*
 * Deck asset: a collection of DeckEntry records plus three pools of starting cards. SpawnStarters
 * draws one random card from each pool and builds its UI card with the player king's data. The Get
 * methods filter the entries by troop type.
 */
using System.Collections.Generic;
using Core.Entities;
using Core.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Core.Itens
{
    /// <summary>
    /// One deck slot: the card plus a flag that is on by default.
    /// </summary>
    [System.Serializable]
    public class DeckEntry
    {
        public CardSo Card;
        public bool SpawnOnDeck = true;
    }

    [CreateAssetMenu(menuName = "Cards/Deck")]
    public class DeckSo : CollectionSo<DeckEntry>
    {
        [Space]
        public CardSo[] StartCards_Slot01;
        [Space]
        public CardSo[] StartCards_Slot02;
        [Space]
        public CardSo[] StartCards_Slot03;
        [Space]
        public CardSo Merchant;
        public CardSo Diplomat;

        /// <summary>
        /// Random.Range with ints excludes the upper bound, so each draw picks an index from 0 to
        /// Length - 1, and each pool must hold at least one card. Only slot 1 passes true as
        /// CreateCard's last argument.
        /// </summary>
        public void SpawnStarters(Color col, System.Action<CardInterface> link = null)
        {
            // Slot 1
            CardInterface c = new CardInterface(StartCards_Slot01[UnityEngine.Random.Range(0, StartCards_Slot01.Length)], Wave.PlayerKing.Scriptable);
            CardUI.CreateCard(c, col, link, true);

            // Slot 2
            CardInterface c2 = new CardInterface(StartCards_Slot02[UnityEngine.Random.Range(0, StartCards_Slot02.Length)], Wave.PlayerKing.Scriptable);
            CardUI.CreateCard(c2, col, link, false);

            // Slot 3
            CardInterface c3 = new CardInterface(StartCards_Slot03[UnityEngine.Random.Range(0, StartCards_Slot03.Length)], Wave.PlayerKing.Scriptable);
            CardUI.CreateCard(c3, col, link, false);
        }

        public TroopSo[] GetBattlers()
        {
            // Capacity is the entry count, the most entries that can match.
            List<TroopSo> battlers = new List<TroopSo>(Length);

            for (int i = 0; i < Length; i++)
            {
                // Entries whose card is not a TroopSo, including null cards, are skipped.
                if (GroupArray[i].Card is TroopSo && ((TroopSo)GroupArray[i].Card).Type == EntityType.Battle)
                    battlers.Add(((TroopSo)GroupArray[i].Card));
            }

            // An empty result throws instead of returning an empty array; the other two Get
            // methods do the same for their type.
            if (battlers.Count == 0)
                throw new System.Exception("King doesn't have any Battlers");

            return battlers.ToArray();
        }
        public TroopSo[] GetDiplomats()
        {
            List<TroopSo> diplos = new List<TroopSo>(Length);

            for (int i = 0; i < Length; i++)
            {
                if (GroupArray[i].Card is TroopSo && ((TroopSo)GroupArray[i].Card).Type == EntityType.Diplomat)
                    diplos.Add(((TroopSo)GroupArray[i].Card));
            }

            if (diplos.Count == 0)
                throw new System.Exception("King doesn't have any Diplomats");

            return diplos.ToArray();
        }
        public TroopSo[] GetMerchants()
        {
            List<TroopSo> merchants = new List<TroopSo>(Length);

            for (int i = 0; i < Length; i++)
            {
                if (GroupArray[i].Card is TroopSo && ((TroopSo)GroupArray[i].Card).Type == EntityType.Merchant)
                    merchants.Add(((TroopSo)GroupArray[i].Card));
            }

            if (merchants.Count == 0)
                throw new System.Exception("King doesn't have any Merchants");

            return merchants.ToArray();
        }
    }
}
