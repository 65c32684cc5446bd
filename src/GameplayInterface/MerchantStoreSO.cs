using Core.Generic;
using Core.Itens;
using I2.Loc;
using UnityEngine;

namespace GameplayInterface
{
    /// <summary>
    /// One of the merchant's stores: its name term and the cards it sells.
    /// </summary>
    [CreateAssetMenu(menuName = "Core/GameplayUI/Merchant Store")]
    public class MerchantStoreSO : CollectionSo<CardSo>
    {
        [SerializeField] private string m_StoreName;

        public string TranslatedName => LocalizationManager.GetTermTranslation(m_StoreName);
    }
}
