/*
 * Keeps a UISprite showing the icon for an attack type. The setter switches the sprite at once,
 * and Update rebuilds the same name every frame, so a value set through the serialized field is
 * also reflected.
 */
using UnityEngine;

public class S104_UIAtkType : MonoBehaviour
{
		[SerializeField]
		public UISprite 				_sprite;			// 表示対象のスプライト
		[SerializeField]
		private AtkType					_atkType;

		public AtkType atkType
		{
				set
				{
						_atkType = value;
						if (_sprite != null)
						{
								// 文字列にあっていればスプライトを切り替える
								string name = TDCardUtility.GetAtkTypeString(_atkType).ToString().ToLower();
								_sprite.spriteName = string.Format("icon_atk_{0}_enable", name);
						}
				}
				get
				{
						return _atkType;
				}
		}

		private void Update()
		{
				if (_sprite != null)
				{
						// 文字列にあっていればスプライトを切り替える
						string name = TDCardUtility.GetAtkTypeString(_atkType).ToString().ToLower();
						string spriteName = string.Format("icon_atk_{0}_enable", name);
						// Assigning only on a mismatch avoids resetting the sprite name every
						// frame.
						if (_sprite.spriteName != spriteName)
						{
								_sprite.spriteName = spriteName;
						}
				}
		}
}
