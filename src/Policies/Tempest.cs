/*
 * Applying switches on the shared random automatic thunder flag; because it sets a plain true,
 * applying it again changes nothing further.
 */
using Core;

namespace Policies
{
	public class Tempest : Policy
	{
		public override void Apply()
		{
			PolicyVariables.Instance.RANDOM_AUTO_THUNDERS = true;
		}

		public override string DevsDescription()
		{
			return "Raios caem com 2 vezes mais frequencia, mas atiram automaticamente e em inimigos aleatórios. (o ataque do mouse para de funcionar nesse caso)";
		}
	}
}
