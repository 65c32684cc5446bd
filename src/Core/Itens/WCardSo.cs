/*
 * Card asset for wave cards: spawning and regeneration do nothing, and placing one only logs the
 * position and leaves a circle marker there.
 */
using System.Collections.Generic;
using Core.Kingdoms;
using CoreLib;
using UnityEngine;

namespace Core.Itens
{
	[CreateAssetMenu(menuName = "Cards/Wave")]
	public class WCardSo : CardSo
	{
		public override void Instantiate(Vector3 pos, KingdomArea area, Transform parent = null)
		{ }

		public override void Instantiate(RVector2 spawnArea, KingdomArea area, Transform parent = null)
		{ }

		public override void Regen(int count, KingdomArea area, RVector2 spawnArea)
		{ }

		public override void First(Vector2 position)
		{
			Debug.Log($"Placed {name} on {position}");

			// The marker is a new object with the Circle sprite loaded from Resources, drawn on
			// the User Interface sorting layer.
			GameObject wCardPlaceHolder = new GameObject("Wave Card");

			SpriteRenderer sr = wCardPlaceHolder.AddComponent<SpriteRenderer>();
			sr.sprite = Resources.Load<Sprite>("Circle");
			sr.sortingLayerName = "User Interface";
			wCardPlaceHolder.transform.position = position;
		}

		protected override List<CardEffect> GetWaveStartEffects() => new();
		protected override List<CardEffect> GetWaveEndEffects() => new();
	}
}
