/*
 * Entity is the abstract Unity base for combat units. It listens to the wave's Begin and End
 * events, rebuilds its stats from its config and boosts when each wave starts, and on every Update
 * while alive asks the subclass for a target and attacks once cooldown and range allow. Incoming
 * hits go through Damage, which can absorb a hit with steel coat, shows a hit effect, clamps HP
 * and hands off to Die, which runs combustion and explosion side effects. WaveBegin must run
 * before any attack, since it sets the ally and enemy lists and turns on the attack timer.
 * Renderer helpers for tint, fade and color drive the appear and damage animations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Itens;
using UnityEngine;

namespace Core.Entities
{
    /// <summary>
    /// Subclasses supply Attack, which performs one hit, and SetAttackEntity, which must assign
    /// m_AttackEntity; everything else here calls them at the right moments.
    /// </summary>
    public abstract class Entity : MonoBehaviour
    {
        /// <summary>
        /// Each shaman power multiplies the x scale by 1.1 and caps it at 4, e.g. 3.8 becomes
        /// min(4.18, 4) = 4.
        /// </summary>
        private const float SHAMAN_MAX_SCALE_INCREASE = 4f;
        private const float SHAMAN_SCALE_INCREASE_PERCENTAGE = 1.1f;
        
        [HideInInspector] public bool IsAlive = true;

        [HideInInspector] public bool CanAttack = true;

        /// <summary>
        /// Set by every Damage call, even one reduced to zero by steel coat, and cleared only in
        /// WaveEnd.
        /// </summary>
        [HideInInspector] public bool HasBeenDamage = true;

        protected bool m_WaitForEnemyToReachBattleGroup = true;

        /// <summary>
        /// Holds -1 while attacks are off (before the first wave and after WaveEnd) and 0 at
        /// WaveBegin so the first attack can happen at once. Otherwise it is the Time.time from
        /// which the next attack is allowed.
        /// </summary>
        protected float m_NextAttack = -1f;

        [HideInInspector] public EntityType Type;
        [HideInInspector] public EntityRange Range;
        [HideInInspector] public DificultyLevel Dificulty;
        [HideInInspector] public Kingdoms.KingdomArea Area;
        
        /// <summary>
        /// Holds this wave's working stats. GetPlayData replaces it at each WaveBegin, and during
        /// the wave it is changed in place by steel coat use, shaman power and freeze effects.
        /// </summary>
        [SerializeField] protected EntityData PlayData;

        [HideInInspector] public Vector2 SpawnPosition;

        [HideInInspector] public float CurrentHP;

        [HideInInspector] public float StopWalkDistance;
        
        [HideInInspector] public bool Alert;
        
        [HideInInspector] public bool IsEnemy;

        [HideInInspector] public bool IsThundered;
        
        [HideInInspector] public bool AttackBlocked;

        [HideInInspector] public bool AlreadyAttackedAnEntity;
        
        private string DEBUG_LOG_FILE;
        /// <summary>
        /// Nothing in this class opens this stream; LogToFile and OnDestroy use null-conditional
        /// calls, so they do nothing while it is null.
        /// </summary>
        protected StreamWriter DEBUG_FILESTREAM = null;

        [HideInInspector] public List<Boost> IndividualBoost { get; set; }
        public EntityData EntityData => PlayData;

        /// <summary>
        /// Lets Explode fire at most once until ResetExplosionState clears it at the end of the
        /// frame, so chained explosions cannot re-enter the same entity.
        /// </summary>
        bool m_ExplodedThisTick;

        protected bool CombatOn => Wave.Data.CombatOn;

        protected abstract void Attack();

        protected virtual bool HasAttackEntity => m_AttackEntity != null && m_AttackEntity.IsAlive;

        private bool IsLifeZero => CurrentHP <= 0f;

        private bool HasRenderers => m_Renderers != null && m_Renderers.Length > 0 && m_Renderers[0] != null;

        /// <summary>
        /// Dereferences m_AttackEntity, so it is only evaluated after HasAttackEntity has passed,
        /// relying on short-circuit order in CanProceed.
        /// </summary>
        private bool IsEnemyOnAttackRange => m_AttackEntity.transform.position.DistanceTo(transform.position) <= StopWalkDistance;

        protected List<Entity> m_Allies;
        protected List<Entity> m_Enemies;
        protected Entity m_AttackEntity;
        /// <summary>
        /// Shared buffer for OverlapCircleNonAlloc in GetNearest; any hits past 1024 colliders are
        /// not seen.
        /// </summary>
        protected Collider2D[] m_PhysicsArray;
        protected SpriteRenderer[] m_Renderers;
        protected ParticleSystem m_FreezeParticles;
        protected ParticleSystem m_DamageParticles;

        [SerializeField] private EntitySo _config;
        public EntitySo Scriptable => _config;
        public CardSo CardScriptable { get; set; }

        /// <summary>
        /// These three getters read only the first renderer, which is the root object's own
        /// renderer when it has one, because GetChildRenderers adds the parent before its children.
        /// </summary>
        public Color EntityColor => HasRenderers ? m_Renderers[0].color : Color.clear;

        public float EntityFade => HasRenderers ? m_Renderers[0].material.GetFloat("_Fade") : 1f;

        public Color EntityTint => HasRenderers ? m_Renderers[0].material.GetColor("_Tint") : Color.clear;

        protected abstract void SetAttackEntity();
        
        /// <summary>
        /// Awake copies StopWalkDistance from _config, so a config set after Awake does not change
        /// StopWalkDistance, while GetPlayData and the stat getters read _config each time they
        /// run.
        /// </summary>
        public void SetScriptable(EntitySo entitySo)
        {
            _config = entitySo;
        }

        protected virtual void OnEnable()
        {
            // Paired with the removal in OnDisable so disabled or destroyed entities stop
            // receiving wave callbacks.
            Wave.Begin += WaveBegin;
            Wave.End += WaveEnd;
        }

        private void OnDisable()
        {
            Wave.Begin -= WaveBegin;
            Wave.End -= WaveEnd;
        }

        protected virtual void Awake()
        {
            // Walks the hierarchy depth-first, parent before children. An object tagged
            // NotEntityRenderer is left out, but its children are still searched.
            List<SpriteRenderer> GetChildRenderers(GameObject obj)
            {
                var renderers = new List<SpriteRenderer>();

                if (obj.TryGetComponent(out SpriteRenderer spriteRenderer) && !obj.CompareTag("NotEntityRenderer"))
                    renderers.Add(spriteRenderer);

                for (int i = 0; i < obj.transform.childCount; i++)
                    renderers.AddRange(GetChildRenderers(obj.transform.GetChild(i).gameObject));

                return renderers;
            }

            IndividualBoost = new List<Boost>();
            m_PhysicsArray = new Collider2D[1024];

            StopWalkDistance = _config.StopWalkDistance;
            // Must run before AppearAnimation, since the animation only plays when renderers were
            // found.
            m_Renderers = GetChildRenderers(gameObject).ToArray();
            
            AppearAnimation();
        }

        protected virtual void Start()
        {
            // Freeze calls into m_FreezeParticles, so Freeze must not be called before Start has
            // created these child effects.
            m_FreezeParticles = Instantiate(Resources.Load<GameObject>("Effects/Freeze"), transform).GetComponent<ParticleSystem>();
            m_FreezeParticles.transform.localPosition = Vector3.zero;

            m_DamageParticles = Instantiate(Resources.Load<GameObject>("Effects/Damage"), transform).GetComponent<ParticleSystem>();
            m_DamageParticles.transform.localPosition = Vector3.zero;
        }

        protected virtual void FixedUpdate()
        {
        }

        protected virtual void Update()
        {
            if (IsAlive == false)
                return;

            // A new target is picked only in a running battle wave, and only when the current one
            // is missing or dead.
            if (Wave.Type == WaveType.Battle && Wave.Data.Running && HasAttackEntity == false)
            {
                SetAttackEntity();
            }

            AttackCaller();
        }

        private void OnDestroy()
        {
            DEBUG_FILESTREAM?.Close();
            StopAllCoroutines();
        }

        /// <summary>
        /// CanProceed checks, in order: an active battle state, an expired cooldown (a negative
        /// timer means attacks are off), then a live target in range. AttackBlocked is checked
        /// separately after it.
        /// </summary>
        protected virtual void AttackCaller()
        {
            bool CanProceed()
            {
                if (!Wave.Data.Running || !Alert || !CombatOn)
                    return false;
            
                if (m_NextAttack < 0f || Time.time < m_NextAttack)
                    return false;
                
                if (!HasAttackEntity || !IsEnemyOnAttackRange || !CanAttack)
                    return false;
            
                return true;
            }
            
            // Freeze lengthens the cooldown. For example, AttackDelay 2 and ReceivedFreeze 3 give
            // 2 + 2*0.2*1 + 2*0.1*clamp(1, 0, 3) = 2.6 seconds added to Time.time.
            float CalculateNextAttack()
            {
                var normalAttackDelay = PlayData.AttackDelay;
                var frozenAttackDelay = PlayData.AttackDelay * 0.2f * Mathf.Clamp01(PlayData.ReceivedFreeze);
                var freezeAttackDelayByStack = PlayData.AttackDelay * 0.1f * Mathf.Clamp(PlayData.AttackDelay - 1, 0f, PlayData.ReceivedFreeze);

                return Time.time + normalAttackDelay + frozenAttackDelay + freezeAttackDelayByStack;
            }
            
            if (!CanProceed() || AttackBlocked)
                return;
            
            Attack();
            // The timer is set after Attack runs, so a subclass Attack sees the old m_NextAttack.
            m_NextAttack = CalculateNextAttack();
        }

        public virtual void Heal(float hp)
        {
            if (!IsAlive)
                return;

            // HP is kept within 0 to MaxHP, so overhealing is discarded.
            CurrentHP = Mathf.Clamp(CurrentHP + hp, 0, PlayData.MaxHP);
        }
        
        public virtual void Damage(float damage, float projectRange = 0f, int combustionStacks = 0, Entity author = null, bool critical = false, bool castleDamage = false)
        {
            if (!IsAlive)
                return;

            HasBeenDamage = true;
            
            // Each steel coat stack cancels one whole hit, whatever its size. The hit effect still
            // shows with 0 damage.
            if (PlayData.SteelCoatPower > 0)
            {
                damage = 0f;
                PlayData.SteelCoatPower--;
            }

            // The hit number is skipped only when an Exploder takes damage exactly equal to its
            // MaxHP.
            if (!(this is Exploder) || damage != PlayData.MaxHP)
            {
                HitEffectColor attackerColor = IsEnemy ? HitEffectColor.Red : HitEffectColor.Blue;
                HitEffect.Request(transform.position, damage, critical, castleDamage, attackerColor);
            }

            CurrentHP = Mathf.Clamp(CurrentHP - damage, 0, PlayData.MaxHP);

            // Die is called on the hit that brings HP to 0, passing the combustion stacks carried
            // by that hit.
            if (IsLifeZero)
            {
                Die(damage, combustionStacks);
            }
            else
            {
                DamageAnimation();
            }
        }

        /// <summary>
        /// IsAlive is cleared first so that re-entrant Damage or Die calls made during combustion
        /// or explosion return early.
        /// </summary>
        protected virtual void Die(float lastHitDamage, int combustionStacks = 0)
        {
            if (!IsAlive)
                return;
            
            IsAlive = false;

            Area?.RemoveFromPlot(this);
            FindObjectOfType<BattlePointManager>().Recache(IsEnemy);
            
            Wave.DiedEntity(this);
            
            OnDeath(combustionStacks, lastHitDamage);

            // With zero ExplosionPower the method returns here, before Destroy, so the GameObject
            // is destroyed in this method only on the explosion path.
            if (PlayData.ExplosionPower == 0)
                return;
            
            // For example, MaxHP 200 and ExplosionPower 2 give 200 * 0.1 * 2 = 40 explosion
            // damage.
            float explosionDamage = PlayData.MaxHP * .1f * PlayData.ExplosionPower;

            Explode(explosionDamage, Game.EntitySettings.DefaultExplosionRange);
            
            Destroy(gameObject);
        }

        /// <summary>
        /// Overrides that skip the base call also skip combustion.
        /// </summary>
        protected virtual void OnDeath(int combustionStacks, float lastHitDamage)
        {
            RunCombustion(combustionStacks, lastHitDamage);
        }

        private void AppearAnimation()
        {
            if (!HasRenderers) return;
            
            Routine.Play("Appear", AppearAnimationRoutine(), this);
        }

        private void DamageAnimation()
        {
            Routine.Play("Damage", DamageAnimationRoutine(), this);
        }

        private void RunCombustion(int stacks, float totalDamage)
        {
            if (stacks <= 0)
                return;

            // Combustion deals a quarter of the killing blow per stack: a 40 damage hit with 2
            // stacks gives 20 to each of the dead unit's allies in range.
            var damage = totalDamage * 0.25f * stacks;
            // Radius grows by 0.1 per extra stack, e.g. 3 stacks give 1 + 2 * 0.1 = 1.2.
            var radius = stacks == 0 ? 0f : 1f + (stacks - 1) * .1f;
            
            bool CanDamage(Entity enemy)
            {
                if (enemy == null || !enemy.IsAlive)
                    return false;
                
                if ((enemy.transform.position - transform.position).magnitude > radius)
                    return false;
                
                return true;
            }
            
            CombustionEffect.Create(transform.position, radius);

            // The targets are the dead entity's own side, measured from its position, and each hit
            // is also added to the Area's damage total.
            for(int i = 0; i < m_Allies.Count; i++)
            {
                if (CanDamage(m_Allies[i]))
                {
                    m_Allies[i].Damage(damage);
                    Area?.AddDamage(damage);
                }
            }
        }
        
        /// <summary>
        /// ThunderReset clears IsThundered at the end of the frame.
        /// </summary>
        public void Thunder(float damage)
        {
            if (IsThundered)
                return;
            
            Damage(damage);

            Routine.Play("Thunder", ThunderReset(), this);
        }

        public void Freeze(int stacks = 0)
        {
            // Zero or negative stacks do nothing, and an entity whose own FreezePower is above
            // zero is not affected at all.
            if (stacks <= 0 || PlayData.FreezePower > 0)
                return;
            
            // Particles are started only when not already playing, so repeated freezes do not
            // restart the effect.
            if (!m_FreezeParticles.isPlaying)
            {
                m_FreezeParticles.Play();
            }
            
            PlayData.NegativeEffects(stacks);
        }
        
        /// <summary>
        /// The blast centers on the given position or the entity's own. It hits only Troop
        /// components that are alive and on the opposite side, and adds each hit to the Area's
        /// damage total.
        /// </summary>
        public void Explode(float damage, float radius, Vector2? position = null)
        {
            if(m_ExplodedThisTick) return;
            m_ExplodedThisTick = true;

            var p = position ?? (Vector2)transform.position;
            CombustionEffect.Create(p, radius);

            var collider2Ds = ExplosionChecker.OverlapCollider(p, radius);

            for(int i = 0; i < collider2Ds.Count; i++)
            {
                if (collider2Ds[i].TryGetComponent(out Troop enemy) && enemy != null && enemy.IsAlive && enemy.IsEnemy != IsEnemy)
                {
                    enemy.Damage(damage);
                    Area?.AddDamage(damage);
                }
            }

            Routine.Play("ResetExplosionState", ResetExplosionState(), this);
        }

        public virtual void WaveBegin(WaveType waveType)
        {
            // Setting 0 rather than -1 makes the first attack possible immediately. Alert is true
            // only in battle waves, so other wave types never attack.
            m_NextAttack = 0f;
            Alert = waveType == WaveType.Battle;

            // The lists are taken by reference from Wave, so later changes to Wave.Allies or
            // Wave.Enemies are seen here.
            m_Allies = IsEnemy ? Wave.Enemies : Wave.Allies;
            m_Enemies = IsEnemy ? Wave.Allies : Wave.Enemies;

            // Rebuilding PlayData and refilling HP each wave undoes last wave's damage, spent
            // steel coat stacks and shaman strength.
            PlayData = GetPlayData();
            CurrentHP = PlayData.MaxHP;
        }

        protected virtual void WaveEnd()
        {
            m_NextAttack = -1f;
            HasBeenDamage = false;
        }
        
        /// <summary>
        /// Rate stats are multiplied by their boost and stack stats are added. For example, HPBoost
        /// 1.5 and MaxHP 100 give 150, and FreezeBoost 1 plus FreezePower 2 give 3.
        /// </summary>
        protected virtual EntityData GetPlayData()
        {
            Boost boost = GetWaveBoosts();

            var playerHP = boost.HPBoost * _config.MaxHP;
            var playerLifeSteal = boost.LifeStealBoost * _config.LifeSteal;
            var playerWalkSpeed = boost.WalkSpeedBoost * _config.WalkSpeed;
            var playerAttackStrength = boost.AttackStrengthBoost * _config.AttackStrength;
            var playerAttackDelay = boost.AttackDelayBoost * _config.AttackDelay;
            var playerCritMultipier = boost.CritMultiplierBoost * _config.CriticalMultiplier;
            var playerCritChance = boost.CritChanceBoost * _config.CriticalChance;
            var playerFreezeStacks = boost.FreezeBoost + _config.FreezePower;
            var playerThunderStacks = boost.ThunderBoost + _config.ThunderPower;
            var playerCombustionStacks = boost.CombustionBoost + _config.CombustionPower;
            var playerExplosionStacks = boost.ExplosionBoost + _config.ExplosionPower;
            var playerSteelCoatStacks = boost.SteelCoatBoost + _config.SteelCoatPower;

            return new EntityData(
                playerHP,
                playerLifeSteal,
                playerWalkSpeed,
                playerAttackStrength,
                playerAttackDelay,
                playerCritMultipier,
                playerCritChance,
                playerFreezeStacks,
                playerThunderStacks,
                playerCombustionStacks,
                playerExplosionStacks,
                playerSteelCoatStacks);
        }

        public void GoToSpawn()
        {
            transform.position = SpawnPosition;
        }

        public void SetTint(Color value)
        {
            if (!HasRenderers) return;
            
            for(int i = 0; i < m_Renderers.Length; i++)
                m_Renderers[i].material.SetColor("_Tint", value);
        }
        
        public void SetColor(Color value)
        {
            if (!HasRenderers) return;

            for (int i = 0; i < m_Renderers.Length; i++)
                m_Renderers[i].color = value;
        }
        
        public void SetFade(float value)
        {
            if (!HasRenderers) return;

            for (int i = 0; i < m_Renderers.Length; i++)
                m_Renderers[i].material.SetFloat("_Fade", value);
        }

        /// <summary>
        /// Returns an index into m_Enemies, not into the filtered list, or -1 when the wave is not
        /// running or no enemy is alive. For example, with [dead A, B, C] and a random pick of 1, C
        /// is chosen and 2 is returned.
        /// </summary>
        protected int GetRandom()
        {
            bool Predicate(Entity entity) => entity != null && entity.IsAlive;
                
            int random = -1;

            if (Wave.Data.Running == false)
                return random;
            
            var aliveEnemies = new List<Entity>(m_Enemies.Where(Predicate));

            if (aliveEnemies.Count == 0)
                return random;
            
            if (aliveEnemies.Count == 1)
                return m_Enemies.IndexOf(aliveEnemies[0]);
            
            random = UnityEngine.Random.Range(0, aliveEnemies.Count);
                    
            random = m_Enemies.IndexOf(aliveEnemies[random]);

            return random;
        }

        /// <summary>
        /// Searches circles of growing radius around target, not around self, and stops at the
        /// first radius that yields a valid enemy Troop. Within that circle it keeps the closest
        /// one. Excluded entities and target itself are skipped, and nothing within 50 units gives
        /// null.
        /// </summary>
        protected Entity GetNearest(Entity target, HashSet<Entity> exclude)
        {
            Entity nearest = null;

            float minDistance = Mathf.Infinity;
            float[] attackRanges = {.5f, 1f, 3f, 5f, 10f, 20f, 50f};
            for (int j = 0; j < attackRanges.Length; j++) // To avoid infinite loop
            {
                var overlapsCount =
                    Physics2D.OverlapCircleNonAlloc(target.transform.position, attackRanges[j], m_PhysicsArray);

                if (overlapsCount != 0)
                {
                    for (int i = 0; i < overlapsCount; i++)
                    {
                        // See if it's a Entity
                        if (m_PhysicsArray[i].TryGetComponent(out Troop entity))
                        {
                            // Check if it's an enemy, and if it's not self
                            if (entity.IsAlive && m_Enemies.Contains(entity) && entity != target)
                            {
                                // If it's excluded list, skip this
                                if (exclude != null && exclude.Contains(entity))
                                {
                                    continue;
                                }

                                // Get the distance, and check if it's the smallest distance so far
                                var dist = (target.transform.position - entity.transform.position).magnitude;
                                if (dist < minDistance)
                                {
                                    nearest = entity;
                                    minDistance = dist;
                                }
                            }
                        }
                    }

                    if (nearest != null)
                    {
                        break; // Done
                    }
                }
            }

            return nearest;
        }

        public Boost GetWaveBoosts()
        {
            var iBoosts = IndividualBoost.ToArray();

            // Enemies use only their individual boosts. Allies also include Area.TotalBoost(), so
            // Area must be set for non-enemy entities.
            return IsEnemy ? new Boost(iBoosts) : new Boost(iBoosts.Concat(new[] {Area.TotalBoost()}).ToArray());
        }

        /// <summary>
        /// These getters compute from current boosts and _config, not PlayData, so they can differ
        /// from PlayData mid-wave (for example after shaman power). For example, AttackDelayBoost
        /// 0.8 and AttackDelay 1.25 give an attack speed of 1 / 1.0 = 1.
        /// </summary>
        public virtual float GetMaxHP() => GetWaveBoosts().HPBoost * _config.MaxHP;

        public virtual float GetAttackStrength() => GetWaveBoosts().AttackStrengthBoost * _config.AttackStrength;

        public virtual float GetAttackSpeed() => 1f / (GetWaveBoosts().AttackDelayBoost * _config.AttackDelay);

        public virtual int GetThunderStacks() => GetWaveBoosts().ThunderBoost + _config.ThunderPower;
        
        public virtual int GetFrostStacks() => GetWaveBoosts().FreezeBoost + _config.FreezePower;

        public virtual int GetCombustionStacks() => GetWaveBoosts().CombustionBoost + _config.CombustionPower;

        /// <summary>
        /// All default to true; subclasses override them to hide values.
        /// </summary>
        public virtual bool ShowHP() => true;

        public virtual bool ShowAttack() => true;

        public virtual bool ShowAttackSpeed() => true;

        public virtual bool ShowEntityCount() => true;

        public virtual bool ShowCardDescription() => true;

        protected void LogToFile(string message)
        {
            // Flushing after each line keeps the log on disk current.
            DEBUG_FILESTREAM?.WriteLine($"\nTIME {DateTime.Now.ToLocalTime()}: {message}\n{StackTraceUtility.ExtractStackTrace()}");
            DEBUG_FILESTREAM?.Flush();
        }

        [ContextMenu("Recieve Shaman Power [+1 Power]")]
        public void RecieveShamanPower() => RecieveShamanPower(1f);
        
        internal void RecieveShamanPower(float power)
        {
            // The strength gain goes into PlayData, so it lasts only until the next WaveBegin
            // rebuilds it.
            PlayData.AttackStrength += power;

            var newScale = transform.localScale.x * SHAMAN_SCALE_INCREASE_PERCENTAGE;
            
            // Scale is set uniformly from the x component. Once x reaches 4 the scale is left
            // unchanged.
            transform.localScale = transform.localScale.x < SHAMAN_MAX_SCALE_INCREASE ? Vector3.one * Mathf.Min(newScale, SHAMAN_MAX_SCALE_INCREASE) : transform.localScale;

            // The child name is the marker that keeps the particle effect to a single instance.
            if (transform.Find("Shaman_Particles") != null)
                return;
            
            var shamanParticles = UnityEngine.Object.Instantiate(GameEffectSO.GetEffect("Shaman_Particles"), transform);
            
            shamanParticles.name = "Shaman_Particles";
            shamanParticles.transform.localPosition = Vector3.zero;
        }

        private IEnumerator AppearAnimationRoutine()
        {
            // The fade starts at 0 and steps through the values from Progress one per frame, then
            // is forced to 1 so the entity always ends fully visible.
            SetFade(0f);

            foreach (var animProg in new Progress(0.2f))
            {
                SetFade(animProg);
                yield return null;
            }

            SetFade(1f);
        }

        private IEnumerator DamageAnimationRoutine()
        {
            // The intensity is 2^1 = 2, so the tint starts at (2, 0, 0, 1) and lerps to clear.
            var intensity = Mathf.Pow(2, 1f);
            var target = new Color(1f * intensity, 0f, 0f, 1f);

            SetTint(target);

            foreach (var animProg in new Progress(.1f))
            {
                SetTint(Color.Lerp(target, Color.clear, animProg));
                yield return null;
            }

            SetTint(Color.clear);
        }

        private IEnumerator ThunderReset()
        {
            // Waiting for the end of the frame keeps the flag set for the rest of the current
            // frame.
            yield return new WaitForEndOfFrame();

            IsThundered = false;
        }

        private IEnumerator ResetExplosionState()
        {
            yield return new WaitForEndOfFrame();
            
            m_ExplodedThisTick = false;
        }
    }
}
