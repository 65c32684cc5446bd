/*
 * Runs the king selection panel. Initialize localizes the titles, wires the war level arrows and
 * the back button, applies the saved difficulty and spawns one card per king. Hovering a card sets
 * m_ShowMask and m_MaskPosition, and LateUpdate eases a rotating mask and a darkened backdrop
 * toward those values every frame. Clicking an unlocked card plays sounds, starts zoom and fade
 * coroutines, stops pointer input and starts a new game. SelectedColor holds the hovered king's
 * color, gray for a locked king, or null when no card is hovered.
 */
using Core;
using Core.UI;
using Core.Entities;
using TMPro;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System;

namespace KingSelectionUI
{
    public class KingSelection_Main : UISubController<KingSelection>, IUIInitializer, IUIDisabler, IUIPanelEnabler, IUIFadeInFromBottomAnimation
    {
        private bool m_LoadingMenu;

        private Button m_WarLevelLeftBtn;
        private Button m_WarLevelRightBtn;
        private CanvasGroup m_WarLevelLockCG;

        private bool m_ShowMask;
        private Vector3 m_MaskPosition;

        /// <summary>
        /// Static, so every instance shares one value and readers need no reference to the panel.
        /// </summary>
        public static Color? SelectedColor { get; private set; } = null;

        [Space]
        [SerializeField] private Image m_Mask;
        [SerializeField] private Image m_BlackBG;
        [SerializeField] private Image m_MaskColor;

        private GameObject m_CardHolder;

        [Space]
        [SerializeField] private TMP_Text m_WarLevelTitle;
        [SerializeField] private TMP_Text m_WarLevelText;

        [Space]
        [SerializeField] private Button m_BackToMenuBtn;

        #region [Unity Methods]
        private void OnEnable()
        {
            ((IUIFadeInFromBottomAnimation)this).FadeInFromBottomAnimationLocal(1f, Controller.PanelAnimation);
        }

        private void LateUpdate()
        {
            // With m_ShowMask set, the backdrop eases toward black at 0.6 alpha, otherwise toward
            // clear, at a rate of 5 scaled by deltaTime.
            m_BlackBG.color = Color.Lerp(m_BlackBG.color, m_ShowMask ? Color.black.SetAlpha(0.6f) : Color.clear, 5f * Time.deltaTime);
            // The first child of m_MaskColor copies the backdrop color, so the two fade together.
            m_MaskColor.transform.GetChild(0).GetComponent<Image>().color = m_BlackBG.color;

            // The mask slides toward the hovered card's target and spins 10 degrees per second.
            // m_MaskColor then copies its position and rotation so the two layers stay aligned.
            m_Mask.transform.position = Vector3.Lerp(m_Mask.transform.position, m_MaskPosition, 10f * Time.deltaTime);
            m_Mask.transform.localEulerAngles += new Vector3(0f, 0f, 10f * Time.deltaTime);
            m_MaskColor.transform.position = m_Mask.transform.position;
            m_MaskColor.transform.localEulerAngles = m_Mask.transform.localEulerAngles;
        }
        #endregion

        #region [Initializer Method]

        public void Initialize()
        {
            m_CardHolder = Q("CardHolder");
            Q<TMP_Text>("SelectYourKingTxt").text = LocalizationManager.GetTermTranslation("KingSelection_SelectYourKing");
            m_WarLevelTitle.text = LocalizationManager.GetTermTranslation("KingSelection_WarLevel");

            m_BlackBG.color = Color.clear;
            m_MaskColor.transform.GetChild(0).GetComponent<Image>().color = Color.clear;

            m_WarLevelLeftBtn = m_WarLevelText.QChilds<Button>("LeftBtn");
            m_WarLevelRightBtn = m_WarLevelText.QChilds<Button>("RightBtn");
            // The TitleLock canvas group is found under the parent of the war level text, not
            // under the text itself.
            m_WarLevelLockCG = m_WarLevelText.transform.parent.gameObject.QChilds<CanvasGroup>("TitleLock");

            Audio.LinkClickSFX("UI_ButtonClick", m_WarLevelLeftBtn);
            Audio.LinkHoverSFX("UI_ButtonHover", m_WarLevelLeftBtn);
            Audio.LinkClickSFX("UI_ButtonClick", m_WarLevelRightBtn);
            Audio.LinkHoverSFX("UI_ButtonHover", m_WarLevelRightBtn);

            SaveSettings settings = SaveSettings.Instance;
            m_BackToMenuBtn.Link(BackToMenuBtn_Click);

            // The lambdas read DIFFICULTY_SELECTED when clicked, not when wired, so each click
            // steps from the value currently stored. SetDifficulty clamps the result, so stepping
            // past either end stays at the bound.
            m_WarLevelLeftBtn.onClick.AddListener(() =>
            {
                SetDifficulty(settings.DIFFICULTY_SELECTED - 1);
            });

            m_WarLevelRightBtn.onClick.AddListener(() =>
            {
                SetDifficulty(settings.DIFFICULTY_SELECTED + 1);
            });

            // The saved value goes through the same clamp, which also sets the arrows' visibility
            // and the label.
            SetDifficulty(settings.DIFFICULTY_SELECTED);
            SpawnCard();
        }


