using System;
using Core.Itens;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// A king: its castle card, colours, art, music and deck.
    /// </summary>
    [CreateAssetMenu(menuName = "Core/Kings/King")]
    public class KingSo : ScriptableObject
    {
        public CastleSo Castle;
        public DeckSo Deck;

        [Space]
        public Color KingColor;
        public Color TypeColor;
        public Color HitColor;

        [Space]
        public string KingNameKey;
        public Sprite KingPreviewCard;
        public Sprite KingGrayPreviewCard;
        public Sprite CardLevelOn;
        public Sprite CardLevelOff;
        public Sprite Ground;
        public Sprite KingLife;
        public Sprite[] Trees;

        [Space]
        public string CalmMusicID;
        public string BattleMusicID;

        /// <summary>
        /// A random card among the deck entries marked to spawn on the deck.
        /// </summary>
        public CardSo GetRandomFromDeck()
        {
            return Deck.GetRandom(entry => !entry.SpawnOnDeck).Card;
        }

        /// <summary>
        /// Deals the deck's starter cards to the player's hand, framed in this king's colour.
        /// </summary>
        public void SpawnStarters(Action<CardInterface> link)
        {
            Deck.SpawnStarters(KingColor, link);
        }
    }
}
