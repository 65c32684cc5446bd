/*
 * Applying multiplies the shared tower attack speed boost by an inspector factor, 0.8 by default,
 * compounding each time it is applied.
 */
using UnityEngine;

namespace Policies
{
	public class Swiftfire : Policy
	{
		[SerializeField]
		private float m_ASpeedBoost = 0.8f;

		public override void Apply()
		{
			PolicyVariables.Instance.TOWERS_ATTACK_SPEED_BOOST *= m_ASpeedBoost;
		}

		public override string DevsDescription()
		{
			return "Aumenta em 20% a velocidade de ataque de suas torres";
		}
	}
}
