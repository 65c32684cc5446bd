/*
 * Shared behaviour for the player's castle: it registers itself as the static instance, drives the
 * aim marker and the cursor each frame, decides when the king's spell may fire, and passes the
 * aimed point to a subclass's Attack. Awake needs a scene object named "MouseParticles" whose
 * first child is the range circle. Start then applies the player king's castle configuration and
 * fills HP. Update moves the particles toward the mouse, then passes through several gates (not
 * battling, aiming outside the castle area, on cooldown), each of which fades the circle and stops
 * the particles before returning. Player lives are reduced in ReceivedDamage through PlayerLife.
 */
using System.Collections;
using System.Linq;
using Core.Cameras;
using Core.Itens;
using Core.Kingdoms;
using Core.UI;
using Policies;
using UnityEngine;
using GameplayUI = GameplayInterface.GameplayUI;
using GameplayUI_Tutorial = GameplayInterface.GameplayUI_Tutorial;
using InputDevice = Core.UI.InputDevice;

namespace Core.Entities
{
    public abstract class CastleBase : Building
    {
        private ParticleSystem m_MouseParticles;
        private SpriteRenderer m_KingAttack_RangeCircle;

        /// <summary>
        /// Assigned in Awake, so it refers to the most recently awakened castle.
        /// </summary>
        public static CastleBase Instance { get; private set; }

        private SpriteRenderer _renderer;

        protected abstract void Attack(Vector2 target);

        protected override void Awake()
        {
            Instance = this;
            Debug.Log("Placed Castle");
            
            m_MouseParticles = GameObject.Find("MouseParticles").GetComponent<ParticleSystem>();
            m_KingAttack_RangeCircle = m_MouseParticles.transform.GetChild(0).gameObject.Sprite();

            base.Awake();
            _renderer = GetComponent<SpriteRenderer>();

            // GetComponentInParent requires a KingdomArea above this object; the castle joins that
            // area's InPlot list.
            GetComponentInParent<KingdomArea>().InPlot.Add(this);

            // With no player king yet, the circle setup is skipped.
            if (Wave.PlayerKing == null)
                return;
            
            SetupAttackCircle();
        }

        private void SetupAttackCircle()
        {
            var range = Scriptable.ProjectileRange;
            
            // The circle starts fully transparent with a scale equal to the range; Update later
            // rescales it to twice the range once the spell is ready.
            m_KingAttack_RangeCircle.color = Color.clear;
            m_KingAttack_RangeCircle.transform.localScale = Vector2.one * range;
            m_KingAttack_RangeCircle.color = m_KingAttack_RangeCircle.color.SetAlpha(0f);
        }

        protected override void Start()
        {
            SetCastle(Wave.PlayerKing.Scriptable);
            // HP is filled after SetCastle so that MaxHP comes from the newly applied
            // configuration.
            CurrentHP = Scriptable.MaxHP;
        }

        protected override void Update()
        {
            // The aim point is the mouse's world position plus the king's AttackOffset, cast to 2D
            // so z is dropped.
            var targetPosition = (Vector2)(Camera.main.ScreenToWorldPoint(Input.MousePosition.Value) + (Vector3)Wave.PlayerKing.Scriptable.Castle.AttackOffset);

            // Using unscaled time keeps the marker following while the time scale is slowed or
            // zero; at 60 fps the lerp factor is about 0.25 per frame.
            m_MouseParticles.transform.position = Vector2.Lerp(
                m_MouseParticles.transform.position,
                targetPosition,
                Time.unscaledDeltaTime * 15f
            );

            // Not battling means no running wave, combat off, or no enemies; the circle fades out
            // and the normal cursor shows.
            if (!IsBattling())
            {
                Cursor.Texture = Cursor.Textures.NormalCursor;
                
                m_KingAttack_RangeCircle.color = Color.Lerp(m_KingAttack_RangeCircle.color, m_KingAttack_RangeCircle.color.SetAlpha(0f), Time.unscaledDeltaTime * 10f);
                
                m_MouseParticles.Stop();
                
                return;
            } 

            // With auto thunders off and allies alive, aiming outside the castle area is refused;
            // with no allies alive the player may aim anywhere.
            if (!Policies.PolicyVariables.Instance.RANDOM_AUTO_THUNDERS && Wave.AlliesAlive > 0 && !Card.CastleArea.InsideCollider(targetPosition))
            {
                Cursor.Texture = Cursor.Textures.NormalCursor;

                m_KingAttack_RangeCircle.color = Color.Lerp(
                    m_KingAttack_RangeCircle.color,
                    Extensions.SetAlpha(Wave.PlayerKing.Scriptable.Castle.PowerRechargeColor, 0f),
                    Time.unscaledDeltaTime * 10f
                );
                
                m_MouseParticles.Stop();
                
                return;
            }
            
            if (!CanAttack())
            {
                Cursor.Texture = Cursor.Textures.NormalCursor;
                
                // On cooldown, the circle eases toward the recharge colour as a visible cue.
                m_KingAttack_RangeCircle.color = Color.Lerp(
                    m_KingAttack_RangeCircle.color,
                    Wave.PlayerKing.Scriptable.Castle.PowerRechargeColor,
                    Time.unscaledDeltaTime * 10f
                );
                
                m_MouseParticles.Stop();
                
                return;
            }
            
            Cursor.Texture = Cursor.Textures.KingSpellCursor;
            
            m_KingAttack_RangeCircle.color = Color.Lerp(
                m_KingAttack_RangeCircle.color,
                Wave.PlayerKing.Scriptable.Castle.PowerReadyColor,
                Time.unscaledDeltaTime * 10f
            );
            
            // Scale is the diameter, so it is twice the range; for the KingOfNothing owner it
            // includes the same per-level growth as Castle's blast, for example a range of 2 at
            // level 3 gives 5.2.
            m_KingAttack_RangeCircle.transform.localScale = Vector3.one * (Scriptable.ProjectileRange * 2f);

            if (Wave.PlayerKing.Scriptable.Castle.Owner == CardOwnership.KingOfNothing)
                m_KingAttack_RangeCircle.transform.localScale = Vector3.one * (Scriptable.ProjectileRange * 2f * (1 + (.1f * Area.Placed.CardLevel)));
           
            m_MouseParticles.Play();
            
            // Under this policy the KingOfSpells owner fires on its own at a random living enemy
            // whenever the cooldown allows, with half the normal delay and no click.
            if (PolicyVariables.Instance.RANDOM_AUTO_THUNDERS && Wave.PlayerKing.Scriptable.Castle.Owner == CardOwnership.KingOfSpells)
            {
                m_NextAttack = Time.time + Scriptable.AttackDelay / 2;
                var enemy = Wave.Enemies.Where(enemy => enemy != null && enemy.IsAlive).GetRandom();
                Attack(enemy.transform.position);
            }
            else if (Input.Interact.IsPressing)
            {
                // A click during tutorial stage 1 hides that stage before the attack goes ahead.
                var gameplayUI = GameplayUI.Instance.GetSubController<GameplayUI_Tutorial>();
                if (gameplayUI.IsPlaying && gameplayUI.Stage == 1)
                {
                    gameplayUI.HideStage();
                }
                
                // The cooldown starts before Attack runs, so it is used up even when a subclass's
                // Attack returns early.
                m_NextAttack = Time.time + Scriptable.AttackDelay;

                if (SaveSettings.Instance.GODLIKE_CHEAT_ENABLED)
                    m_NextAttack = Time.time + .05f;
                
                Attack(targetPosition);
            }
        }

