/*
 * Applying the policy fills every kingdom area whose Placed is null with the "Soldier" entity
 * card; DevsDescription returns a fixed description text.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Core;
using Core.Kingdoms;

namespace Policies
{
	public class Reinforce : Policy
	{
		public override void Apply()
		{
			IEnumerable<KingdomArea> emptyAreas = FindObjectsOfType<KingdomArea>().Where(area => area.Placed == null);

			foreach(var area in emptyAreas)
				area.SetCard(Game.Entities["Soldier"], false);
		}

		public override string DevsDescription()
		{
			return "Todos seus quadrantes vazios são preenchidos por tropas de 9 soldados nivel 1";
		}
	}
}
