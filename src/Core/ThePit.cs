/*
 * Controls the pit in gameplay. A card dropped on it is consumed and pays coins, and clicking it
 * toggles delete mode. Hovering arms _goingToPlace when CanPlace allows it. CardUI's Place event
 * then consumes the selected card only if armed: it applies spell effects, records the placement
 * and adds PitCurrency scaled by the policy multiplier. CardUI's Dragging event slides the price
 * label in or out. The delete view and tutorial come from GameplayUI.Instance in Awake and Start.
 */
using System.Collections;
using Core.Itens;
using Core.Kingdoms;
using GameplayInterface;
using Policies;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Core
{
    public class ThePit : MonoBehaviour
    {
        /// <summary>
        /// Starting label position; the label returns here when shown and sits one unit below it
        /// when hidden.
        /// </summary>
        private Vector3 m_PriceTextPosition = default;
        private Color m_NormalCol = default;

        private Animator m_Animator = default;
        private SpriteRenderer m_Renderer = default;
        private GameplayUI_DeleteView m_DeleteView = default;
        private GameplayUI_Tutorial m_Tutorial = default;

        [SerializeField] private CanvasGroup m_PriceText = default;
        [SerializeField] private GameObject m_OutlineObject = default;
        [Space]
        [SerializeField, ColorUsage(true, true)] private Color _onHover;
        [SerializeField, ColorUsage(true, true)] private Color _onCannotHover;

        /// <summary>
        /// Armed by hovering and read by PlaceEvent, which clears it again.
        /// </summary>
        public bool _goingToPlace { get; set; }

        private void OnEnable()
        {
            // Subscribed only while enabled, so a disabled pit ignores drags and drops.
            CardUI.Place += PlaceEvent;
            CardUI.Dragging += Dragging;
        }
        private void OnDisable() 
        {
            CardUI.Place -= PlaceEvent;
            CardUI.Dragging -= Dragging;
        }

        private void Awake()
        {
            m_PriceTextPosition = m_PriceText.transform.position;
            m_Animator = GetComponent<Animator>();
            m_Renderer = GetComponent<SpriteRenderer>();
            m_NormalCol = m_Renderer.color;
            m_DeleteView = GameplayUI.Instance.GetSubController<GameplayUI_DeleteView>();
        }
        private void Start() 
        {
            m_Tutorial = GameplayUI.Instance.GetSubController<GameplayUI_Tutorial>();
        }

        private void Dragging(bool dragging)
        {
            // The label is shown only while a drop would be accepted.
            if(!CanPlace()) dragging = false;

            // Same formula that PlaceEvent pays out, cast to int by truncation. For example 10 ×
            // 1.25 = 12.5 is shown as 12.
            m_PriceText.GetComponent<TMP_Text>().text = $"{(int)(Wave.Options.PitCurrency * PolicyVariables.Instance.PIT_COINS_MULTIPLIER)}";

            // Playing under the same key replaces a running animation. The start values are read
            // inside IE, so a reversed drag continues from the label's current alpha and position.
            Routine.Play("Dragging", IE(), this);

            IEnumerator IE()
            {
                float sAlpha = m_PriceText.alpha;
                Vector3 sPos = m_PriceText.transform.position;

                Vector3 finalPos = dragging ? m_PriceTextPosition : m_PriceTextPosition - new Vector3(0, 1);
                float alpha = dragging ? 1 : 0;

                foreach (float l in new ProgressRealtime(0.50f, GameplayUI.Instance.PanelAnimation))
                {
                    m_PriceText.transform.position = Vector3.Lerp(sPos, finalPos, l);
                    m_PriceText.alpha = Mathf.Lerp(sAlpha, alpha, l);
                    yield return null;
                }
            }
        }

        private void PlaceEvent()
        {
            // A drop while not armed does nothing, except that in tutorial stage 0 it moves the
            // tutorial mask.
            if(!_goingToPlace)
            {
                if(m_Tutorial.IsPlaying && m_Tutorial.Stage == 0) GameplayUI.Instance.GetSubController<GameplayUI_Mask>().MoveTo(new Vector3(0.5f, 0));
                return;
            }

            // Disarmed before the selection check, so one hover can consume at most one card.
            _goingToPlace = false;
            if(Card.Selected == null) return;
                
            Card.LastUsed = Card.Selected;
            CardSo CS = Card.LastUsed.Card;
            // Only spells have a pit effect; other card types are just consumed.
            switch (CS)
            {
                case SpellSo spellSo:
                    spellSo.ApplyOnPit();
                    break;
            }

            CardUI.UseCard();
            Wave.PlacedCard();
            Wave.Data.ModifyCurrencyBy((int)(Wave.Options.PitCurrency * PolicyVariables.Instance.PIT_COINS_MULTIPLIER));
            
            Audio.Sfx("Pit_ThrowCard").ForcePlay();
            m_Animator.Play("CardDropped");
        }
        
        public void MouseOver()
        {
            // Hovering raises the sprite from sorting order -2 to -1.
            m_Renderer.sortingOrder = -1;
            EnableOutline(true);

            // The outline was just enabled and is turned off again when a drop is not allowed.
            if(!CanPlace()) { _goingToPlace = false; EnableOutline(false); return; }

            _goingToPlace = true;
        }
        public void MouseNotOver()
        {
            m_Renderer.sortingOrder = -2;
            EnableOutline(false);
        }

        /// <summary>
        /// Toggles delete mode. The animation and sound follow the state before the switch: leaving
        /// delete mode plays "Disabled" and the exit sound. The tutorial moves from stage 6 to 5
        /// when leaving and from 4 to 6 when entering.
        /// </summary>
        public void MouseDown()
        {
            if(!CanPlace()) return;
            if(!m_Tutorial.IsPitEnabled()) return;

            if(m_DeleteView.DeleteModeEnabled)
            {
                if(m_Tutorial.IsInStage(6)) m_Tutorial.ShowStage(5);

                m_Animator.Play("Disabled");
                Audio.Sfx("Pit_Exit").ForcePlay();
            }
            else 
            {
                if(m_Tutorial.IsInStage(4)) m_Tutorial.ShowStage(6);

                m_Animator.Play("Enabled");
                Audio.Sfx("Pit_Enter").ForcePlay();
            }
        
            m_DeleteView.SwitchDeleteMode();
        }

        /// <summary>
        /// False while the tutorial has the pit disabled, in any of the listed UI states, or while
        /// a wave runs.
        /// </summary>
        private bool CanPlace()
        {
            if(m_Tutorial.IsPlaying && !m_Tutorial.IsPitEnabled()) return false;
            else if(CardUI.State == UIState.Battle) return false;
            else if(CardUI.State == UIState.Shop) return false;
            else if(CardUI.State == UIState.DeckPreview) return false;
            else if(CardUI.State == UIState.Merchant) return false;
            else if(CardUI.State == UIState.Diplomat) return false;
            else if(CardUI.State == UIState.Policy) return false;
            else if(Wave.Data.Running == true) return false;

            return true;
        }

        private void ClearColor()
        {
            m_Renderer.material.SetColor("_Tint", Color.clear);
        }

        private void SetColor(Color col)
        {
            m_Renderer.material.SetColor("_Tint", col);
        }

        private void EnableOutline(bool enable)
        {
            // The outline is never shown while the tutorial keeps the pit disabled.
            if(!m_Tutorial.IsPitEnabled()) return;

            m_OutlineObject.SetActive(enable);
        }

        internal void SetGoingToPlace(bool value) => _goingToPlace = value;

        /// <summary>
        /// Waits one frame, then finds the world-space center of the kingdom area's rectangle. It
        /// creates two thunder effects: one at a point just above the pit and one at that center,
        /// each paired with a point at the same x and viewport height 1.1, above the top of the
        /// screen.
        /// </summary>
        public void OfferingEffect(KingdomArea kingdomArea)
        {
            Routine.Play($"IncreasePlotInPit", IE(), this);

            IEnumerator IE()
            {
                yield return null;

                Matrix4x4 matrix = kingdomArea.transform.localToWorldMatrix;
                // Rebuilds the matrix with the area's rotation plus its RotateAngle, keeping
                // position and lossy scale.
                matrix.SetTRS(matrix.GetPosition(), Quaternion.Euler(matrix.rotation.eulerAngles + kingdomArea.RotateAngle), matrix.lossyScale);

                RVector2 rect = new RVector2(default(Vector2), kingdomArea.MinCoord, kingdomArea.MaxCoord);

                // Midpoint of rect.Min and rect.Max in the area's local space; for example Min
                // (0,0) and Max (4,2) give (2,1) before the transform.
                Vector3 center = matrix.MultiplyPoint3x4(new Vector3((rect.Min.x + rect.Max.x)/2, (rect.Min.y + rect.Max.y)/2));

                ThunderEffect.Create(transform.position + new Vector3(0, 1), new Vector2(transform.position.x, Camera.main.ViewportToWorldPoint(new Vector3(0, 1.1f)).y), 1);
                ThunderEffect.Create(center, new Vector2(center.x, Camera.main.ViewportToWorldPoint(new Vector3(0, 1.1f)).y), 1);
            }
        }
    }
}
