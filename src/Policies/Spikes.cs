/*
 * Applying scales the shared enemy spike damage percentage by an inspector factor, 1.25 by
 * default, compounding with any earlier application.
 */
using UnityEngine;

namespace Policies
{
	public class Spikes : Policy
	{
		[SerializeField]
		private float m_DamagePercentage = 1.25f;

		public override void Apply()
		{
			PolicyVariables.Instance.ENEMY_SPIKE_DAMAGE_PERCENTAGE *= m_DamagePercentage;
		}

		public override string DevsDescription()
		{
			return "Unidades retornam ao inimigo {Damage Percentage}% do dano recebido.";
		}
	}
}
