using System.Collections;
using TMPro;
using UnityEngine;

using I2.Loc;

using Core;
using Core.UI;

namespace GameplayInterface
{
    /// <summary>
    /// Tutorial of the first run, in stages: 0 place a card, 1 cast the king's power in the
    /// first wave, 2 a new day, 3 change the speed in the second wave, 4 open the pit, 6 leave
    /// delete mode, 5 throw a card into the pit. Each stage shows its text and puts the mask
    /// over the place it speaks of; the game's code reads the stage to gate speed, casting and
    /// the pit.
    /// </summary>
    public class GameplayUI_Tutorial : UISubController<GameplayUI>, IUIInitializer
    {
        //SERIALIZED
        /// <summary>
        /// Viewport position of the mask for each stage.
        /// </summary>
        [SerializeField] private Vector3[] m_MaskViewports =
        {
            new Vector3(0.5f, 0f), new Vector3(0.5f, 0.5f), new Vector3(0.5f, 0f), new Vector3(0.9f, 0.9f),
            new Vector3(0.15f, 0.45f), new Vector3(0.5f, 0f), new Vector3(0.5f, 0.7f)
        };

        //PRIVATES
        private CanvasGroup m_CanvasGroup;
        private TMP_Text m_StageText;

        //GETTERS
        public bool IsPlaying => !SaveSettings.Instance.TUTORIAL_ALREADY_PLAYED;

        /// <summary>
        /// The stage on screen, -1 while none is.
        /// </summary>
        public int Stage { get; private set; } = -1;

        /// <summary>
        /// The last stage shown; it stays when the stage is hidden.
        /// </summary>
        public int LastStage { get; private set; } = -1;

        //STATUS
        public void Initialize()
        {
            m_CanvasGroup = GetComponent<CanvasGroup>();
            m_CanvasGroup.alpha = 0;
            m_CanvasGroup.interactable = false;
            m_CanvasGroup.blocksRaycasts = false;

            m_StageText = Q<TMP_Text>("StageText");
        }

        private void Start()
        {
            // Subscribed after the scene's OnEnable handlers: the speed view reads LastStage 2 at
            // the wave's start before it moves on, and the pit takes a dropped card first.
            Wave.Begin += OnWaveStart;
            CardUI.Place += OnCardPlaced;
        }

        private void OnDestroy()
        {
            Wave.Begin -= OnWaveStart;
            CardUI.Place -= OnCardPlaced;
        }

        //API
        public bool IsInStage(int stage) => IsPlaying && Stage == stage;

        public bool IsLastStage(int stage) => IsPlaying && LastStage == stage;

        /// <summary>
        /// The pit takes cards and toggles delete mode from stage 4 on, and always outside the
        /// tutorial.
        /// </summary>
        public bool IsPitEnabled() => !IsPlaying || LastStage >= 4;

        public void ShowStage(int stage)
        {
            Stage = stage;
            LastStage = stage;

            m_StageText.text = LocalizationManager.GetTermTranslation($"GameplayUI_Tutorial_Stage_{stage}");
            Routine.Play("TutorialStage", Fade(1), this);
            Controller.GetSubController<GameplayUI_Mask>().Show(m_MaskViewports[stage]);

            // Stages 2 and 4 open a new day where Card would return to placing.
            if (stage == 2 || stage == 4)
                CardUI.SetState(UIState.Placing);
        }

        public void HideStage()
        {
            Stage = -1;

            Routine.Play("TutorialStage", Fade(0), this);
            Controller.GetSubController<GameplayUI_Mask>().Hide();
        }

        public void HideIfOnStage(int stage)
        {
            if (IsInStage(stage))
                HideStage();
        }

        //EVENTS
        void OnWaveStart(WaveType type)
        {
            // The first wave teaches casting, the second the speed buttons.
            if (IsLastStage(0))
                ShowStage(1);
            else if (IsLastStage(2))
                ShowStage(3);
        }

        void OnCardPlaced()
        {
            // At stage 5 only the pit takes cards, and a card taken has ended the drag; that
            // finishes the tutorial.
            if (!IsInStage(5) || CardUI.IsDragging)
                return;

            HideStage();
            SaveSettings.Instance.TUTORIAL_ALREADY_PLAYED = true;
            Save.Settings();
        }

        //ANIMATIONS
        IEnumerator Fade(float target)
        {
            // Realtime, since stages 1 and 3 slow or stop the game.
            float start = m_CanvasGroup.alpha;
            foreach (var progress in new ProgressRealtime(0.5f, Controller.PanelAnimation))
            {
                m_CanvasGroup.alpha = Mathf.Lerp(start, target, progress);
                yield return null;
            }
            m_CanvasGroup.alpha = target;
        }
    }
}
