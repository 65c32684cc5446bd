using System;
using Core;

namespace Policies
{
	/// <summary>
	/// The run's values the chosen policies change and the troops, buildings, pit and shop read.
	/// Multipliers start at 1 and flags off; a new run sets a fresh Instance.
	/// </summary>
	[Serializable]
	public class PolicyVariables
	{
		public static PolicyVariables Instance { get; set; } = new PolicyVariables();

		public float TROOPS_MAX_HP_BOOST = 1f;
		public float TROOPS_STRENGTH_BOOST = 1f;
		public float TROOPS_MOVE_SPEED_BOOST = 1f;
		public float TRROPS_CRITICAL_CHANCE_BOOST = 1f;
		public float TROOPS_AREA_DAMAGE_SIZE_BOOST = 1f;
		public float RANGED_TROOPS_RANGE_BOOST = 1f;
		public float TOWERS_ATTACK_SPEED_BOOST = 1f;
		/// <summary>
		/// Share of a hit sent back to the enemy attacker, plus 1.
		/// </summary>
		public float ENEMY_SPIKE_DAMAGE_PERCENTAGE = 1f;
		/// <summary>
		/// Chance of a dead enemy rising as an ally, plus 1.
		/// </summary>
		public float EMBALMING_CHANCE = 1f;
		public float SHOP_CARD_COST_MULTIPLIER = 1f;
		public int PIT_COINS_MULTIPLIER = 1;
		public int MAX_IMPS_MULTIPLY;
		public int BUILDINGS_EFFECT_INCREMENTER;

		public bool RANDOM_AUTO_THUNDERS;
		public bool MARKETPLACE_ENABLED;
		public bool DEMOLITION_CREW_ENABLED;
		public bool POWERFUL_WEAK_MAGES;

		public Boost WAR_HORNS_BOOST = Boost.CreateDefault();
	}
}
