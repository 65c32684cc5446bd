/*
 * Building that shakes before each shot, then lobs a projectile from a local spawn offset to a
 * point just ahead of its target. Every live enemy around the impact takes damage. Each Upgrade
 * call adds 2 to the damage of every shot and to the reported attack strength.
 */
using System;

namespace Core.Entities
{
	using UnityEngine;

	public class Mangler : Building
	{
		private int      m_StrengthPower;
		private Animator m_Animator;

		[Space]
		[SerializeField] private float   m_ShakeDuration  = 0.5f;
		[SerializeField] private float   m_ShakeIntensity = 0.5f;
		
		[Space]
		[SerializeField]
		public Vector2   m_SpawnOffset;

		protected override void Awake()
		{
			base.Awake();
			this.m_Animator = this.GetComponent<Animator>();
		}

		protected override void Attack()
		{
			// The shot runs only after the shake finishes, so the target is checked again here in
			// case it died or was cleared meanwhile.
			Action shoot = () =>
			               {
				               if(m_AttackEntity == null) return;
				               if(!m_AttackEntity.IsAlive) return;
				               m_Animator.Play("Shoot");
				               Core.Audio.Sfx("Attack_Mangler")
				                         .SetPriority(AudioPriority.TROOP_ATTACK)
				                         .ForcePlay();
				               Vector2 targ = m_AttackEntity.transform.position;
				               // Aims one unit past the target toward its TargetPosition. With no
				               // TargetPosition the direction is a zero vector and the shot lands
				               // on the target itself.
				               Vector2 targetOffset = (m_AttackEntity as Troop).TargetPosition ?? targ;
				               Vector2 direction = (targetOffset - targ).normalized;
				               targ = direction + targ;
			                   ProjectileEffect.Create(this.m_SpawnOffset.AsWorld(this.transform), targ, 
			                                       Scriptable.ProjectileSize, Scriptable.ProjDuration, 
			                                       Scriptable.MaxAltitude, Scriptable.AltitudeCurve, Scriptable.ProjSprite, Color.white, () =>
			                                       {
				                                       for (int i = 0; i < m_Enemies.Count; i++)
				                                       {
					                                       if(m_Enemies[i] == null) continue;
					                                       if(!m_Enemies[i].IsAlive) continue;
					                                       if((m_Enemies[i].transform.position.V2() - targ).magnitude > Scriptable.ProjectileRange) continue;

					                                       // Splash damage includes the upgrade strength, and
					                                       // enemies farther than ProjectileRange from the
					                                       // impact point are skipped.
					                                       m_Enemies[i].Damage(PlayData.AttackStrength + this.m_StrengthPower, 0, 0);
					                                       Area.AddDamage(PlayData.AttackStrength + this.m_StrengthPower);
				                                       }
				                                       
				                                       CombustionEffect.Create(targ, Scriptable.ProjectileRange);
				                                       Core.Audio.Sfx("Mangler_Connect")
				                                                 .SetPriority(AudioPriority.TROOP_ATTACK)
				                                                 .ForcePlay();
			                                       });
			               };
			Shake.Position(transform, m_ShakeDuration, m_ShakeIntensity, shoot);
		}

		private void OnDrawGizmosSelected()
		{
			// Marks the world position of m_SpawnOffset in the editor so the launch point can be
			// placed.
			Gizmosf.DrawCircle(this.m_SpawnOffset.AsWorld(this.transform), this.transform.forward, 0.1f,
			                   Color.yellow.SetAlpha(0.1f), Color.yellow);
		}

		/// <summary>
		/// Each call adds 2, so three upgrades raise every hit by 6.
		/// </summary>
		public void Upgrade() { this.m_StrengthPower += 2; }

		public override float GetAttackStrength() { return base.GetAttackStrength() + this.m_StrengthPower; }

		public override bool ShowAttack() => true;

		public override bool ShowAttackSpeed() => true;
	}
}
