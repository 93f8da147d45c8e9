/*
 * Maps a notification count to a sprite name in an atlas and pushes it to a UISprite whenever the
 * count, the sprite or the atlas changes. Each setter copies the stored name only when both a
 * sprite and an atlas are present, so they can be assigned in either order.
 */
using UnityEngine;

/// <summary>
/// 「お知らせの件数に応じたアイコン」を表示するクラス
/// </summary>
public class NotifyNumberIcon : MonoBehaviour {
	/// <summary>アイコンのスプライト名等が格納されたアトラス</summary>
	[SerializeField]
	private UIAtlas _atlas;

	/// <summary>アトラスからアイコンを参照して表示させるためのSprite</summary>
	[SerializeField]
	private UISprite _iconSprite;

	/// <summary>お知らせの件数</summary>
	private uint _numNotifies;
	/// <summary>アトラス内のアイコンを参照しているスプライト名</summary>
	private string _spriteName;

	public UISprite iconSprite {
		get {return this._iconSprite;}
		set {
			this._iconSprite = value;
			if (this._iconSprite) {
				this._iconSprite.atlas = this.atlas;
				if ( null != this.atlas) {
					this._iconSprite.spriteName = this._spriteName;
				}
			}
		}
	}

	/// <summary>参照アトラス（デザイン修正を行う際はここを差し替える）</summary>
	public UIAtlas atlas {
		get {return this._atlas;}
		set {
			this._atlas = value;
			if (null != this._iconSprite) {
				this._iconSprite.atlas = value;
				if (null != this._atlas) {
					this._iconSprite.spriteName = this._spriteName;
				}
			}
		}
	}

	/// <summary>お知らせの件数</summary>
	public uint numNotifies {
		get {return this._numNotifies;}
		set {
			// Setting the same count again returns early and the sprite is not reassigned.
			if (this._numNotifies == value) {
				return;
			}
			this._numNotifies = value;
			// 0 gives an empty name, 1 to 10 give "icon_number_1" to "icon_number_10", and 11 or
			// more give "icon_number_10plus".
			if (0 == value) {
				this._spriteName = string.Empty;
			} else if (10 >= value) {
				this._spriteName = string.Format("icon_number_{0}", value);
			} else {
				this._spriteName = "icon_number_10plus";
			}
			if (null != this.iconSprite && null != this.atlas) {
				this._iconSprite.atlas = this.atlas;
				this._iconSprite.spriteName = this._spriteName;
			}
		}
	}
	
	/// <summary>初期化処理</summary>
	void Start () {
	
	}
	
	/// <summary>毎フレーム更新処理</summary>
	void Update () {
	
	}
}
