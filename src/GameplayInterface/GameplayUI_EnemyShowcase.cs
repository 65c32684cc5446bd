/*
 * Full-screen panel that presents the current wave's enemy kings. ShowcaseEnemies builds one
 * preview card per enemy king under the card holder, activates the object and runs ShowCase.
 * ShowCase hides the card UI, fades the panel and a blur material in together, and only then
 * accepts input. The accept button runs Hide, which reverses these steps and deactivates the
 * object.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Core;
using Core.UI;

namespace GameplayInterface
{
    public class GameplayUI_EnemyShowcase : UISubController<GameplayUI>, IUIPanelEnabler, IUIInitializer, IUIDisabler
    {
        //PRIVATES
        private CanvasGroup m_CanvasGroup;
        [SerializeField] private Material m_BlurMaterial;

        //SERIALIZES
        [SerializeField, Space] private Transform m_CardHolder;
        [SerializeField] private GameObject m_CardPrefab;

        //STATUS
        public void Initialize()
        {
            m_CanvasGroup = GetComponent<CanvasGroup>();
            // Starts transparent and click-through. Input is enabled only at the end of ShowCase.
            m_CanvasGroup.alpha = 0;
            m_CanvasGroup.interactable = false;
            m_CanvasGroup.blocksRaycasts = false;

            TMP_Text panelTitle = Q<TMP_Text>("EnemiesTitle");
            panelTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("GameplayUI_EnemyShowcase_Title");

            Button acceptBtn = Q<Button>("AcceptBtn");
            acceptBtn.TranslateChildrenText("GameplayUI_EnemyShowcase_AcceptBtn");
            acceptBtn.Link(Hide);
        }

        public void OnParentDisabled()
        {
        }

        [ContextMenu("Show")]
        public void ShowcaseEnemies()
        {
            // Clearing the holder first keeps cards from earlier showcases from piling up.
            m_CardHolder.Clear();

            foreach (var affection in Wave.Data.EnemyKings)
            {
                KingSo enemy = affection.Scriptable;
                var card = Instantiate(m_CardPrefab, m_CardHolder);
                Image img = card.GetComponent<Image>();
                img.sprite = enemy.KingPreviewCard;
            }

            // Alpha is reset before activation, so the panel does not flash at its previous
            // opacity.
            m_CanvasGroup.alpha = 0;
            gameObject.SetActive(true);
            Routine.Play("ShowcaseYear", ShowCase(), this);
        }

        public void Hide()
        {
            Routine.Play("ShowcaseYear", Hidecase(), this);
        }

        //ANIMATIONS
        IEnumerator ShowCase()
        {
            //Hide cards
            CardUI.SetState(UIState.None);

            foreach (var opacity in new Progress(1f, Controller.PanelAnimation))
            {
                m_CanvasGroup.alpha = Mathf.Lerp(0, 1, opacity);
                // Blur strength follows the same progress value as the panel alpha, so both reach
                // full strength together.
                m_BlurMaterial.SetFloat("_BlurOpacity", opacity);
                yield return null;
            }
            m_CanvasGroup.alpha = 1;
            m_CanvasGroup.interactable = true;
            m_CanvasGroup.blocksRaycasts = true;

            m_BlurMaterial.SetFloat("_BlurOpacity", 1);
        }

        IEnumerator Hidecase()
        {
            // Input is cut before the fade, so the accept button cannot fire again during the
            // animation.
            m_CanvasGroup.interactable = false;
            m_CanvasGroup.blocksRaycasts = false;
            // The hiding fade passes 0.5 and no curve, unlike the showing fade.
            foreach (var opacity in new Progress(0.5f))
            {
                m_CanvasGroup.alpha = Mathf.Lerp(1, 0, opacity);
                m_BlurMaterial.SetFloat("_BlurOpacity", 1 - opacity);
                yield return null;
            }
            // Blur is pinned to 0 after the loop. Only then does card placing resume and the
            // object get deactivated.
            m_BlurMaterial.SetFloat("_BlurOpacity", 0);

            //Show cards
            CardUI.SetState(UIState.Placing);
            m_CanvasGroup.alpha = 0;
            gameObject.SetActive(false);
        }
    }
}
