/*
 * Applying multiplies the shared troop max-HP boost by an inspector factor, 2 by default, so two
 * applications give 4x.
 */
using UnityEngine;

namespace Policies
{
	public class Resilience : Policy
	{
		[SerializeField]
		private float m_MaxHPBoost = 2;

		public override void Apply()
		{
			PolicyVariables.Instance.TROOPS_MAX_HP_BOOST *= m_MaxHPBoost;
		}

		public override string DevsDescription()
		{
			return "Dobra o HP Máximo de todas as tropas ativas nesse momento";
		}
	}
}
