/*
 * Holds login reward data in typed form and draws it as a reward icon with an optional received
 * stamp. TDLoginBonusData copies a LoginRewardMap.Item and casts its type to RewardType.
 * S108_LoginBonusIcons stores the assigned data and marks itself dirty; the next Update redraws
 * once and clears the flag, so several assignments within one frame cause one redraw. Cards use
 * the card object, skills and items use the skill icon, and currency-like rewards fill the icons
 * array with sprites from an atlas chosen by GetAtlas.
 */
using System;
using UnityEngine;

public class TDLoginBonusData
{
	/// <summary>
	/// 報酬タイプ
	/// </summary>
	public RewardType type;
	/// <summary>
	/// 報酬タイプに対する値
	/// 「カード」なら CardId, 「アイテム」なら ItemId となる
	/// </summary>
	public int value;
	/// <summary>
	/// 報酬タイプの数
	/// 「カード」なら 枚数, 「資金」なら金額 など
	/// </summary>
	public int count;
	/// <summary>
	/// 受領済みフラグ
	/// </summary>
	public bool isGet;

	/// <summary>
	/// value takes the reward id and count takes the amount. isGet stays false unless the caller
	/// marks the reward as already received.
	/// </summary>
	public TDLoginBonusData(LoginRewardMap.Item reward, bool isGet = false)
	{
		this.type = (RewardType)reward.type;
		this.value = reward.reward;
		this.count = reward.count;
		this.isGet = isGet;
	}
}


public class S108_LoginBonusIcons : MonoBehaviour
{
	[SerializeField]
	public Card card;
	[SerializeField]
	public SkillDetailIcon skill;
	[SerializeField]
	public UISprite[] icons;
	[SerializeField]
	public UIAtlas atlasContainsCommonIcons;
	[SerializeField]
	public UIAtlas atlasContainsUnknown;
	[SerializeField]
	public UIAtlas atlasContainsItemIcons;
	[SerializeField]
	public UISprite stamp;

	// 外部から設定されるデータ
	private TDLoginBonusData _data;
	[SerializeField]
	public Vector2 cardSize = new Vector2(32f, 40f);

	// UI上で更新が必要かどうか
	private bool _isDirty = true;

	/// <summary>
	/// Only a different reference marks the view dirty. Changing fields on the same instance and
	/// assigning it again does not redraw.
	/// </summary>
	public TDLoginBonusData data
	{
		get { return _data; }
		set
		{
			if (_data != value)
			{
				_data = value;
				_isDirty = true;
			}
		}
	}

	private void Update()
	{
		if (_isDirty == false)
			return;

		// Cleared before drawing, so a redraw happens once per change rather than every frame.
		_isDirty = false; // Updateは1回だけ

		// ダミー
		if (_data == null)
		{
			Debug.Log("Set-Data is Null");
			// スタンプ
			this.stamp.gameObject.SetActiveRecursively(false);
			// DefaultAvailable
			foreach (var icon in this.icons)
				icon.gameObject.SetActiveRecursively(false);
			// カード
			this.card.UnloadTexture();
			// In the empty state the card texture is unloaded as well as hidden, so no card image
			// stays loaded behind a blank slot.
			this.card.gameObject.SetActiveRecursively(false);
			// スキルアイテム
			this.skill.gameObject.SetActiveRecursively(false);
		}
		else
		{
            // The stamp follows isGet for every reward type, including types the switch does not
            // handle.
            Debug.Log("Reward Type:" + _data.type + ", count:" + _data.count);
            // スタンプ
			this.stamp.gameObject.SetActiveRecursively(_data.isGet);

			// 報酬種別で表示分岐
			switch (_data.type)
			{
			case RewardType.Card: // カード
				Debug.Log("Reward Type Card");
				{
					// Card rewards show the card object; other reward types hide it.
					this.card.gameObject.SetActiveRecursively(true);
					this.card.LoadTexture(_data.value, cardSize, Card.CardSize.S);
					foreach (var icon in this.icons)
						icon.gameObject.SetActiveRecursively(false);
					this.skill.gameObject.SetActiveRecursively(false);
				}
				break;
			case RewardType.Skill: // スキル
			case RewardType.Item: // アイテム
				{
					this.card.gameObject.SetActiveRecursively(false);
					this.skill.gameObject.SetActiveRecursively(true); // スキルアイテム表示
					// An item reward's value is an item id; the item map gives its skill.
					this.skill.skillId = _data.type == RewardType.Item ? ItemMap.GetItem(_data.value).value : _data.value; // スキルアイテムアイコン
					foreach (var icon in this.icons)
						icon.gameObject.SetActiveRecursively(false); // DefaultAvailableは非表示
				}
				break;
			case RewardType.VM: // 仮想通貨
			case RewardType.Orb: // 仮想通貨
			case RewardType.FriendPt: // 友情
			case RewardType.EventPoint: // イベントポイント
			case RewardType.LivePoint: // LIVEポイント
				{
					// 表示するスプライトの取得
					int showSpriteLastIndex = RewardTypeExt.GetShowableIconsLastIndex(_data.type, _data);
					Vector3 spriteSize = RewardTypeExt.GetSpriteSize(_data.type);
					UIAtlas atlas = GetAtlas(_data.type);
					string spriteName = RewardTypeExt.GetSpriteName(_data.type, _data);
					
					// 表示スプライトの修正
					for (int i = 0; i < this.icons.Length; ++i)
					{
						// Icons up to showSpriteLastIndex share one atlas, sprite and scale. With
						// a last index of 2 and five icons, icons 0 to 2 are shown and 3 and 4 are
						// hidden; a negative index hides them all. Hidden icons also lose their
						// atlas and sprite name.
						if ( i <= showSpriteLastIndex)
						{
							// 表示するスプライトの設定
							this.icons[i].atlas = atlas;
							this.icons[i].spriteName = spriteName;
							// 追加分のサイズ
							this.icons[i].transform.localScale = spriteSize;
							// 表示
							this.icons[i].gameObject.SetActiveRecursively(true);
						}
						else
						{
							// 非表示スプライトの設定
							this.icons[i].atlas = null;
							this.icons[i].spriteName = null;
							// 非表示
							this.icons[i].gameObject.SetActiveRecursively(false);
						}
					}
					
					this.card.gameObject.SetActiveRecursively(false);
					this.skill.gameObject.SetActiveRecursively(false); // スキルアイテムは非表示
				}
				break;
			// Unhandled types only log, so the card, skill and icon objects keep whatever the
			// previous reward left visible; only the stamp has been updated.
			default:
				Debug.Log("UnknownRewardType:" + _data.type);
				break;
			}
		}
	}

	/// <summary>
	/// 報酬種別毎のアトラスを取得.
	/// カードのアトラスはこのメソッドでは取得しない.
	/// </summary>
	private UIAtlas GetAtlas(RewardType type)
	{
		// Card returns null because the Card component loads its own art, and any type not listed
		// gets the unknown atlas. In Update only the currency-like cases call this method, so they
		// always receive the common icons atlas.
		switch (type)
		{
		case RewardType.VM:
		case RewardType.Orb:
		case RewardType.FriendPt:
		case RewardType.EventPoint:
		case RewardType.LivePoint:
			return atlasContainsCommonIcons;
		case RewardType.Item:
		case RewardType.Skill:
			return atlasContainsItemIcons;
		case RewardType.Card:
			return null; // この関数で取得しない
		default:
			return atlasContainsUnknown;
		}
	}

	private void Start()
	{
	}
}
