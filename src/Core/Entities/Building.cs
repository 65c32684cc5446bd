/*
 * Base for buildings whose projectile attacks hit an area. A random enemy is picked as the target,
 * and a projectile flies to where that enemy stood. When it lands, every live enemy near that
 * point takes damage. A policy factor scales both the tower attack delay and the reported speed,
 * and the HP, attack, speed and count displays are off.
 */
using Policies;

namespace Core.Entities
{
	using UnityEngine;

	public class Building : Entity
	{
		protected override void Attack()
		{
			if (!this.Scriptable.ProjectileBased)
			{
				return;
			}

			// The landing point is fixed at firing time, so enemies are judged against where the
			// target stood then, not where it is when the projectile lands.
			Vector2 targ = m_AttackEntity.transform.position;
			
			ProjectileEffect.Create(transform.position, m_AttackEntity.transform.position, 
			                        Scriptable.ProjectileSize, Scriptable.ProjDuration, 
			                        Scriptable.MaxAltitude, Scriptable.AltitudeCurve, Scriptable.ProjSprite, Color.white, () =>
			                        {
				                        for (int i = 0; i < m_Enemies.Count; i++)
				                        {
					                        if(m_Enemies[i] == null) continue;
					                        if(!m_Enemies[i].IsAlive) continue;
					                        if((m_Enemies[i].transform.position.V2() - targ).magnitude > Scriptable.ProjectileRange) continue;
					                        
					                        m_Enemies[i].Damage(PlayData.AttackStrength, 0, 0);
					                        Area.AddDamage(PlayData.AttackStrength);
				                        }
			                        });
		}

		protected override void SetAttackEntity()
		{
			int index = GetRandom();

			// A negative index from GetRandom means there is no enemy to pick, so the target is
			// cleared.
			if (index < 0)
			{
				m_AttackEntity = null;
				return;
			}
			m_AttackEntity = m_Enemies[index];
		}

		protected override EntityData GetPlayData()
		{
			EntityData data = base.GetPlayData();
			data.AttackDelay *= PolicyVariables.Instance.TOWERS_ATTACK_SPEED_BOOST;
			return data;
		}

		public override float GetAttackSpeed()
		{
			// Base speed 2 with a factor of 0.5 reports 4.
			return base.GetAttackSpeed() / PolicyVariables.Instance.TOWERS_ATTACK_SPEED_BOOST;
		}
		
		public override bool ShowHP() => false;

		public override bool ShowAttack() => false;
		public override bool ShowAttackSpeed() => false;
		public override bool ShowEntityCount() => false;
	}
}
