/*
 * Displays a card's stats in an animated popup. Its write-only properties format each value into
 * its own label, and the level is shown as three star images. Show methods toggle each label's
 * object, and ShowStats toggles the four stat labels together. SetCards adds one spell icon for
 * each used card that opts into this popup.
 */
using Core.Itens;
using Core.Kingdoms;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Popups
{
    public class TerrainPopup : AnimatorPopup
    {
        [SerializeField] private TMP_Text m_CardName, m_Health, m_Attack, m_AttackSpeed, m_EntityCount, m_CardDescription;

        [SerializeField] private GameObject m_SpellHolder, m_SpellPrefab;

        [SerializeField] private Image m_Star1, m_Star2, m_Star3;

        [SerializeField] private Sprite m_StarOnSprite, m_StarOffSprite;

        public string CardName
        {
            set => m_CardName.text = value;
        }

        public int Level
        {
            // Each star turns on once the level reaches its index. Level 2 lights stars 1 and 2,
            // level 0 or below lights none, and anything above 3 lights all three.
            set
            {
                m_Star1.sprite = (value >= 1) ? m_StarOnSprite : m_StarOffSprite;
                m_Star2.sprite = (value >= 2) ? m_StarOnSprite : m_StarOffSprite;
                m_Star3.sprite = (value >= 3) ? m_StarOnSprite : m_StarOffSprite;
            }
        }

        public float Health
        {
            set
            {
                // The cast to int drops the fraction, so 12.9 shows as "Health: 12".
                var healthInt = (int)value;
                string healthString = $"{healthInt}";
                m_Health.text = "Health: " + healthString;
            }
        }

        public float Attack
        {
            set
            {
                // The whole part is split from the fraction so whole numbers print without
                // decimals.
                var attackInt = (int)value;
                float attackFraction = value - attackInt;

                string attackString = $"{attackInt}";
                // Any fractional value prints with two decimals, so 3 shows as "3" and 2.5 as
                // "2.50".
                if (attackFraction != 0)
                {
                    attackString = $"{attackFraction + attackInt:0.00}";
                }
                m_Attack.text = "Attack: " + attackString;
            }
        }

        public float AttackSpeed
        {
            set
            {
                // Formats the same way as Attack, so 1.25 shows as "A.Speed: 1.25" and 2 shows as
                // "A.Speed: 2".
                var speedInt = (int)value;
                float speedFraction = value - speedInt;

                string attackSpeedString = $"{speedInt}";
                if (speedFraction != 0)
                {
                    attackSpeedString = $"{speedFraction + speedInt:0.00}";
                }
                m_AttackSpeed.text = "A.Speed: " + attackSpeedString;
            }
        }

        public int EntityCount
        {
            set
            {
                m_EntityCount.text = $"{value}";
            }
        }

        public string CardDescription
        {
            set
            {
                m_CardDescription.text = value;
            }
        }

        public void ShowEntityCount(bool enable)
            => m_EntityCount.gameObject.SetActive(enable);

        public void ShowHealth(bool enable)
            => m_Health.gameObject.SetActive(enable);

        public void ShowAttack(bool enable)
            => m_Attack.gameObject.SetActive(enable);

        public void ShowAttackSpeed(bool enable)
            => m_AttackSpeed.gameObject.SetActive(enable);

        public void ShowCardDescription(bool enable)
            => m_CardDescription.gameObject.SetActive(enable);

        /// <summary>
        /// The description label is left out and keeps its own toggle.
        /// </summary>
        public void ShowStats(bool enable)
        {
            ShowHealth(enable);
            ShowAttack(enable);
            ShowEntityCount(enable);
            ShowAttackSpeed(enable);
        }

        internal void SetCards(CardMovement cards)
        {
            m_SpellHolder.Clear();
            foreach (var card in cards.GetValues())
            {
                // Only cards flagged with ShowTerrainPopup get an icon. The others are skipped
                // even though their usage is counted.
                if (card.Key.ShowTerrainPopup)
                {
                    // Each icon is a new instance of the prefab, showing the card's sprite, with
                    // the usage count in its child text.
                    GameObject spell = Instantiate(m_SpellPrefab);
                    spell.GetComponent<Image>().sprite = card.Key.ItemSprite;
                    TMP_Text spellText = spell.GetComponentInChildren<TMP_Text>();
                    spellText.text = $"{card.Value}";
                    // A count of 1 hides the text's parent object, so the number badge only
                    // appears for cards used twice or more.
                    if (card.Value == 1)
                    {
                        spellText.transform.parent.gameObject.SetActive(false);
                    }
                    // Parenting under the holder puts the icon into the spell holder object.
                    spell.transform.SetParent(m_SpellHolder.transform);
                }
            }
        }
    }
}