        public void OnParentDisabled()
        {

        }

        #endregion

        #region [Local Methods]
        private void SpawnCard()
        {
            GameObject cardPrefab = Controller.Settings.CardPrefab;
            KingCollectionSo collection = Controller.Settings.Kings;

            // Clearing the holder first means a second call rebuilds the cards instead of adding
            // duplicates.
            m_CardHolder.Clear();
            foreach (var king in collection)
            {
                bool isKingEnabled = SaveSettings.Instance.IsKingEnabled(king.Castle.Owner);

                Button btn = GameObject.Instantiate(cardPrefab, m_CardHolder.transform).GetComponent<Button>();
                // Multiplying by (1,1,1,0) keeps the king color's RGB but sets alpha to zero, so
                // the blur stays invisible until a hover fades it in.
                btn.QChilds<Image>("Blur").color = king.KingColor * new Color(1f, 1f, 1f, 0f);

                TMP_Text kingName = btn.QChilds<TMP_Text>("KingName");

                kingName.color = Color.white * new Color(1f, 1f, 1f, 0f);
                // Locked kings keep this unlock hint. Unlocked kings overwrite it with their name
                // below.
                kingName.text = LocalizationManager.GetTermTranslation("KingSelection_Unlock" + king.KingNameKey);

                Image image = btn.GetComponent<Image>();
                // Every card starts tinted at 0.4 gray. Only unlocked cards are raised to full
                // white.
                image.color = new Color(0.4f, 0.4f, 0.4f, 1f);
                image.sprite = isKingEnabled ? king.KingPreviewCard : king.KingGrayPreviewCard;
                btn.QChilds("Lock").SetActive(!isKingEnabled);

                Audio.LinkHoverSFX("UI_ButtonHover", btn);
                btn.AddEvent(EventTriggerType.PointerEnter, (x) => OnMouseEnterCard(btn, king, isKingEnabled));
                btn.AddEvent(EventTriggerType.PointerExit, (x) => OnMouseLeaveCard(btn, king));

                if (isKingEnabled)
                {
                    kingName.text = king.name;
                    image.color = new Color(1f, 1f, 1f, 1f);
                    // The king's position in GroupArray is looked up when clicked and passed with
                    // the collection to Wave.StartNewGame. Locked cards get no click listener at
                    // all.
                    btn.onClick.AddListener(() => OnKingSelect(Array.IndexOf(collection.GroupArray, king), collection));
                }
                else
                {
                    btn.GetComponent<Animator>().enabled = false; // Disable hover animations
                }
            }
        }

        /// <summary>
        /// Fades the blur and name up from their current alpha, so a leave fade cut off halfway
        /// continues smoothly. Over 0.5 seconds the name reaches alpha 1, and the blur reaches 0.05
        /// only on unlocked cards. The completion callback then sets those exact values.
        /// </summary>
        private void OnMouseEnterCard(Button btn, KingSo king, bool isKingEnabled)
        {
            Image btnBlur = btn.QChilds<Image>("Blur");
            TMP_Text kingName = btn.QChilds<TMP_Text>("KingName");

            float startImage = btnBlur.color.a;
            float startText = kingName.color.a;

            Color gray = new Color(0.5f, 0.5f, 0.5f, 1f);

            SelectedColor = isKingEnabled ? king.KingColor : gray;

            IEnumerator cor = Routinef.Progress((x) =>
            {
                if (isKingEnabled) btnBlur.SetAlpha(Mathf.Lerp(startImage, 0.05f, x));
                kingName.SetAlpha(Mathf.Lerp(startText, 1f, x));
            }, 0.5f, () =>
            {
                if (isKingEnabled) btnBlur.SetAlpha(0.05f);
                kingName.SetAlpha(1f);
            });

            m_ShowMask = true;
            // The mask target sits 0.3 world units above the card; LateUpdate eases toward it.
            m_MaskPosition = btn.transform.position + new Vector3(0f, 0.3f, 0f);
            // Enter and leave use the same routine name for each king, built from KingNameKey.
            Routine.Play("king" + king.KingNameKey + "_MouseHoverEffect", cor, this);
        }

