using Core.Generic;
using UnityEngine;

namespace GameplayInterface
{
    /// <summary>
    /// The travelling merchant: its prices, how many cards a store shows, and the stores it picks
    /// from.
    /// </summary>
    [CreateAssetMenu(menuName = "Core/GameplayUI/Merchant")]
    public class MerchantSO : CollectionSo<MerchantStoreSO>
    {
        [SerializeField] private int m_InitialCardCost;
        [SerializeField] private int m_CostIncreasePerCard;
        [SerializeField] private int m_InitialRollCost;
        [SerializeField] private int m_CostIncreasePerRoll;
        [SerializeField] private int m_CardsPerStore;

        public int InitialCardCost => m_InitialCardCost;
        public int CostIncreasePerCard => m_CostIncreasePerCard;
        public int InitialRollCost => m_InitialRollCost;
        public int CostIncreasePerRoll => m_CostIncreasePerRoll;
        public int CardsPerStore => m_CardsPerStore;

        /// <summary>
        /// Null when the merchant has no store.
        /// </summary>
        public MerchantStoreSO GetRandomStore() => GetRandom();
    }
}
