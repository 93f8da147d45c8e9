using System;
using UnityEngine;

/// <summary>
/// カード情報
/// </summary>
public class TDRaidUnit
{
	/// <summary>
	/// シーケンスID
	/// </summary>
	public int seqId;

	/// <summary>
	/// カード情報
	/// </summary>
	public TDCardData cardData;

	/// <summary>
	/// 指定フレンドに対するボス特効ならば、特効倍率 10000.
	/// </summary>
	public int favoritBossType;

	/// <summary>
	/// 所持カードが属性ボーナスならば、属性ボーナス 10000
	/// </summary>
	public int attributeBonus;

	/// <summary>
	/// レイド実行カード初期HP
	/// </summary>
	public int maxHp;

	/// <summary>
	/// レイド実行カードHP
	/// </summary>
	public int hp;

	/// <summary>
	/// カードHP補正分
	/// </summary>
	public int reserveHp;

	/// <summary>
	/// 攻撃力
	/// </summary>
	public int atk;

	/// <summary>
	/// ユニットの開始位置
	/// </summary>
	public Vector2 position = Vector2.zero;

	/// <summary>
	/// カード
	/// </summary>
	/// <param name="status">RaidBattleService.response.raidUnitStatus[n]</param>
	public TDRaidUnit(ProtocolStruct.RaidUnitStatus status)
	{
		// Server coordinates are whole numbers converted to a Vector2 starting position.
		seqId = status.seqId;
		position = new Vector2((float)status.x, (float)status.y);
		atk = status.atk;
		attributeBonus = status.isAttrubuteBonus;
		favoritBossType = status.isFavoritBossType;

		// シーケンスIDから該当する所持カードを取得
		var userData = TDDataManager.instance.userData;
		cardData = userData.GetCard(seqId);
		// In release builds an unknown seqId leaves cardData null and the HP fields at zero.
		if (cardData == null)
		{
			if (Debug.isDebugBuild)
			{
				Debug.LogError("不明なシーケンスID");
				// The debug-only placeholder card lets the battle continue with minimal stats
				// instead of failing.
				var info = new ProtocolStruct.CardInfo();
				info.seqId	= status.seqId;
				info.cardId	= 1;
				info.deckId	= 1;
				info.level	= 1;
				info.hp		= 1;
				info.atk	= 1;
				info.exp	= 0;
				info.normalSkId = 0;
				info.role		= 1;
				info.createDate	= TDTimeUtil.ParseExact(DateTime.Now);
				cardData		= new TDCardData(info);
			}
		}
		else
		{
			// reserveHp is the server's battle HP minus the card's base HP; for example 1200 minus
			// 1000 is 200.
			this.reserveHp	= status.hp - cardData.hp;
			this.maxHp		= cardData.hp;
			this.hp			= cardData.hp;
		}
	}
}
