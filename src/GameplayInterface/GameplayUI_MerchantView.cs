/*
 * Merchant screen that sells cards from a randomly picked store and lets the player reroll that
 * store for currency. Show resets the bought count, picks the store and generates its cards. Each
 * card gets BuyCard as its purchase callback, which raises the count and pushes the new price to
 * every card still on offer. The change-view button toggles between the cards and the camp behind
 * them. Continue hides the panel, clears leftover cards, and then either cycles the day or ends
 * the wave back into the shop.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using I2.Loc;

using Core;
using Core.UI;

using Policies;

namespace GameplayInterface
{
    public class GameplayUI_MerchantView : UISubController<GameplayUI>, IUIPanelEnabler, IUIInitializer, IUIDisabler, IUIFadeInFromBottomAnimation
    {
        //SERIALIZED
        [SerializeField] private MerchantSO m_MerchantSO;

        //PRIVATES
        //Store status
        private bool m_ShopOn;
        /// <summary>
        /// Reset on every Show, so card prices start over on each visit.
        /// </summary>
        private int m_CardsBought = 0;
        /// <summary>
        /// Not reset in Show, so the reroll price keeps its increase across visits.
        /// </summary>
        private int m_RolledTimes = 0;
        private MerchantStoreSO m_CurrentStore;

        //UI ELEMENTS
        private Image m_BgImage;
        private CanvasGroup m_CanvasGroup;
        private TMP_Text m_Title;
        private Button m_RerollBtn;
        private TMP_Text m_RerollText;

        //API
        //GETTERS
        public int NextCardCost
        {
            get
            {
                // Example: initial cost 10, increase 5, one card bought and a multiplier of 1.5
                // give 15 * 1.5 = 22.5, which the int cast truncates to 22.
                return (int)((m_MerchantSO.InitialCardCost + (m_MerchantSO.CostIncreasePerCard * m_CardsBought)) * PolicyVariables.Instance.SHOP_CARD_COST_MULTIPLIER);
            }
        }

        public int NextRollCost
        {
            get
            {
                // Rises linearly with rerolls. An initial cost of 3 and an increase of 2 give 3, 5
                // and 7 for the first three rolls.
                return m_MerchantSO.InitialRollCost + (m_MerchantSO.CostIncreasePerRoll * m_RolledTimes);
            }
        }

        /// <summary>
        /// Reads m_ShopOn through the singleton, so it is false while the camp view is up, even
        /// though the panel is enabled.
        /// </summary>
        public static bool IsVisible => GameplayUI.Instance.GetSubController<GameplayUI_MerchantView>().m_ShopOn;

        #region Basic UI Behaviour
        //STATUS
        private void OnEnable()
        {
            // Skipped until the controller is assigned, because the fade reads its PanelAnimation.
            if (Controller == null) return;

            ((IUIFadeInFromBottomAnimation)this).FadeInFromBottomAnimation(0.5f, Controller.PanelAnimation);
        }

        public void Initialize()
        {
            m_CanvasGroup = GetComponent<CanvasGroup>();
            m_BgImage = GetComponent<Image>();
            m_Title = Q<TMP_Text>("Title");
            m_Title.text = LocalizationManager.GetTermTranslation("GameplayUI_MerchantView_Title");

            m_BgImage.raycastTarget = false;

            //Set canvas to 0, not active
            m_CanvasGroup.alpha = 0;
            m_CanvasGroup.interactable = false;
            m_CanvasGroup.blocksRaycasts = false;

            //Link change view button
            Button changeViewBtn = Q<Button>("ChangeViewBtn");
            changeViewBtn.Link(ChangeViewBtn_Click);

            //Link continue button
            Button continueBtn = Q<Button>("ContinueBtn");
            continueBtn.Link(ContinueBtn_Click);
            continueBtn.TranslateChildrenText("GameplayUI_MerchantView_ContinueBtn");

            //Link reroll button
            m_RerollBtn = Q<Button>("RerollBtn");
            m_RerollBtn.Link(RerollBtn_Click);
            m_RerollText = m_RerollBtn.GetComponentInChildren<TMP_Text>();
            // The translated label holds a {COST} placeholder. It is filled with the current roll
            // price here and again after each reroll.
            m_RerollText.text = LocalizationManager.GetTermTranslation("GameplayUI_MerchantView_RerollBtn").Replace("{COST}", NextRollCost.ToString());
        }

        public void OnParentDisabled()
        {
            Button changeViewBtn = Q<Button>("ChangeViewBtn");
            // Only the change-view button is unlinked. The continue and reroll listeners stay
            // attached.
            changeViewBtn.Unlink(ChangeViewBtn_Click);
        }

        public void Show()
        {
            m_CardsBought = 0;

            EnableUI<GameplayUI_MerchantView>();

            CanvasGroup title = Q<CanvasGroup>("Title");
            title.alpha = 1f;

            //Get random store
            m_CurrentStore = m_MerchantSO.GetRandomStore();

            GenerateStore(m_CurrentStore);

            TMP_Text storeTitle = Q<TMP_Text>("StoreTitle");
            storeTitle.text = m_CurrentStore.TranslatedName;

            //Activate
            m_ShopOn = true;
            m_CanvasGroup.interactable = true;
            m_CanvasGroup.blocksRaycasts = true;
        }
        public void Hide()
        {
            DisableUI<GameplayUI_MerchantView>();

            m_ShopOn = false;
            m_CanvasGroup.interactable = false;
            m_CanvasGroup.blocksRaycasts = false;
        }

        #endregion
        //API
        public void ChangeViewBtn_Click()
        {
            if (m_ShopOn)
            {
                ShowCamp();
            }
            else
            {
                ShowCards();
            }
        }

        private void ShowCamp()
        {
            m_ShopOn = false;
            // The card holder fades out and stops taking raycasts, while the background starts
            // catching them. ShowCards reverses each step. Both methods use the FadePanel routine
            // name.
            m_BgImage.raycastTarget = true;
            Routine.Play("FadePanel", FadePanelCoroutine(), this);
            CardUI.SetBlurOpacity(0, 0.5f);
            CardUI.FadeOutMerchantAnimation();
        }

        private void ShowCards()
        {
            m_ShopOn = true;
            m_BgImage.raycastTarget = false;
            Routine.Play("FadePanel", ShowPanelCoroutine(), this);
            CardUI.SetBlurOpacity(1, 0.5f);
            CardUI.FadeInMerchantAnimation();
        }

        void BuyCard(MerchantStoreSO store)
        {
            m_CardsBought++;
            // Every remaining store card is told the new price. The null check skips cards that
            // have no UpdateCost handler.
            foreach (var card in CardUI.CardsInStore)
            {
                card.UpdateCost?.Invoke(NextCardCost);
            }
        }

        void ContinueBtn_Click()
        {
            Hide();

            //Delete cards that left
            CardUI.DeleteStoreCards();

            // Checks the type of the wave before the current number. For a policy wave, the year
            // showcase appears and card input stays off until the day-cycle callback restores
            // placing.
            if (Wave.GetWaveType(Wave.Data.Wave - 1) == WaveType.Policy)
            {
                GameplayUI.Instance.GetSubController<GameplayUI_YearShowcasePanel>().ShowcaseYear();

                CardUI.SetState(UIState.None);
                DayCycle.Instance.CycleDay(() =>
                {
                    CardUI.SetState(UIState.Placing);
                });
            }
            else
            {
                // Otherwise the merchant flag is set for CardUI, and the wave ends into the shop
                // state.
                CardUI.WasInMerchant = true;

                //Substract previous wave so the same wave is reloaded
                Wave.Data.SetWave(Wave.Data.Wave - 1);

                Wave.EndWave(UIState.Shop, true);
            }
        }

        void RerollBtn_Click()
        {
            if (Wave.Data.Currency < NextRollCost)
            {
                Audio.Sfx("Terrain_Cancel_Place").ForcePlay();
                return;
            }

            //Substract currency
            Wave.Data.ModifyCurrencyBy(-NextRollCost);

            // The price paid was read before m_RolledTimes rises. With an initial cost of 3 and an
            // increase of 2, the first reroll costs 3 and the label then shows 5.
            GenerateStore(m_CurrentStore);
            m_RolledTimes++;
            m_RerollText.text = LocalizationManager.GetTermTranslation("GameplayUI_MerchantView_RerollBtn").Replace("{COST}", NextRollCost.ToString());
        }

        void GenerateStore(MerchantStoreSO store)
        {
            // A null store returns before the old cards are deleted, so those cards stay on
            // display.
            if (store == null) return;

            //Delete old cards
            CardUI.DeleteStoreCards();

            //Create new ones
            for (int i = 0; i < m_MerchantSO.CardsPerStore; i++)
            {
                Card.CreateMerchantCard(store, BuyCard);
            }
        }

        //COROUTINES
        IEnumerator FadePanelCoroutine()
        {
            //Get reference to cg
            CanvasGroup holder = Q<CanvasGroup>("MerchantViewHolder");
            // Raycasts are cut at the start of the fade-out but restored only at the end of the
            // fade-in, so cards cannot be clicked while partly transparent.
            holder.blocksRaycasts = false;

            foreach (var progress in new Progress(0.5f, Controller.PanelAnimation))
            {
                holder.alpha = 1 - progress;
                yield return null;
            }
            holder.alpha = 0;
        }
        IEnumerator ShowPanelCoroutine()
        {
            //Get reference to cg
            CanvasGroup holder = Q<CanvasGroup>("MerchantViewHolder");

            foreach (var progress in new Progress(0.5f, Controller.PanelAnimation))
            {
                holder.alpha = progress;
                yield return null;
            }
            holder.alpha = 1;
            holder.blocksRaycasts = true;
        }
    }
}