        private bool CanAttack()
        {
            // Besides the cooldown, tutorial stage 3 blocks the spell entirely.
            if (Time.time < m_NextAttack)
                return false;

            if (GameplayUI.Instance.GetSubController<GameplayUI_Tutorial>().IsInStage(3))
                return false;

            return true;
        }

        private bool IsBattling()
        {
            return Wave.Data.Running && Wave.Data.CombatOn && m_Enemies != null && m_Enemies.Count > 0;
        }

        /// <summary>
        /// The overrides ignore all arguments, so hits never lower the castle's HP by this route.
        /// </summary>
        public override void Damage(float damage, float projectileRange = 0f, int combustionStacks = 0, Entity author = null, bool critical = false, bool castleDamage = false)
        {
        }

        protected override void OnDeath(int combustionStacks, float lastHitDamage)
        {
            base.OnDeath(combustionStacks, lastHitDamage);
            // Death ends the wave at once with UIState.None.
            Wave.EndWave(UIState.None, false);
        } 

        public void AddLife(float points)
        {
            // Example: 4 HP with a max of 5 plus 3 gives 5; the hearts show the value truncated to
            // an int.
            CurrentHP = Mathf.Clamp(CurrentHP + points, 0f, Scriptable.MaxHP);
            CardUI.SetHearts((int)CurrentHP);
        }

        public void SetCastle(KingSo king)
        {
            // Only the first build sprite is used; with none, the current sprite stays, but the
            // configuration is still applied.
            if (king.Castle.BuildSprites != null && king.Castle.BuildSprites.Length!=0)
                _renderer.sprite = king.Castle.BuildSprites[0];
            
            SetScriptable(king.Castle.Configuration);
        }

        protected override void WaveEnd()
        {
            base.WaveEnd();
        }
        
        protected override void SetAttackEntity()
        {
            // The castle keeps no attack target of its own; its attacks come from the aimed point
            // in Update.
            m_AttackEntity = null;
        }

        public void ReceivedDamage(bool showMerchant)
        {
            var playerLife = PlayerLife.Instance;

            // On the final wave, while more than one life remains, the damage animation is skipped
            // and no life is lost.
            if (Wave.Data.Wave == Wave.Options.MaximumWaves && playerLife.HealthPoints > 1)
                return;
            
            Routine.Play("ReceivedDamageAnimation", AnimateDamage(), this);

            IEnumerator AnimateDamage()
            {
                CameraController.Set(GameCams.Left);

                // Timeline: the camera turns left, one life is removed after 2.5 s, and if none
                // remain the routine stops there; otherwise the main camera returns after 1 s and
                // the UI switches to the merchant or deck state.
                yield return new WaitForSeconds(2.5f);
                
                playerLife.ModifyLifeBy(-1);
                
                if (playerLife.HealthPoints <= 0)  yield break; 

                yield return new WaitForSeconds(1f);

                CameraController.Set(GameCams.Main);
                
                CardUI.SetState(showMerchant ? UIState.Merchant : UIState.DeckState);
            }
        }

        public override bool ShowHP()
        {
            return false;
        }

        public override bool ShowAttack()
        {
            return true;
        }

        public override bool ShowAttackSpeed()
        {
            return true;
        }
    }
}
