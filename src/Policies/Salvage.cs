/*
 * Applying multiplies the shared pit coin multiplier by an inspector integer, 3 by default, so
 * applying it twice multiplies it by 9.
 */
using UnityEngine;

namespace Policies
{
	public class Salvage : Policy
	{
		[SerializeField]
		private int m_PitMultiplier = 3;

		public override void Apply()
		{
			PolicyVariables.Instance.PIT_COINS_MULTIPLIER *= m_PitMultiplier;
		}

		public override string DevsDescription()
		{
			return "Aumenta a quantidade de moedas que o poço retorna em {Pit Multiplier}%.";
		}
	}
}
