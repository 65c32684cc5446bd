using Core;
using I2.Loc;
using UnityEngine;

namespace Policies
{
	/// <summary>
	/// A policy card: shown like a card, applied once when chosen. Its assets live in
	/// Resources/Policies.
	/// </summary>
	public abstract class Policy : UnityEngine.ScriptableObject
	{
		[SerializeField] private Sprite m_ItemSprite;
		[SerializeField] private string m_ItemName;
		[SerializeField] private string m_ItemDescription;

		/// <summary>
		/// The king whose castle offers it; No_King policies are open to every king.
		/// </summary>
		public CardOwnership Owner;
		/// <summary>
		/// A repeatable policy can be offered again after it was chosen.
		/// </summary>
		public bool Repeatable;

		public Sprite ItemSprite => m_ItemSprite;
		public string ItemName => LocalizationManager.GetTermTranslation(m_ItemName);
		public string ItemDescription => LocalizationManager.GetTermTranslation(m_ItemDescription);

		public abstract void Apply();

		public abstract string DevsDescription();

		public static Policy[] GetAll() => Resources.LoadAll<Policy>("Policies");
	}
}
