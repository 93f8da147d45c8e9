using UnityEngine;

/// <summary>
/// Shows the rarity icon "icon_rarity_NNN", the number padded to three digits, so rarity 5 gives
/// icon_rarity_005.
/// </summary>
public class S104_UIRarity : MonoBehaviour
{
		[SerializeField]
		public UISprite 				_background;		// 背景のスプライト
		[SerializeField]
		public UISprite 				_string;				// 表示対象のスプライト
		[SerializeField]
		private Rarity					_rarity;

		public Rarity rarity
		{
				set
				{
						_rarity = value;
						if (_string != null)
						{
								string spriteName = string.Format("icon_rarity_{0:D3}", (int)_rarity);
								TDGameObjectUtility.ChangeSpriteName(_string, spriteName);
						}
				}
				get
				{
						return _rarity;
				}
		}

		/// <summary>
		/// Reapplies each frame so inspector changes also show.
		/// </summary>
		private void Update()
		{
				if (_string != null)
				{
						string spriteName = string.Format("icon_rarity_{0:D3}", (int)_rarity);
						TDGameObjectUtility.ChangeSpriteName(_string, spriteName);
				}
		}
}
