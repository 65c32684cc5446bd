/*
 * Fills an intro screen in Awake: it writes a localized year line with a random year and types it
 * out one character at a time, and it builds one card per king returned by Wave.GetEnemyKings. The
 * king equal to Wave.PlayerKing gets the rebellion sprite, and every other king shows its own
 * preview card sprite. IntroFinished ends the screen by passing _gameplayScene to Scene.Begin with
 * a 0.5 s black fade and then destroying this object.
 */
using System.Collections;
using Core.Audios;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Animations
{
    public class Introduction : MonoBehaviour
    {
        /// <summary>
        /// Holds the translated year template; it is filled on first use, so later runs from the
        /// context menu reuse it.
        /// </summary>
        private string _normalYearTxt;
        [SerializeField] private TMP_Text _yearTxt;
        [SerializeField] private TMP_Text _enemiesTitle;
        
        [Space, SerializeField, Scene] private string _gameplayScene;

        [Space, SerializeField] private string m_YearTerm;
        [SerializeField] private string m_EnemiesTerm;

        [Space, SerializeField] private Transform m_EnemiesHolder;
        [SerializeField] private GameObject m_EnemyCardPrefab;

        [Space, SerializeField] private Sprite m_RebelionSprite;
        
        private void Awake()
        {
            YearTxt();

            _enemiesTitle.text = LocalizationManager.GetTermTranslation(m_EnemiesTerm);
            var enemies = Wave.GetEnemyKings();

            foreach (var enemy in enemies)
            {
                var card = Instantiate(m_EnemyCardPrefab, m_EnemiesHolder);
                if (enemy == Wave.PlayerKing)
                {
                    card.GetComponent<Image>().sprite = m_RebelionSprite;
                }
                else
                {
                    card.GetComponent<Image>().sprite = enemy.Scriptable.KingPreviewCard;
                }
            }
        }

        [ContextMenu("Randomize Year")]
        private void YearTxt()
        {
            if (string.IsNullOrEmpty(_normalYearTxt))
            {
                _normalYearTxt = LocalizationManager.GetTermTranslation(m_YearTerm);
            }
            
            // The int overload excludes the maximum, so the year ranges from 500 to 899; with 742,
            // a template "Year {year}" becomes "Year 742".
            var year = Random.Range(500, 900);
            var introYear = _normalYearTxt.Replace("{year}", $"{year}");
            
            // Cleared first because the coroutine appends characters instead of assigning the
            // whole string.
            _yearTxt.text = "";
            
            Routine.Play("TypeWriterEffect", TypeWriter(), this);

            IEnumerator TypeWriter()
            {
                foreach (var c in introYear)
                {
                    Audio.Sfx("UI_ButtonHover")
                        .SetNickname("IntroTypewriter")
                        .SetPriority(AudioPriority.LOW_PRIORITY)
                        .ForcePlay();

                    _yearTxt.text += c;
                    // One sound and 0.1 s per character, so an 8-character line takes about 0.8 s
                    // to appear.
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }

        public void IntroFinished()
        {
            Scene.Begin(_gameplayScene)
                .SetStyle(LoadStyle.AfterTransition)
                .SetTransition(TransitionStyle.Fade, Color.black, 0.5f)
                .Load();
            
            Destroy(gameObject);
        }
    }
}
