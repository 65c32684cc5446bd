/*
 * Base item asset holding a sprite, a price, and name and description keys. The *String properties
 * return the raw keys, while ItemName and ItemDescription translate them through the I2
 * LocalizationManager.
 */
using I2.Loc;
using UnityEngine;

namespace Core.Itens
{
    [CreateAssetMenu(menuName = "Core/Item/Item")]
    public class ItemSo : ScriptableObject
    {
        [SerializeField] protected Sprite _itemSprite;
        [SerializeField] protected float _price;
        [SerializeField] protected string _itemName;
        [SerializeField] protected string _itemDescription;

        public float Price
        {
            get
            {
                return _price;
            }
        }
        public Sprite ItemSprite
        {
            get
            {
                return _itemSprite;
            }
        }

        /// <summary>
        /// Raw key, used by CardSo for equality and for card containers.
        /// </summary>
        public string ItemNameString
        {
            get
            {
                return _itemName;
            }
        }
        public string ItemName
        {
            get
            {
                return LocalizationManager.GetTermTranslation(_itemName);
            }
        }

        public string ItemDescriptionString
        {
            get
            {
                return _itemDescription;
            }
        }
        public string ItemDescription
        {
            get
            {
                return LocalizationManager.GetTermTranslation(_itemDescription);
            }
        }
    }
}
