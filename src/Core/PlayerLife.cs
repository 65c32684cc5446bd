/*
 * Shows the player's hit points as child objects, one per life, each coloured and animated as
 * alive or dead. Awake gathers every child into the life array. When a king exists, it also sets
 * three lives and the king's life sprite. SetLife clamps the value, resets the damage flag,
 * redraws every icon and ends the game at zero. ModifyLifeBy goes through SetLife.
 */
using UnityEngine;

namespace Core
{
    public class PlayerLife : MonoBehaviour
    {
        private GameObject[] m_Lifes;
        private int m_CurrentHP;

        public int HealthPoints => m_CurrentHP;

        [Space]
        [SerializeField]
        private Color _lifeColor;

        [SerializeField]
        private Color _deathColor;

        public static PlayerLife Instance { get; private set; }

        public bool IsAboutToRecieveDamage { get; set; }


        public void Awake()
        {
            Instance = this;

            m_Lifes = new GameObject[transform.childCount];
            for (int i = 0; i < m_Lifes.Length; i++)
            {
                m_Lifes[i] = transform.GetChild(i).gameObject;
            }
            
            if (Wave.PlayerKing == null) return;
            SetLife(3);
            SetLifeSprite(Wave.PlayerKing.Scriptable.KingLife);
        }

        public void SetLifeSprite(Sprite sprite)
        {
            foreach (GameObject gameObject in m_Lifes)
            {
                gameObject.GetComponentInChildren<SpriteRenderer>().sprite = sprite;
            }
        }

        public void SetLife(int value)
        {
            IsAboutToRecieveDamage = false;

            // Clamped to 0–3. For example, ModifyLifeBy(-5) at 2 HP sets 0 and triggers game over.
            value = value < 0 ? 0 : value > 3 ? 3 : value;
            m_CurrentHP = value;

            // Every icon is first marked dead, then the first value icons are revived, so lives
            // fill from the first child onward.
            foreach (GameObject gameObject in m_Lifes)
            {
                gameObject.GetComponentInChildren<SpriteRenderer>().color = _deathColor;
                gameObject.GetComponent<Animator>().SetBool("IsAlive", false);
            }

            for (int i = 0; i < value; i++)
            {
                m_Lifes[i].GetComponentInChildren<SpriteRenderer>().color = _lifeColor;
                m_Lifes[i].GetComponent<Animator>().SetBool("IsAlive", true);
            }

            if (m_CurrentHP == 0)
            {
                Wave.GameOver();
            }
        }

        public void ModifyLifeBy(int value)
        {
            SetLife(m_CurrentHP + value);
        }
    }
}
