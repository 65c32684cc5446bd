/*
 * Runs one combat unit through a wave. Update walks it toward TargetPosition each frame.
 * FixedUpdate handles the moment the opposing side is gone and then calls CombatUpdate, which
 * re-aims the walk at the attack target. Targets come either straight from the wave lists or from
 * a BattlePointManager request, whose BattlePointResponse callback sets a battle point to walk to
 * and an entity to hit. Attack applies melee, projectile or area hits with thunder, freeze and
 * life steal, while Damage and OnDeath handle reflected damage, splash, kill counts and spawning
 * allied replacements. WaveBegin and WaveEnd switch the collider and set the start and return
 * targets.
 */
using Core.Entities;
using Core.Itens;
using Core.Kingdoms;
using Policies;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Core.Entities
{
    public class Troop : Entity
    {
        /// <summary>
        /// Walk speed Update uses while the wave runs but combat is off, in place of
        /// PlayData.WalkSpeed.
        /// </summary>
        public const float BEFORE_BATTLE_WALK_SPEED = 7;
        /// <summary>
        /// When a troop attacking a Castle gets this close (0.3 units), CombatUpdate deals the
        /// castle 1 damage and kills the troop.
        /// </summary>
        public const float CASTLE_DIE_DISTANCE = 0.3f;

        protected bool m_LastWalkAnimState = false;
        /// <summary>
        /// Set once an enemy troop runs out of opponents during combat. While set, Update only
        /// stops at distance 0 and SetAttackEntity returns at once.
        /// </summary>
        protected bool m_GoingToCastle;
        /// <summary>
        /// When true, SetAttackEntity always takes the direct targeting path, and AttackCaller no
        /// longer waits for the target to finish walking to its battle point.
        /// </summary>
        public bool BattlePointDisabled { get; set; }
         
        /// <summary>
        /// True from a successful BattlePointResponse until ReachedTargetPosition. While it is set,
        /// CombatUpdate and AttackCaller return early, so the troop neither re-aims nor attacks
        /// mid-walk.
        /// </summary>
        private bool m_WalkingToBattlePoint;
        /// <summary>
        /// Stops a second battle point request from being sent until the callback for the first has
        /// cleared this flag.
        /// </summary>
        private bool m_WaitingBattlePointResponse;
        /// <summary>
        /// Forces the direct targeting path in SetAttackEntity. It is set in Awake for the
        /// scriptable named Skeleton and on the skeletons spawned in OnDeath.
        /// </summary>
        public bool AlwaysAttackNearest { get; set; }
        /// <summary>
        /// Time of the last damage particle burst; Damage uses it to allow one burst per 0.1
        /// seconds.
        /// </summary>
        private float m_LastBlood;
        private HashSet<Entity> _thunderPower;
        public bool IsBeingHealedBySpire { get; set; }

        private Collider2D m_Collider;
        private BattlePointManager m_BattlePointManager;
        public BattlePoint AttackPoint { get; protected set; }
        private Animator _animation; 
        private Animation _attackCircle;

        /// <summary>
        /// Where Update walks the troop; null means stand still. ReachedTargetPosition clears it,
        /// and WaveBegin, CombatUpdate and BattlePointResponse set it.
        /// </summary>
        public Vector2? TargetPosition;
        /// <summary>
        /// Reading .Value throws when TargetPosition is null, so Update checks HasValue before
        /// anything uses this.
        /// </summary>
        public Vector2 DeltaTarget =>
            transform.position.DirectionTo(TargetPosition.Value);
        /// <summary>
        /// Start-of-wave destination that WaveBegin copies into TargetPosition.
        /// </summary>
        public Vector2 TargetBattlePoint;

        /// <summary>
        /// Set by WaveBegin so that arriving at the start position snaps the troop exactly onto it.
        /// CombatUpdate clears it as soon as the troop chases a target.
        /// </summary>
        private bool m_TeleportToTargetWhenReached;

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void Awake()
        {
            _thunderPower = new HashSet<Entity>(128);
            m_Collider = GetComponent<Collider2D>();
            m_BattlePointManager = Object.FindObjectOfType<BattlePointManager>();
            m_WaitForEnemyToReachBattleGroup = false; 

            AlwaysAttackNearest = Scriptable.name == "Skeleton";

            base.Awake();

            StopWalkDistance = Scriptable.StopWalkDistance;
            TargetPosition = SpawnPosition;
            
            _animation = GetComponent<Animator>();

            // Takes the Animation of the first direct child tagged AtkCircle, which ExplosionRange
            // scales and plays for area attacks. If no child has the tag, it stays null.
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).CompareTag("AtkCircle"))
                {
                    _attackCircle = transform.GetChild(i).GetComponent<Animation>();
                    break;
                }
            }

            // The collider stays off between waves; WaveBegin turns it on.
            m_Collider.enabled = false;
        }

        protected override void Start()
        {
            base.Start();
            tag = "Enemy";
        }

        protected override void Update()
        {
            base.Update();

            if (!Wave.Data.Running)
            {
                UpdateWalkState(false);
                return;
            }

            if (!TargetPosition.HasValue)
            {
                UpdateWalkState(false);
                return;
            }

            // Arrival test: within StopWalkDistance (0 while heading to the castle, so only exact
            // arrival counts), or, while walking to a battle point, once the attack target has
            // itself stopped walking to its point.
            if (transform.position.DistanceTo(TargetPosition.Value) <= (m_GoingToCastle ? 0 : StopWalkDistance) ||
                (HasAttackEntity && m_WalkingToBattlePoint && ((Troop)m_AttackEntity).m_WalkingToBattlePoint == false))
                ReachedTargetPosition();
            else
            {
                UpdateWalkState(true);

                // The step is times * deltaTime * DeltaTarget; e.g. at speed 7 and deltaTime 0.02
                // it is 0.14 times the direction vector.
                var times = Wave.Data.CombatOn ? PlayData.WalkSpeed : BEFORE_BATTLE_WALK_SPEED;
                // If the remaining distance is shorter than this frame's step, the troop is placed
                // on the target instead, so it never passes it.
                var targetIsCloserThanStep = transform.position.DistanceTo(TargetPosition.Value) <
                                                    transform.position.DistanceTo(transform.position + (Vector3)(times * Time.deltaTime * DeltaTarget));
                if (targetIsCloserThanStep)
                {
                    transform.position = TargetPosition.Value;
                    return;
                }

                transform.position += (Vector3)(times * Time.deltaTime * DeltaTarget);

                // Facing is updated after the move, from the same direction.
                LookAtTarget();
            }
        }

        /// <summary>
        /// Physics-rate logic for living troops during a running wave. Once combat is on and the
        /// opposing side has no one alive, enemies head for the castle and allies stop.
        /// CombatUpdate then runs every tick.
        /// </summary>
        protected override void FixedUpdate()
        {
            if (!IsAlive)
                return;

            base.FixedUpdate();

            if (!Wave.Data.Running)
            {
                UpdateWalkState(false);
                return;
            }

            // The opponents of an enemy troop are the allies, and the opponents of an ally are the
            // enemies.
            int opnentAliveCount = IsEnemy ? Wave.AlliesAlive : Wave.EnemiesAlive;

            if (CombatOn)
            {
                if (opnentAliveCount <= 0 || m_GoingToCastle)
                {
                    if (IsEnemy)
                    {
                        m_GoingToCastle = true;
                        // The castle is taken to be at the world origin. TargetPosition is set to
                        // it again on every tick while going to the castle.
                        TargetPosition = Vector2.zero; 
                       
                        // Within 0.5 units of the origin the enemy has reached the castle: the
                        // player life is flagged, the wave completes if the player still has
                        // health, and the castle base takes damage.
                        if (transform.position.DistanceTo(Vector2.zero) < 0.5f)
                        {
                            PlayerLife.Instance.IsAboutToRecieveDamage = true;

                            // Read before CompleteWave runs, so ReceivedDamage gets the value from
                            // before the wave was completed.
                            var showWannamingo = Wave.ShowMerchantOnWaveEnd;

                            if(PlayerLife.Instance.HealthPoints > 0)
                            {
                                Wave.CompleteWave();
                            }
                             
                            CastleBase.Instance.ReceivedDamage(showWannamingo);
                        }
                    }
                    else
                        TargetPosition = null;
                }
            }

            CombatUpdate();
        }
         
        /// <summary>
        /// Flips the sprite by negating localScale.x so that a positive x scale faces +x and a
        /// negative one faces -x. A zero x direction leaves the facing as it is.
        /// </summary>
        private void LookAtTarget()
        {
            if (DeltaTarget.x > 0 && transform.localScale.x > 0)
                return;
            if (DeltaTarget.x < 0 && transform.localScale.x < 0)
                return;
            if (DeltaTarget.x == 0)
                return; 

            transform.localScale = Vector3.Scale(transform.localScale, new Vector3(-1, 1, 1));
        }

        /// <summary>
        /// Ends a walk. Until a first target has been assigned, every arrival reports this side as
        /// ready to the wave and turns allies back to a positive x scale.
        /// </summary>
        private void ReachedTargetPosition()
        {
            if (AlreadyAttackedAnEntity == false)
            {
                Wave.SetReady(IsEnemy);

                if (IsEnemy == false && transform.localScale.x < 0)
                    transform.localScale = Vector3.Scale(transform.localScale, new Vector3(-1, 1, 1));
            }

            if (m_TeleportToTargetWhenReached)
            {
                // TargetPosition still holds the destination here; it is cleared only at the end
                // of this method.
                transform.position = TargetPosition.Value;
                m_TeleportToTargetWhenReached = false;
            }

            if (m_WalkingToBattlePoint)
            {
                m_WalkingToBattlePoint = false;
            }

            TargetPosition = null;
            IsWalkingAnimation(false);
        }

        /// <summary>
        /// Re-aims the walk at the current attack entity on every physics tick, unless combat is
        /// off, there is no target, or this troop is still walking to its battle point.
        /// </summary>
        private void CombatUpdate()
        {
            if (CombatOn == false)
                return;

            if (HasAttackEntity == false)
                return;

            if (m_WalkingToBattlePoint)
                return;

            // Only when m_WaitForEnemyToReachBattleGroup is set does the troop hold still while
            // its target walks to a battle point; Awake clears the flag.
            if (m_WaitForEnemyToReachBattleGroup)
                if (((Troop)m_AttackEntity).m_WalkingToBattlePoint)
                    return;
            
            TargetPosition = GetTargetPosition();
            m_TeleportToTargetWhenReached = false;

            // Against a normal target the troop stops at the scriptable's stop distance. Against a
            // Castle, StopWalkDistance becomes 0 and it walks all the way in.
            if (m_AttackEntity is Castle == false)
            {
                StopWalkDistance = Scriptable.StopWalkDistance;
                return;
            }

            StopWalkDistance = 0;

            if (transform.position.DistanceTo(m_AttackEntity.transform.position) > CASTLE_DIE_DISTANCE)
                return;

            m_AttackEntity.Damage(1, 0);
            // Dealing CurrentHP + 1 is always more than the remaining health, so the troop dies on
            // contact with the castle.
            Damage(CurrentHP + 1, 0);

            Audio.Sfx("Castle_Damaged").SetPriority(AudioPriority.BUILDING_EFFECT_OR_ATTACK).ForcePlay();
        }

        /// <summary>
        /// Overridable; a null result leaves the troop standing still, because Update treats a
        /// missing target as no movement.
        /// </summary>
        protected virtual Vector3? GetTargetPosition()
            => m_AttackEntity.transform.position; 

        /// <summary>
        /// Blocks attacks while this troop is walking to a battle point, or, when battle points are
        /// enabled, while its target still is. Otherwise the base implementation runs.
        /// </summary>
        protected override void AttackCaller()
        {
            if (m_WalkingToBattlePoint)
                return;

            if (!BattlePointDisabled && HasAttackEntity && ((Troop)m_AttackEntity).m_WalkingToBattlePoint)
                return;


            base.AttackCaller();
        }

        /// <summary>
        /// Rolls a critical hit, then takes one of three paths. Melee troops, and any troop hitting
        /// a castle, apply the hit now or when a projectile lands. Other ranged troops burst around
        /// themselves.
        /// </summary>
        protected override void Attack()
        {
            if (IsAlive == false)
                return;

            AttackAnimation();

            // A critical hit multiplies strength by CritMultiplier; e.g. 10 with multiplier 2
            // gives 20. The crit flag reaches Damage on the immediate and area paths, but
            // projectile hits pass false.
            var critical = Extensions.Roll01(PlayData.CriticalChance);
            var attackStrength = PlayData.AttackStrength;

            if (critical)
                attackStrength *= PlayData.CritMultiplier;

            // Arcs thunder to up to ThunderPower entries of m_Enemies (this troop excluded),
            // always picking the one nearest this troop. Each entry is removed once hit, so none
            // is hit twice in a chain. The value passed falls by one per hop: power 3 gives 3, 2,
            // then 1.
            void ChainThunder(Entity start)
            {           
                if (PlayData.ThunderPower == 0)
                    return;

                var lastEntity = start;
                IsThundered = true;
                _thunderPower.Clear();

                var thunderedEntitys = new List<Entity>(m_Enemies);
                thunderedEntitys.Remove(this);

                for (int i = 0; i < PlayData.ThunderPower; i++)
                {
                    var entity = thunderedEntitys.GetNearest(this);

                    if (entity == null)
                        break;

                    ThunderEffect.Create(lastEntity.transform.position, entity.transform.position);
                    entity.Thunder(PlayData.ThunderPower - i);
                    Area?.AddDamage((PlayData.ThunderPower - i));
                    lastEntity = entity;
                    thunderedEntitys.Remove(lastEntity);
                }

                IsThundered = false;
            }

            // Freezes every living troop of the other side within FreezeRange, using the shared
            // m_PhysicsArray buffer. Only the first count entries are read, because entries past
            // the returned count are left over from earlier queries.
            void Freeze()
            {
                Troop troopi = null;
                var count = Physics2D.OverlapCircleNonAlloc(transform.position, PlayData.FreezeRange, m_PhysicsArray);

                for (int i = 0; i < count; i++)
                {
                    if (m_PhysicsArray[i].TryGetComponent(out troopi))
                    {
                        if (troopi.IsAlive == false)
                            continue;

                        if (!troopi.IsEnemy.Equals(IsEnemy))
                            troopi.Freeze(PlayData.FreezePower);
                    }
                }

                return;
            }

            // Visual for the area attack: the AtkCircle animation, scaled to the scriptable's
            // attack range.
            void ExplosionRange()
            {
                _attackCircle.transform.localScale = Vector3.one * Scriptable.AttackRange;
                _attackCircle.Play();
            }


            if (Scriptable.IsRanged == false || m_AttackEntity is Castle)
            {
                if (Scriptable.ProjectileBased)
                {
                    // The target is captured in a local so the landing callback hits the entity
                    // that was aimed at, even if m_AttackEntity changes during the flight. The
                    // callback does nothing if that target is null or dead by then.
                    var targetEntity = m_AttackEntity;

                    ProjectileEffect.Create(transform.position, targetEntity.transform.position, Scriptable.ProjectileSize, Scriptable.ProjDuration, Scriptable.MaxAltitude, Scriptable.AltitudeCurve, 
                        Scriptable.ProjSprite, EntityColor, () =>
                        {
                            if (targetEntity == null || !targetEntity.IsAlive) return;

                            ChainThunder(targetEntity);
                            Freeze();

                            // Life steal heals AttackStrength * LifeSteal, clamped to [0, MaxHP];
                            // e.g. strength 10 and steal 0.2 heal 2. This heal uses the strength
                            // before any critical multiplier.
                            CurrentHP = Mathf.Clamp(CurrentHP + (PlayData.AttackStrength * PlayData.LifeSteal), 0, PlayData.MaxHP);

                            targetEntity.Damage(attackStrength, Scriptable.ProjectileRange, PlayData.CombustionPower, this, false);
                            Area?.AddDamage(attackStrength);
                        });
                }
                else
                {
                    ChainThunder(m_AttackEntity);
                    Freeze();

                    // On the immediate path the heal uses attackStrength, which includes the
                    // critical multiplier when the roll succeeded.
                    CurrentHP = Mathf.Clamp(CurrentHP + (attackStrength * PlayData.LifeSteal), 0, PlayData.MaxHP);

                    m_AttackEntity.Damage(attackStrength, Scriptable.ProjectileRange, PlayData.CombustionPower, this, critical);
                    Area?.AddDamage(attackStrength);
                }

                return;
            }

            // Area path for ranged troops not hitting a castle. It freezes and heals, then damages
            // every living entity of the other side inside the radius, starting a thunder chain
            // from each.
            Freeze();

            CurrentHP = Mathf.Clamp(CurrentHP + (PlayData.AttackStrength * PlayData.LifeSteal), 0, PlayData.MaxHP);

            ExplosionRange();
            var rangeAttack = Scriptable.AttackRange;

            // The ally radius is scaled by TROOPS_AREA_DAMAGE_SIZE_BOOST; e.g. range 2 with boost
            // 1.5 covers radius 3.
            if (!IsEnemy)
                rangeAttack *= PolicyVariables.Instance.TROOPS_AREA_DAMAGE_SIZE_BOOST;

            var arr = ExplosionChecker.OverlapCollider(transform.position, rangeAttack);

            for (int i = 0; i < arr.Length; i++)
            { 
                if (arr[i].TryGetComponent(out Entity entity) == false)
                    continue;

                if (entity.IsAlive == false)
                    continue;

                if (!entity.IsEnemy.Equals(IsEnemy) && entity != this)
                {
                    ChainThunder(entity);
                    entity.Damage(attackStrength, 0, PlayData.CombustionPower, this, critical);
                    Area?.AddDamage(attackStrength);
                }
            }
        }

        /// <summary>
        /// Picks the targeting path. Nothing happens while going to the castle, when not alert,
        /// outside combat, or with no enemies known.
        /// </summary>
        protected override void SetAttackEntity()
        {
            if (m_GoingToCastle || Alert == false || CombatOn == false || m_Enemies.Count == 0)
                return;

            // The current battle point is left before any new choice, so the troop is released
            // from it even when the direct path is taken.
            AttackPoint?.Leave(this);
            AttackPoint = null;

            // The direct path is used when battle points are disabled, when the manager reports
            // none left for the opposing side, or when AlwaysAttackNearest is set.
            if (BattlePointDisabled == true || (IsEnemy && m_BattlePointManager.AlliesLeft == 0) || (!IsEnemy && m_BattlePointManager.EnemiesLeft == 0) || AlwaysAttackNearest)
            {
                SetAttackEntityWithoutBattlePoint();
                return;
            }

            if (m_WaitingBattlePointResponse)
                return;

            RequestAttackEntity();           
        }

        protected virtual void SetAttackEntityWithoutBattlePoint()
        {
            int opnentAliveCount = IsEnemy ? Wave.AlliesAlive : Wave.EnemiesAlive;

            if (IsEnemy == true)
            {
                if (opnentAliveCount == 0)
                {
                    CanAttack = false;
                    StopWalkDistance = 0.01f;
                    m_AttackEntity = null;
                }

                if (HasBeenDamage == false)
                {
                    CanAttack = false;
                    m_AttackEntity = null;
                }

                if (Wave.Allies.Any(entity => entity.Range == EntityRange.Melee))
                {
                    CanAttack = true;
                    AlreadyAttackedAnEntity = true;
                    m_AttackEntity = Wave.Allies.Where(entity => entity.Range == EntityRange.Melee).ToArray().GetNearest(this);
                }
            }

            if (IsEnemy == false)
            {
                if (Wave.Enemies.Any(entity => entity.Range == EntityRange.Melee))
                {
                    CanAttack = true;
                    AlreadyAttackedAnEntity = true;
                    m_AttackEntity = Wave.Enemies.Where(entity => entity.Range == EntityRange.Melee).ToArray().GetNearest(this);
                }
            }

            // m_AttackEntity ends as a random entry of m_Enemies, with CanAttack and
            // AlreadyAttackedAnEntity set.
            var entity = m_Enemies.GetRandom();

            AlreadyAttackedAnEntity = true;
            CanAttack = true;
            m_AttackEntity = entity;
        }

        /// <summary>
        /// The pending flag is set before the request is sent. If Request invokes the callback at
        /// once, the callback still clears it, and no second request goes out meanwhile.
        /// </summary>
        private void RequestAttackEntity()
        {
            m_WaitingBattlePointResponse = true;

            var request = new BattlePointRequest(this, BattlePointResponse);
            m_BattlePointManager.Request(request);
        }

        /// <summary>
        /// A null result leaves the troop without a target and unable to attack. Otherwise it walks
        /// to a random spot of the battle point and stops within half its attack range; e.g. range
        /// 4 stops at 2.
        /// </summary>
        protected virtual void BattlePointResponse(BattlePointResponse response)
        {
            m_WaitingBattlePointResponse = false;

            AttackPoint = response.Result;

            if (AttackPoint == null)
            {
                CanAttack = false;
                StopWalkDistance = 0;
                m_AttackEntity = null;
                return;
            }
            m_WalkingToBattlePoint = true;
            StopWalkDistance = Scriptable.AttackRange / 2;
            TargetPosition = AttackPoint.GetRandomPosition();

            // The target is chosen from the point's list for the opposing side, and melee units
            // there are preferred.
            var enemyTargetList = IsEnemy ? AttackPoint.Allies : AttackPoint.Enemies;

            if (IsEnemy)
            {
                if (AttackPoint.AllyHasMelee())
                {
                    CanAttack = true;
                    AlreadyAttackedAnEntity = true;
                    m_AttackEntity = AttackPoint.GetRandomAllyMelee();
                    return;
                }  
            }
            else
            {
                if (AlwaysAttackNearest)
                {
                    CanAttack = true;
                    AlreadyAttackedAnEntity = true;
                    m_AttackEntity = AttackPoint.Allies.GetRandom();
                    return;
                }

                if (AttackPoint.EnemyHasMelee())
                {
                    CanAttack = true;
                    AlreadyAttackedAnEntity = true;
                    m_AttackEntity = AttackPoint.GetRandomEnemyMelee();
                    return;
                }
            }

            // Fallback: a random entry of the opposing list. If the pick is null or dead, the
            // troop is left with no target and CanAttack keeps its previous value.
            var enemy = enemyTargetList.GetRandom();
            if (enemy == null || enemy.IsAlive == false)
            {
                m_AttackEntity = null;
                return;
            }

            AlreadyAttackedAnEntity = true;
            CanAttack = true;
            m_AttackEntity = enemy;
        }

        public override void Damage(float damage, float projectRange = 0, int combustionStacks = 0, Entity author = null, bool critical = false, bool castleDamage = false)
        {
            if (IsAlive == false)
                return;

            // Particles burst at most once per 0.1 s; e.g. hits at 1.00, 1.05 and 1.12 s burst at
            // 1.00 and 1.12.
            if (Time.time > m_LastBlood + 0.1f)
            {
                m_DamageParticles?.Play();
                m_LastBlood = Time.time;
            }

            if(author != null)
            {
                if((author?.IsEnemy ?? false) == true)
                {
                    var policy = PolicyVariables.Instance;

                    // Reflection applies only when the percentage is above 1, and the enemy author
                    // takes the excess: 1.5 on damage 10 returns 5. The reflected call passes no
                    // author, so it cannot be reflected again.
                    if (policy.ENEMY_SPIKE_DAMAGE_PERCENTAGE > 1)
                    {
                        var toRecieverDamage = (policy.ENEMY_SPIKE_DAMAGE_PERCENTAGE * damage) - damage;
                        author.Damage(toRecieverDamage);
                    }
                }
            }

            base.Damage(damage, projectRange, combustionStacks, author, critical);

            // Splash hits the other troops on this unit's own side within the passed range, using
            // this unit's own attack strength; the overlap buffer is returned to the pool afterwards.
            if (projectRange > 0)
            {
                var entityCollider = Game.OvelapCircle(transform.position, projectRange);

                for (int i = 0; i < entityCollider.Item2; i++)
                {
                    if (!entityCollider.Item1[i].TryGetComponent(out Troop troop))
                        continue;

                    if (troop == null)
                        continue;

                    if (troop.IsAlive == false)
                        continue;

                    if (troop.IsEnemy == IsEnemy && troop != this)
                        troop.Damage(PlayData.AttackStrength);
                }

                Core.Main.GArray.Return(entityCollider.Item1);
            }

            // Set after every hit that gets past the alive check, fatal ones included;
            // SetAttackEntityWithoutBattlePoint reads it.
            HasBeenDamage = true;
        }

        /// <summary>
        /// Detaches the damage particles so they outlive the troop, releases the battle point and
        /// plays a death sound. It then handles enemy respawn and kill counting, the melee lists,
        /// and skeleton spawns before the base death logic and the fade.
        /// </summary>
        protected override void OnDeath(int combustionStacks, float lastHitDamage)
        {
            if (m_DamageParticles != null)
                m_DamageParticles.transform.SetParent(null);

            AttackPoint?.Leave(this);

            // Integer Random.Range excludes its maximum, so the sound is Troop_Death_01 or
            // Troop_Death_02.
            if (Wave.Data.Running)
                Audio.Sfx($"Troop_Death_0{Random.Range(1, 3)}").SetPriority(AudioPriority.TROOP_ATTACK).ForcePlay();

            if (IsEnemy)
            {
                // The policy value is offset by 1; e.g. EMBALMING_CHANCE 1.25 gives about a 25%
                // chance to respawn as an ally.
                if (UnityEngine.Random.Range(0f, 1f) <= (PolicyVariables.Instance.EMBALMING_CHANCE - 1))
                    RespawnAsAlly();

                // The kill total is saved to disk on every enemy death.
                SaveSettings.Instance.TOTAL_ENEMIES_KILLED++;

                Save.Settings();
            }

            if (Range == EntityRange.Melee)
            {
                if (IsEnemy)
                {
                    Wave.EnemyMeleeTroops.Remove(this);
                }
                else
                {
                    Wave.PlayerMeleeTroops.Remove(this);
                }
            }

            // Allied troops spawn one skeleton for each skeleton-death area in their Area. Troops
            // listed in Area.Skeletons are left out.
            if (!IsEnemy &&Area.SkeletonDeathAreas().Length != 0 && !Area.Skeletons.Contains(this))
            {
                foreach (KingdomArea kingdomArea in Area.SkeletonDeathAreas())
                {
                    TroopSo skeleton = Game.GetTroop("Skeleton");
                    // The scriptable is cloned so the card level taken from the area applies to
                    // this skeleton only, not to the shared asset.
                    TroopSo copy = Object.Instantiate(skeleton);
                    copy.CardLevel = kingdomArea.Placed.CardLevel;
                    var troop = Object.Instantiate(skeleton.ObjectPrefab).GetComponent<Troop>();
                    troop.transform.position = Extensions.V2(transform.position).GetRandomPosition(0.6f);
                    troop.GetComponentInChildren<SpriteRenderer>().sprite = copy.GetSprite();
                    troop.IsEnemy = false;
                    troop.CardScriptable = copy;
                    troop.Area = Area;
                    troop.Type = Type;
                    troop.Range = Range;
                    troop.Dificulty = Dificulty;
                    troop.SpawnPosition = SpawnPosition;
                    troop.transform.eulerAngles = new Vector3(Camera.main.transform.eulerAngles.x, 0, 0);
                    troop.AlwaysAttackNearest = true;
                    troop.IndividualBoost.AddRange(new Boost[] { new(copy.GetLevelBoost()), PolicyVariables.Instance.WAR_HORNS_BOOST });
                    Area.AddTemporaryEntity(troop);
                    // WaveBegin runs at once, so the new troop turns on its collider and joins the
                    // battle in progress.
                    troop.WaveBegin(WaveType.Battle);
                    kingdomArea.Blink();
                }
            }
            if (m_DamageParticles != null)
            {
                // With the Destroy stop action, the detached particle system removes its own
                // GameObject when it finishes playing.
                var settings = m_DamageParticles.main;
                settings.stopAction = ParticleSystemStopAction.Destroy;
            }

            base.OnDeath(combustionStacks, lastHitDamage);

            DeathAnimation();
        }

        public override void WaveBegin(WaveType waveType)
        {
            base.WaveBegin(waveType);

            // The Animator runs only when Game.GetFPS reports more than 30.
            _animation.enabled = Game.GetFPS() > 30;

            m_Collider.enabled = true;

            // Every troop first heads for TargetBattlePoint with a 0.1 stop distance and snaps
            // onto it on arrival. Allies that are not alert then head for their spawn position
            // instead, with the snap flag still set.
            TargetPosition = TargetBattlePoint;
            m_TeleportToTargetWhenReached = true;
            StopWalkDistance = 0.1f;

            if (Alert == true || IsEnemy == true)
                return;

            TargetPosition = SpawnPosition;
        }

        protected override void WaveEnd()
        {
            // With the collider off, overlap queries such as Freeze and area attacks no longer
            // find this troop between waves.
            m_Collider.enabled = false;
            GoToSpawn();
            base.WaveEnd();
        }

        public void IsWalkingAnimation(bool value) =>
            _animation.SetBool("IsWalking",value);

        public void AttackAnimation()
        {
            _animation.SetTrigger("Attack");
        }

        public void DeathAnimation()
        {
            Routine.Play("Damage", DeathAnimationEnumerator(), this);
        }

        /// <summary>
        /// Fades the troop out over 0.5 s of real time. Afterwards it destroys the GameObject,
        /// unless the object was already destroyed or PlayData.ExplosionPower is above zero.
        /// </summary>
        IEnumerator DeathAnimationEnumerator()
        {
            LogToFile("Death animation");
            foreach (var i in new ProgressRealtime(0.5f))
            {
                SetFade(Mathf.Lerp(1, 0, i));
                yield return null;
            }

            // Unity's overloaded == reports a destroyed object as null, so a troop destroyed
            // during the fade ends the routine here.
            if (this == null)
                yield break;

            if (gameObject == null)
                yield break;

            if (PlayData.ExplosionPower > 0)
                yield break;

            Destroy(gameObject);
        }

        /// <summary>
        /// Enemies keep the base stats, while allies get the policy boosts multiplied in; e.g.
        /// strength 10 with TROOPS_STRENGTH_BOOST 1.2 becomes 12.
        /// </summary>
        protected override EntityData GetPlayData()
        {
            var data = base.GetPlayData();

            if (IsEnemy)
                return data;

            // Projectile troops also scale StopWalkDistance here, and this happens on every call.
            if (Scriptable.ProjectileBased)
                StopWalkDistance *= PolicyVariables.Instance.RANGED_TROOPS_RANGE_BOOST;

            data.AttackStrength *= PolicyVariables.Instance.TROOPS_STRENGTH_BOOST;
            data.WalkSpeed *= PolicyVariables.Instance.TROOPS_MOVE_SPEED_BOOST;
            data.MaxHP *= PolicyVariables.Instance.TROOPS_MAX_HP_BOOST;
            data.CriticalChance *= PolicyVariables.Instance.TRROPS_CRITICAL_CHANCE_BOOST; 
            return data;
        }

        /// <summary>
        /// Applies the same ally max-HP boost as GetPlayData; enemies keep the base value.
        /// </summary>
        public override float GetMaxHP()
            => base.GetMaxHP() * (IsEnemy ? 1f : PolicyVariables.Instance.TROOPS_MAX_HP_BOOST);

        public override float GetAttackStrength()
            => base.GetAttackStrength() * (IsEnemy ? 1f : PolicyVariables.Instance.TROOPS_STRENGTH_BOOST);

        public override bool ShowCardDescription() => false;

        protected void UpdateWalkState(bool state)
        {
            m_LastWalkAnimState = state;

            IsWalkingAnimation(state);
        }

        /// <summary>
        /// Spawns a level-1 allied copy of this enemy at its position. The copy gets its own cloned
        /// scriptable tied to a KingdomArea found in the scene, plus level and war-horn boosts. It
        /// joins the current battle at once. Allies calling this get nothing.
        /// </summary>
        public void RespawnAsAlly()
        {
            if (!IsEnemy)
                return;

            Audio.Sfx("Attack_KingOfBlood").SetNickname("KingOfBloodAttack").SetPriority(AudioPriority.BUILDING_EFFECT_OR_ATTACK).ForcePlay();

            var copy = Object.Instantiate(CardScriptable as TroopSo);
            copy.SetArea(Object.FindObjectOfType<KingdomArea>());
            copy.CardLevel = 1;
            var troop = Object.Instantiate(copy.ObjectPrefab).GetComponent<Troop>();
            troop.transform.position = transform.position;
            troop.GetComponentInChildren<SpriteRenderer>().sprite = copy.GetSprite();
            troop.IsEnemy = false;
            troop.CardScriptable = copy;
            troop.Area = Area;
            troop.Type = Type;
            troop.Range = Range;
            troop.Dificulty = Dificulty;
            troop.SpawnPosition = SpawnPosition;
            troop.transform.eulerAngles = new Vector3(Camera.main.transform.eulerAngles.x, 0, 0);
            troop.IndividualBoost.AddRange(new Boost[] { copy.GetLevelBoost(), PolicyVariables.Instance.WAR_HORNS_BOOST });
            Area.AddTemporaryEntity(troop);
            troop.WaveBegin(WaveType.Battle);
        }
    }
}
