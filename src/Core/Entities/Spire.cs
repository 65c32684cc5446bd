/*
 * A healing tower that holds three rays per card level, each tied to a damaged ally, and heals
 * them continuously instead of attacking. During combat, Update first re-picks the ally for each
 * slot in SetHealAlly, then draws that slot's ray and heals in Heal. The
 * Troop.IsBeingHealedBySpire flag lets allies already being healed be chosen only as a fallback.
 * Rays are taken from and returned to ThunderEffect's constant pool. At wave end, held rays are
 * returned and the tower's bobbing position is reset.
 */
using UnityEngine;

namespace Core.Entities
{
    public class Spire : Building
    {


        private Vector3 m_StartPosition;
        [Space]
        [SerializeField] private int m_SubdivisionCount = 30;
        [SerializeField] private float m_Amplitude = 1f;

        /// <summary>
        /// An integer from 1 to 99 used as a time phase, so spires do not bob in step.
        /// </summary>
        private float m_randomPositionSeed;
        
        private Troop[] m_Targets;
        private LineRenderer[] m_Rays;
        
        [SerializeField] private Vector2 m_Offset;
        
        protected override void Awake()
        {
            base.Awake();
            
            m_randomPositionSeed = Random.Range(1, 100);
        }

        public override void WaveBegin(WaveType waveType)
        {
            base.WaveBegin(waveType);

            // Captured at wave start; both the bobbing and the reset are relative to this point.
            m_StartPosition = transform.position;
            
            // Example: card level 2 gives 6 slots.
            var size = Area.Placed.CardLevel * 3;
            m_Targets = new Troop[size];
            m_Rays = new LineRenderer[size];
        }

        protected override void WaveEnd()
        {
            // Rays are returned to the pool, but the array entries are not cleared here.
            foreach (var ray in m_Rays)
                if (ray != null)
                    ThunderEffect.ReturnConstant(ray);
            
            transform.position = m_StartPosition;
            
            base.WaveEnd();
        }

        protected override void Update()
        {
            base.Update();

            if (!CombatOn)
                return;

            if (!Wave.Data.Running)
                return;
            
            // If any slot healed this frame, the tower bobs; otherwise it eases back to its start
            // position.
            var anyRaySpawned = false;
            for (var i = 0; i < m_Targets.Length; i++)
            {
                SetHealAlly(i);
                
                var raySpawned = Heal(i);
                anyRaySpawned |= raySpawned;
            }

            if (!anyRaySpawned)
            {
                transform.position = Vector3.Lerp(transform.position, m_StartPosition, Time.deltaTime * 10f);
                return;
            }

            // Bob of ±0.03 along a sine of twice the time, giving a period of about 3.14 s.
            transform.position = Vector3.Lerp(
                transform.position,
                m_StartPosition + (Vector3.up * (Mathf.Sin((Time.time + m_randomPositionSeed) * 2f) * .03f)),
                Time.deltaTime * 10f
            );
        }

        protected override void Attack()
        {
        }

        private bool Heal(int index)
        {
            var target = m_Targets[index];
            var raySpawned = m_Rays[index];
            
            if (target == null)
            {
                // Before the ray goes back to the pool, its alpha is restored to 1 and it is cut
                // back to 2 points, so the next user gets that state.
                if (raySpawned != null)
                {
                    var inactiveColor = raySpawned.material.GetColor("_Tint");
                    raySpawned.material.SetColor("_Tint", inactiveColor.SetAlpha(1f));
                    
                    raySpawned.positionCount = 2;
                    
                    ThunderEffect.ReturnConstant(raySpawned);
                    m_Rays[index] = null;
                }
                
                return false;
            }

            if (raySpawned == null)
            {
                m_Rays[index] = ThunderEffect.CreateConstant();

                raySpawned = m_Rays[index];
                // With the default subdivision count, a new ray has 32 points.
                raySpawned.positionCount = m_SubdivisionCount + 2;
                
                var activeColor = raySpawned.material.GetColor("_Tint");
                raySpawned.material.SetColor("_Tint", activeColor.SetAlpha(.3f));
            }

            var fromPosition = transform.localToWorldMatrix.MultiplyPoint(m_Offset);
            var toPosition = target.transform.position;
            
            // Progress is i/count and never reaches 1, so the two ends are overwritten afterwards
            // with exact positions; the inner points get a vertical sine wobble of m_Amplitude.
            for (var i = 0; i < raySpawned.positionCount; i++)
            {
                var progress = (float)i / raySpawned.positionCount;
               
                var easeValue = (Mathf.Sin((Time.time + i * 2) * 5f) * m_Amplitude) * 1f;
                
                var position = Vector3.Lerp(fromPosition, toPosition, progress) + (Vector3.up * easeValue);
                
                raySpawned.SetPosition(i, position);
            }
            
            raySpawned.SetPosition(0, fromPosition);
            raySpawned.SetPosition(raySpawned.positionCount - 1, toPosition);
            
            var strength = EntityData.AttackStrength;
            var frequency = EntityData.AttackDelay;
            // Heal per frame is strength × dt / delay, so one delay period heals the full
            // strength; for example, strength 10 and delay 2 give 5 HP per second.
            var heal = strength * Time.deltaTime / frequency;
            
            target.Heal(heal);
            // Healing is counted into the area's damage total.
            Area.AddDamage(heal);

            return true;
        }

        private void SetHealAlly(int index)
        {
            // With no allies, the slots keep their current targets.
            if (m_Allies.Count == 0)
                return;
            
            var troop = m_Targets[index];
            // A living target is kept until it is within 0.2 of max HP; then its flag is cleared
            // and a new search runs.
            if (troop != null && troop.IsAlive)
            {
                if (troop.CurrentHP < troop.EntityData.MaxHP - .2f)
                    return;

                troop.IsBeingHealedBySpire = false;
            }

            Entity target = null;
            Entity desperateTarget = null;
            
            foreach (var entity in m_Allies)
            {
                if (entity == null)
                    continue;
                
                if (!entity.IsAlive)
                    continue;
                
                // The minimum is the ratio of the best unflagged pick so far, starting at 1, so
                // target ends as the lowest-ratio unflagged ally; desperateTarget is the last
                // flagged ally found below that running minimum.
                var minimum = 1f;
                var currentRatio = entity.CurrentHP / entity.EntityData.MaxHP;

                if (target != null)
                    minimum = target.CurrentHP / target.EntityData.MaxHP;
                
                if (currentRatio < minimum)
                {
                    var troopEntity = entity as Troop;
                    
                    if (troopEntity.IsBeingHealedBySpire)
                        desperateTarget = entity;
                    else
                        target = entity;
                }
            }

            // Allies already at full HP are dropped from both picks.
            if (target != null && target.CurrentHP == target.EntityData.MaxHP)
                target = null;

            if (desperateTarget != null && desperateTarget.CurrentHP == desperateTarget.EntityData.MaxHP)
                desperateTarget = null;
            
            // An ally already being healed is used only when no unflagged candidate remains.
            if (target == null)
                target = desperateTarget;

            m_Targets[index] = target as Troop;

            if (target != null)
                m_Targets[index].IsBeingHealedBySpire = true;
        }

        private void OnDrawGizmos()
        {
            Gizmosf.DrawCircle(
                m_Offset.AsWorld(transform),
                transform.forward,
                .1f,
                Color.yellow.SetAlpha(.1f),
                Color.yellow
            );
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