        /// <summary>
        /// Fades the blur and name back to zero over 0.1 seconds from their current alpha. It also
        /// clears m_ShowMask and SelectedColor so the backdrop fades out.
        /// </summary>
        private void OnMouseLeaveCard(Button btn, KingSo king)
        {
            Image btnBlur = btn.QChilds<Image>("Blur");
            TMP_Text kingName = btn.QChilds<TMP_Text>("KingName");

            float startImage = btnBlur.color.a;
            float startText = kingName.color.a;

            m_ShowMask = false;
            SelectedColor = null;

            IEnumerator cor = Routinef.Progress((x) =>
            {
                btnBlur.SetAlpha(Mathf.Lerp(startImage, 0f, x));
                kingName.SetAlpha(Mathf.Lerp(startText, 0f, x));
            }, 0.1f, () =>
            {
                btnBlur.SetAlpha(0f);
                kingName.SetAlpha(0f);
            });

            Routine.Play("king" + king.KingNameKey + "_MouseHoverEffect", cor, this);
        }

        private void OnKingSelect(int index, KingCollectionSo kings)
        {
            Audio.Sfx("UI_SelectKing").SetNickname("KingSelected").SetPriority(AudioPriority.HIGH_PRIORITY).ForcePlay();
            Audio.Music("SFX_GameSetup").SetNickname("GameSetup").SetPriority(AudioPriority.MUSIC).ForcePlay();

            Routine.Play("KingSelectedMain", KingSelectedMain(), this);
            Routine.Play("KingSelectedTexts", KingSelectedTexts(), this);

            // Turning off raycasts on this panel's CanvasGroup stops clicks and hovers on any card
            // while the transition runs.
            GetComponent<CanvasGroup>().blocksRaycasts = false;

            Wave.StartNewGame(index, kings, "YearShowcase");
        }

        /// <summary>
        /// Clamps the value into 0 to DIFFICULTY_COUNT - 1, then hides any arrow that would leave
        /// that range. For example, with a count of 3 an input of 3 becomes 2. The right arrow then
        /// hides because 2 + 1 &lt; 3 is false, while the left arrow shows because 2 &gt; 0. The
        /// label uses the term WarLevel2, and the value is stored and saved at once.
        /// </summary>
        private void SetDifficulty(int difficulty)
        {
            SaveSettings settings = SaveSettings.Instance;

            if (difficulty < 0)
                difficulty = 0;
            else if (difficulty >= settings.DIFFICULTY_COUNT)
                difficulty = settings.DIFFICULTY_COUNT - 1;

            m_WarLevelLeftBtn.gameObject.SetActive(difficulty > 0);
            m_WarLevelRightBtn.gameObject.SetActive(difficulty + 1 < settings.DIFFICULTY_COUNT);

            m_WarLevelText.text = LocalizationManager.GetTermTranslation($"WarLevel{difficulty}");
            settings.DIFFICULTY_SELECTED = difficulty;

            Save.Settings();
        }

        private void BackToMenuBtn_Click()
        {
            // Same one-way latch as the root controller, so repeated clicks trigger only one scene
            // load.
            if (m_LoadingMenu)
                return;

            m_LoadingMenu = true;
            Scene.Begin("MainMenu")
                 .SetStyle(LoadStyle.AfterTransition)
                 .SetTransition(TransitionStyle.Fade, Color.black, 0.5f, Controller.PanelAnimation)
                 .Load();
        }

        #endregion

        #region [Enumerators]
        /// <summary>
        /// Each pass of the ProgressRealtime loop yields a progress value for that frame. The whole
        /// panel grows from 1x to 2x scale along an ease-in-out curve over its 5-second span.
        /// </summary>
        private IEnumerator KingSelectedMain()
        {
            foreach (float progress in new ProgressRealtime(5f, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f)))
            {
                transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 2f, progress);
                yield return null;
            }
        }

        private IEnumerator KingSelectedTexts()
        {
            CanvasGroup warLvlCG = m_WarLevelText.transform.parent.GetComponent<CanvasGroup>();
            CanvasGroup titleCG = Q<TMP_Text>("SelectYourKingTxt").CanvasGroup();

            // Fades the title and war level group from alpha 1 to 0 over one second, following
            // PanelAnimation.
            foreach (float progress in new ProgressRealtime(1f, Controller.PanelAnimation))
            {
                titleCG.alpha = 1f - progress;
                warLvlCG.alpha = 1f - progress;

                yield return null;
            }
        }
        #endregion
    }
}
