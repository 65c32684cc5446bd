/*
 * Building that summons demon troops at each wave instead of attacking, and makes them stronger as
 * allies die. The wave-begin and entity-death hooks set in Awake only raise a request flag or
 * append a boost. Once the wave runs with combat on, Update turns the flag into CardLevel spawns.
 * Each demon carries every collected boost, and the HP, attack and speed reports describe the
 * demon, not the altar.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Itens;
using Policies;
using CoreLib;
using UnityEngine;

namespace Core.Entities
{
	public class DemonsAltar : Building
	{
		/// <summary>
		/// Set by OnWaveBegin and cleared by Update before spawning, so each wave spawns one batch
		/// once combat is on.
		/// </summary>
		private bool m_RequestEntities;
		
		[SerializeField, Range(0.001f, 2)]
		private float m_BoostPerAlly = 1;
		
		[SerializeField]
		private TroopSo                m_Demon;

		[SerializeField]
		private List<Boost> m_EntityBoosts;
		protected override void Awake()
		{
			base.Awake();
			Core.Wave.Begin += this.OnWaveBegin;
			Core.Wave.OnEntityDeath += this.OnEntityDeath;
			// This replaces any serialized contents. Boosts then pile up for the altar's lifetime,
			// because this class only ever adds to the list.
			m_EntityBoosts = new List<Boost>();
		}

		private void OnDestroy()
		{
			Core.Wave.Begin -= this.OnWaveBegin;
			Core.Wave.OnEntityDeath -= this.OnEntityDeath;
		}

		private void Update()
		{
			if (!Core.Wave.Data.Running)
			{
				return;
			}

			if (!Core.Wave.Data.CombatOn)
			{
				return;
			}

			if (!this.m_RequestEntities)
			{
				return;
			}

			m_RequestEntities = false;

			for (int i = 0; i < this.Area.Placed.CardLevel; i++)
			{
				this.SpawnDemon();
			}
		}

		private void OnEntityDeath(bool isEnemy)
		{
			if (isEnemy)
			{
				return;
			}

			if (!Core.Wave.Data.Running)
			{
				return;
			}
			
			// Each allied death during a running wave adds one boost. Following the argument order
			// used in TroopSo, HP, attack strength, attack delay and crit chance take
			// m_BoostPerAlly.
			this.m_EntityBoosts.Add(new Boost(m_BoostPerAlly, m_BoostPerAlly, m_BoostPerAlly,
			                                  1, 1, 1,
			                                  m_BoostPerAlly,
			                                  0, 0, 0,
			                                  1f, 1, 0, 0));
		}

		private void OnWaveBegin(WaveType waveType)
		{
			this.m_RequestEntities = true;
		}

		private void SpawnDemon()
		{
			Core.Audio.Sfx("Attack_KingOfBlood")
			          .SetNickname("KingOfBloodAttack")
			          .SetPriority(AudioPriority.BUILDING_EFFECT_OR_ATTACK)
			          .ForcePlay();

			// Cloning the asset lets CardLevel be set for this demon without changing the shared
			// m_Demon asset.
			TroopSo scriptable = Instantiate(m_Demon);
			scriptable.CardLevel = this.Area.Placed.CardLevel;
			Troop troop = Instantiate(this.m_Demon.ObjectPrefab).GetComponent<Troop>();
			Vector3 randomPosition = Grid.GetRandomPosition();
			if (m_Allies.Count > 0)
			{
				randomPosition = m_Allies[0].transform.position;

				// Averaging in sequence weights later allies more: for allies A, B and C the
				// result is A/4 + B/4 + C/2.
				for (int i = 1; i < Mathf.Min(m_Allies.Count, Random.Range(3, m_Allies.Count)); i++)
				{
					Entity ally = m_Allies[i];
					randomPosition = (randomPosition + ally.transform.position) / 2f;
				}
			}

			troop.transform.position = randomPosition;
			
			int count = 10;

			// The bolt starts at the demon's x and just above the top of the view, then runs
			// through 11 jittered points down to the spawn point.
			Vector2 start = Vector2.Scale(randomPosition, new Vector2(1, 0)) + Vector2.Scale(Camera.main.ViewportToWorldPoint(new Vector3(0,1.1f,0)), new Vector2(0, 1));
			Vector2 prevPoint = start;
			
			for (int i = 0; i <= count; i++)
			{
				Vector2 point = Vector2.Lerp(start, randomPosition, (float)i / count) + new Vector2(Random.Range(-0.1f, 0.1f), 0);
				ThunderEffect.CreateRed(prevPoint, point);
				prevPoint = point;
			}
			
			troop.GetComponentInChildren<SpriteRenderer>().sprite = scriptable.GetSprite();
			troop.IsEnemy = false;

			troop.CardScriptable = scriptable;
			troop.Area = this.Area;
			troop.Type = this.Type;
			troop.Range = this.Range;
			troop.Dificulty = this.Dificulty;
			troop.SpawnPosition = this.SpawnPosition;
			troop.transform.eulerAngles = new Vector3(Camera.main.transform.eulerAngles.x, 0, 0);
			troop.AlwaysAttackNearest = true;
			troop.IndividualBoost.AddRange(new[] { new Boost(m_EntityBoosts.ToArray()), PolicyVariables.Instance.WAR_HORNS_BOOST });
			// Scale grows with stacked boosts: 50 boosts give 0.8 + 0.05 = 0.85 times the prefab
			// scale.
			troop.transform.localScale = troop.transform.localScale * (0.8f + m_EntityBoosts.Count * 0.001f);
			Area.AddTemporaryEntity(troop);
			troop.WaveBegin(WaveType.Battle);
		}

		public override float GetMaxHP()
		{
			Boost boost = new Boost(this.m_EntityBoosts.Append(GetWaveBoosts()).ToArray());
			return this.m_Demon.Configuration.MaxHP * boost.HPBoost;
		}

		public override float GetAttackSpeed()
		{
			Boost boost = new Boost(this.m_EntityBoosts.Append(GetWaveBoosts()).ToArray());
			Debug.Log(boost);
			// A delay of 2 with a combined delay factor of 0.5 gives 1 attack per second.
			return 1 / (this.m_Demon.Configuration.AttackDelay * boost.AttackDelayBoost);
		}

		public override float GetAttackStrength()
		{
			Boost boost = new Boost(this.m_EntityBoosts.Append(GetWaveBoosts()).ToArray());
			return this.m_Demon.Configuration.AttackStrength * boost.AttackStrengthBoost;
		}

		public override bool ShowHP() => true;

		public override bool ShowAttack() => true;
		public override bool ShowAttackSpeed() => true;
	}
}
