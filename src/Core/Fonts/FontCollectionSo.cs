/*
 * Asset pairing a TextMeshPro font with a TextCore font asset, exposed read-only to text of either
 * kind.
 */
using TMPro;
using UnityEngine.TextCore.Text;

namespace Core.Fonts
{
	using UnityEngine;

	[CreateAssetMenu(menuName = "Core/Font/Font Pack")]
	public class FontCollectionSo : ScriptableObject
	{
		[Space]
		[SerializeField]
		private TMP_FontAsset tmpFont;
		[SerializeField]
		private FontAsset unityFont;

		public TMP_FontAsset TextMeshFont => this.tmpFont;

		public FontAsset UnityFont => this.unityFont;
	}
}
