/*
 * Shows an attribute icon through a dirty flag. The setter marks the component dirty only when the
 * value actually changes, and Update rebuilds the sprite once and clears the flag. Fire, water and
 * wind map to att_fire, att_water and att_wind; any other attribute hides the sprite.
 */
using UnityEngine;

public class S104_UIAttributeType : MonoBehaviour
{
		[SerializeField]
		public UISprite 					_sprite;					// 表示対象のスプライト
		[SerializeField]
		private Attribute					_attribute;

		/// <summary>
		/// Starts true so the serialized value is drawn on the first Update.
		/// </summary>
		private bool						_isDirty = true;

		public Attribute attribute
		{
				set
				{
						if (_attribute != value)
						{
								_attribute = value;
								_isDirty = true;
						}
				}
				get
				{
						return _attribute;
				}
		}

		private void Update()
		{
				if (_isDirty)
				{
						// Cleared before the null check, so with no _sprite assigned the pending
						// change is still consumed.
						_isDirty = false;

						if (_sprite != null)
						{
								// 文字列にあっていればスプライトを切り替える
								string typeText = _attribute.ToString().ToLower();
								string spriteName;
								switch (typeText)
								{
								case "fire":		spriteName = "att_" + typeText;	break;
								case "water":	spriteName = "att_" + typeText;	break;
								case "wind":		spriteName = "att_" + typeText;	break;
								default:
										spriteName = string.Empty;
										break;
								}
								if (_sprite.spriteName != spriteName)
										_sprite.spriteName = spriteName;
								// 該当しない属性の場合はスプライトを非表示にする
								_sprite.enabled = (spriteName != string.Empty);
						}
				}
		}
}
