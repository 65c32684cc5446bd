/*
 * Applying replaces the shared war horns boost with a new Boost built from the current one and
 * this policy's inspector Boost, whose first three values default to 1.5.
 */
using Core;
using UnityEngine;

namespace Policies
{
	public class WarHorns : Policy
	{
		[SerializeField] Boost m_WarHornsBoost = new Boost(1.5f, 1.5f, 1.5f, 1, 1, 1, 1, 0, 0, 0, 1f, 1f, 0, 0);

		public override void Apply()
		{
			PolicyVariables.Instance.WAR_HORNS_BOOST = new Boost(PolicyVariables.Instance.WAR_HORNS_BOOST, m_WarHornsBoost);
		}

		public override string DevsDescription()
		{
			return "Unidades invocadas recebem boost adicional.";
		}
	}
}
