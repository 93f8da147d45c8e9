/*
 * Holds one owned card as sent by the server, plus flags the card screens use for list and
 * selection state. The constructor copies the protocol fields and looks up the card's CardMap
 * entry once. Every master-data property below reads through that cached map and returns 0 or an
 * empty string when no map entry was found.
 */
using System;
using UnityEngine;

[Serializable]
public class TDCardData : System.ICloneable
{
	public bool uiListSelected = false;
	public bool uiCanSelected = false;
	public bool uiSelected = false;
	public bool uiUsing = false;
	public bool uiShowCost = false;

	/// <summary>
	/// Sets isGuest to false every time. map and evolutionCnt are fetched by cardId here and are
	/// not refreshed if cardId changes later.
	/// </summary>
	public TDCardData(ProtocolStruct.CardInfo cardInfo)
	{
		this.seqId				= cardInfo.seqId;
		this.cardId				= cardInfo.cardId;
		this.deckId				= cardInfo.deckId;
		this.level				= cardInfo.level;
		this.hp					= cardInfo.hp;
		this.atk				= cardInfo.atk;
		this.exp				= cardInfo.exp;
		this.normalSkId			= cardInfo.normalSkId;
		this.role				= cardInfo.role;
		this.createDate			= cardInfo.createDate;
		this.createDateTime		= TDTimeUtil.ParseExact(cardInfo.createDate);
		this.isGuest			= false;
		this.map				= CardMap.GetCard(cardId);
		this.evolutionCnt		= CardMap.GetEvolutionCnt(cardId);
	}

	public int seqId { get; set; }				//通し番号
	public int cardId { get; set; }				//カードID
	public int deckId { get; set; }				//バトルデッキ配置
	public int level { get; set; }				//レベル
	public int hp { get; set; }					//HP
	public int atk { get; set; }				//攻撃力
	public int exp { get; set; }				//所持経験値
	/// <summary>
	/// Outside the constructor, only learnSkill changes this value.
	/// </summary>
	public int normalSkId { get; private set; }	//固有スキルID	
	public int role { get; set; }				//役割
	public string createDate { get; set; }		//排出日
	public DateTime createDateTime { get; private set; }
	public bool isGuest { get; set; }

	//カードマップ
	public CardMap map { get; set; }

	//カードマップから取り出すパラメータ
	public int rarity {
		get { return map != null ? map.rarity : 0; }
	}
	public string rarityName {
		// Casts the number to Rarity and uses the enum name. With no map the value is 0, so the
		// result is the name of Rarity's zero member, or "0" if it has none.
		get { return ((Rarity)rarity).ToString(); }
	}
	public int atkType {
		get { return map != null ? map.atkType : 0; }
	}
	public string atkTypeName {
		get { return TDCardUtility.GetAtkTypeString((AtkType)atkType); }
	}
	public int atkSpeed {
		get { return map != null ? map.atkSpeed : 0; }
	}
	public string cardName {
		get { return map != null ? map.cardName : string.Empty; }
	}
	public int maxLv {
		get { return map != null ? map.maxLv : 0; }
	}
	public int leaderSkillId {
		// The map field is nullable, so a card with no leader skill and a card with no map both
		// give 0.
		get { return map != null ? map.leaderSkillId.GetValueOrDefault() : 0; }
	}
	public int unitId {
		get { return map != null ? map.unitId : 0; }
	}
	public int deckCost {
		get { return map != null ? map.deckCost : 0; }
	}
	public int summonCost {
		get { return map != null ? map.summonCost : 0; }
	}
	public int evolutionId {
		get { return map != null ? map.evolutionId : 0; }
	}
	public int sellVm {
		get { return map != null ? map.sellVm : 0; }
	}

	public int throwItemType {
		get { return map != null ? map.ThrowItemType : 0; }
	}	
	public int ruruValue {
		get { return map != null ? map.ruruValue : 0; }
	}
	public int cardType {
		get { return map != null ? map.cardType : 0; }
	}	
	//多重獲得数
	public int evolutionCnt
	{
		get;
		set;
	}


	public void learnSkill(int skillId)
	{
		this.normalSkId = skillId;
	}

	/// <summary>
	/// Any positive deckId counts as placed in a deck. Zero and negative values mean not placed.
	/// </summary>
	public bool isInDeck()
	{
		return deckId > 0;
	}

	public bool isLeader()
	{
		return role == 1;
	}

	/// <summary>
	/// MemberwiseClone is shallow, so the copy shares the same CardMap instance with the original.
	/// </summary>
	public object Clone()
	{
		return MemberwiseClone();
	}

	public override string ToString()
	{
		return "SEQ_ID:" + seqId + " CARDID:" + cardId + " RARITY:" + rarity;
	}
};
