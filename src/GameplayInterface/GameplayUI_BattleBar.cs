/*
 * Shows two health bars, one for the player's king and one for the enemy king, plus an imp counter
 * when the player's castle is a Ziggurat. Show records the current alive counts as maximums, names
 * and colours both bars, enables the panel and calls UpdateBars. UpdateBars turns the alive counts
 * into fractions of those maximums and animates each slider there with MoveBar. UpdateBars relies
 * on the maximums and the Ziggurat reference that Show sets, so Show must run first.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Core;
using Core.UI;

using Core.Entities;

using Policies;

namespace GameplayInterface
{
    public class GameplayUI_BattleBar : UISubController<GameplayUI>, IUIPanelEnabler, IUIInitializer, IUIDisabler, IUIFadeInFromBottomAnimation
    {
        //PRIVATES
        private Ziggurat m_Ziggurat;
        private Slider m_EnemySlider;
        private Slider m_PlayerSlider;
        private CanvasGroup m_CanvasGroup;
        /// <summary>
        /// Alive counts captured in Show. UpdateBars divides by them, so each bar reads 1 at the
        /// moment the panel is shown.
        /// </summary>
        private int m_MaxAllies = 0;
        private int m_MaxEnemies = 0;

        #region Basic UI Behaviour
        //STATUS
        private void OnEnable()
        {
            // The fade reads Controller.PanelAnimation, so an enable that happens before the
            // controller is assigned skips the fade.
            if (Controller == null) return;

            ((IUIFadeInFromBottomAnimation)this).FadeInFromBottomAnimation(0.5f, Controller.PanelAnimation);
        }

        public void Initialize()
        {
            m_CanvasGroup = GetComponent<CanvasGroup>();
            m_EnemySlider = Q<Slider>("EnemySlider");
            m_PlayerSlider = Q<Slider>("PlayerSlider");

            // Starts fully transparent, and ignores input and raycasts.
            m_CanvasGroup.alpha = 0;
            m_CanvasGroup.interactable = false;
            m_CanvasGroup.blocksRaycasts = false;
        }

        public void OnParentDisabled()
        {

        }
        #endregion
        //API
        public void UpdateBars()
        {
            //Get values
            float playerLife = (float)Wave.AlliesAlive / m_MaxAllies;
            // Example: 12 enemies at Show and 9 alive now gives 9 / 12 = 0.75.
            float enemyLife = (float)Wave.EnemiesAlive / m_MaxEnemies;

            //Update bars
            m_EnemySlider.wholeNumbers = false;
            m_EnemySlider.minValue = 0;
            m_EnemySlider.maxValue = 1;

            m_PlayerSlider.wholeNumbers = false;
            m_PlayerSlider.minValue = 0;
            m_PlayerSlider.maxValue = 1;

            //Update imps text
            TMP_Text impsLeftText = Q<TMP_Text>("ImpsLeft");
            if (m_Ziggurat != null)
            {
                //Calculate imps left
                int maximps = (m_Ziggurat.InitialSkeletons + Wave.Data.Wave) * (1 + PolicyVariables.Instance.MAX_IMPS_MULTIPLY);
                impsLeftText.text = $"IMPS LEFT: {maximps - m_Ziggurat.SkeletonsSpawned} / {maximps}";
            }

            // Each bar has its own routine name, so both bars animate at the same time.
            Routine.Play("EnemyLife", MoveBar(m_EnemySlider, enemyLife), this);
            Routine.Play("PlayerLife", MoveBar(m_PlayerSlider, playerLife), this);
        }

        public void Show()
        {
            m_MaxAllies = Wave.AlliesAlive;
            m_MaxEnemies = Wave.EnemiesAlive;

            KingSo enemy = Wave.WaveKing.Scriptable;
            KingSo player = Wave.PlayerKing.Scriptable;

            TMP_Text enemyName = m_EnemySlider.QChilds<TMP_Text>("KingName");
            TMP_Text playerName = m_PlayerSlider.QChilds<TMP_Text>("KingName");

            enemyName.text = enemy.name;
            playerName.text = player.name;

            Color ally = player.KingColor;
            // Dividing by 1.5 darkens every channel, then alpha is forced to 0.5. A king colour of
            // (0.9, 0.3, 0.3) gives a (0.6, 0.2, 0.2, 0.5) background.
            Color allyBg = (ally / 1.5f).SetAlpha(0.5f);
            m_PlayerSlider.QChilds<Image>("Background").color = allyBg;
            m_PlayerSlider.QChilds<Image>("FillRect").color = ally;

            // Falls back to grey when both kings share a colour, so the two bars stay
            // distinguishable.
            Color enemyColor = enemy.KingColor != ally ? enemy.KingColor : new Color(0.6f, 0.6f, 0.6f, 1f);
            Color enemyBg = (enemyColor / 1.5f).SetAlpha(0.5f);
            m_EnemySlider.QChilds<Image>("Background").color = enemyBg;
            m_EnemySlider.QChilds<Image>("FillRect").color = enemyColor;

            TMP_Text impsLeftText = Q<TMP_Text>("ImpsLeft");
            impsLeftText.gameObject.SetActive(false);
            // Only a KingOfBlood castle is treated as a Ziggurat, and the as-cast also yields null
            // when the castle instance is not one. A null reference keeps the counter hidden and
            // skips its update in UpdateBars.
            m_Ziggurat = (Wave.PlayerKing.Scriptable.Castle.Owner == CardOwnership.KingOfBlood) ? CastleBase.Instance as Ziggurat : null;
            if (m_Ziggurat != null)
            {
                //Set imps left text
                impsLeftText.gameObject.SetActive(true);

                //Calculate imps left
                int maximps = (5 + Wave.Data.Wave) * (1 + PolicyVariables.Instance.MAX_IMPS_MULTIPLY);
                impsLeftText.text = $"IMPS LEFT: {maximps - m_Ziggurat.SkeletonsSpawned} / {maximps}";
            }

            EnableUI<GameplayUI_BattleBar>();
            UpdateBars();
        }

        public void Hide()
        {
            DisableUI<GameplayUI_BattleBar>();
        }

        //UTILS
        IEnumerator MoveBar(Slider slider, float targetLife)
        {
            float startLife = slider.value;
            // Lerps from wherever the slider is now, so a new update continues from a partly moved
            // value. The assignment after the loop lands exactly on the target.
            foreach (var progress in new Progress(1, Controller.PanelAnimation))
            {
                slider.value = Mathf.Lerp(startLife, targetLife, progress);
                yield return null;
            }
            slider.value = targetLife;
        }
    }
}
