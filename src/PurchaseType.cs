using UnityEngine;
using System.Collections.Generic;

// Left out of the build: ProtocolResultCode.cs holds the PurchaseType with the numbers the server records.
#if false
/// <summary>
/// The order of these values matters: CreteRequest sends (int)type to the server, so inserting or
/// reordering entries changes the request value.
/// </summary>
public enum PurchaseType {
	NONE					,
	STAMINA_HEAL			,	//		体力回復													
	BATTLE_TIME_CLEAR		,	//		戦闘時間クリア												
	SOL_GET_ODDS_UP			,	//		GOLD獲得率UP												
	CARD_GET_ODDS_UP		,	//		カード獲得率UP												
	RAID_POINT_HEAL			,	//		RAID戦闘ポイント回復										
	BOOK_EXT				,	//		カード袋拡張												
	ORB						,	//		宝珠															
	ITEM					,	//		アイテム												
	RESULT					,
	RETURN					,	//		戻る												
	PURCHASED				,	//		購入済み
}
#endif

public static class PurchaseTypeExt {
	public static void	SetupWidget( this PurchaseType type, S105_PurchaseDialog dialog ) {
	}
	
	/// <summary>
	/// RESULT has no title of its own. It reuses the title of the purchase that led to it through
	/// dialog.prevType.
	/// </summary>
	public static string title( this PurchaseType type, S105_PurchaseDialog dialog ) {
		switch(type) {
			case PurchaseType.STAMINA_HEAL		:	return "體力回復";
			case PurchaseType.BATTLE_TIME_CLEAR	:	return "戰鬥時間重置";
			case PurchaseType.SOL_GET_ODDS_UP	:	return "金幣獲得機率提升";
			case PurchaseType.CARD_GET_ODDS_UP	:	return "卡片獲得機率提升";
			case PurchaseType.RAID_POINT_HEAL	:	return "討伐點數回復";
			case PurchaseType.BOOK_EXT			:	return "背包擴充";
			case PurchaseType.ORB				:	return "寶珠購買";
			case PurchaseType.ITEM				:	return "道具購買";
			case PurchaseType.RESULT			:	return title(dialog.prevType,dialog);
			default								:	return string.Empty;
		}
	}
	
	public static string buttonTitle( this PurchaseType type) {
		switch(type) {
			case PurchaseType.STAMINA_HEAL		:	return "體力回復";
			case PurchaseType.BATTLE_TIME_CLEAR	:	return "戰鬥時間重置";
			case PurchaseType.SOL_GET_ODDS_UP	:	return "金幣獲得機率提升";
			case PurchaseType.CARD_GET_ODDS_UP	:	return "卡片獲得機率提升";
			case PurchaseType.RAID_POINT_HEAL	:	return "討伐點數回復";
			case PurchaseType.BOOK_EXT			:	return "背包擴充";
			case PurchaseType.ORB				:	return "寶珠\n購買";
			case PurchaseType.ITEM				:	return "技能\n購買";
			case PurchaseType.RESULT			:	return string.Empty;
			default								:	return string.Empty;
		}
	}
	public static string buttonDetail( this PurchaseType type) {
		switch(type) {
			case PurchaseType.STAMINA_HEAL		:	return "進行任務所需的體力值\n全部回復。（非道具）";
			case PurchaseType.BATTLE_TIME_CLEAR	:	return "自治領土戰所需等待的時間\n全部重置。（非道具）";
			case PurchaseType.CARD_GET_ODDS_UP	:	return "24小時內，進行任務時，卡片獲得機率\n提升20%。（非道具）";
			case PurchaseType.RAID_POINT_HEAL	:	return "BOSS戰所需的討伐點數\n全部回復。（非道具）";
			case PurchaseType.BOOK_EXT			:	return "所持卡片上限張數\n擴充。（非道具）";
			default								:	return string.Empty;
		}
	}
	
	/// <summary>
	/// This decides whether the yes button is shown. The one-orb options need at least one orb, and
	/// the two heals also need the gauge to be below its maximum.
	/// </summary>
	public static bool IsExecute( this PurchaseType type, S105_PurchaseDialog dialog ) {
		switch(type) {
			case PurchaseType.STAMINA_HEAL		:
				if( TDDataManager.instance.userData.orbCnt <= 0 || TDDataManager.instance.userData.actPt >= TDDataManager.instance.userData.maxActPt){
					return false;
				}
				break;
			case PurchaseType.BATTLE_TIME_CLEAR	:	
				if( TDDataManager.instance.userData.orbCnt <= 0 ){
					return false;
				}
				break;
			case PurchaseType.SOL_GET_ODDS_UP	:	
				if( TDDataManager.instance.userData.orbCnt <= 0 ){
					return false;
				}
				break;
			case PurchaseType.CARD_GET_ODDS_UP	:	
				if( TDDataManager.instance.userData.orbCnt <= 0 ){
					return false;
				}
				break;
			case PurchaseType.RAID_POINT_HEAL	:	
				if( TDDataManager.instance.userData.orbCnt <= 0 || TDDataManager.instance.raidData.GetRaidPoint() >= TDDataManager.instance.raidData.maxRaidPoint){
					return false;
				}
				break;
			case PurchaseType.BOOK_EXT			:	
				if( TDDataManager.instance.userData.orbCnt <= 0 ){
					return false;
				}
				break;
			case PurchaseType.ITEM				:	
				// buyType 0 is priced in gold (vm); any other value is priced in orbs. Unlike the
				// fixed options, the full buyPrice is compared.
				if( dialog.item.buyType == 0 ){
					if( TDDataManager.instance.userData.vm < dialog.item.buyPrice ){
						return false;
					}
				}
				else {
					if( TDDataManager.instance.userData.orbCnt < dialog.item.buyPrice ){
						return false;
					}
				}
				break;
			default								:	break;
		}
		return true;
	}
	
	/// <summary>
	/// ITEM and RESULT are checked before the orb count, so their text does not depend on the orb
	/// balance.
	/// </summary>
	public static string TopMessage( this PurchaseType type, S105_PurchaseDialog dialog ) {
		if( type == PurchaseType.ITEM ){
			return dialog.item.name;
		}
		if( type == PurchaseType.RESULT ){
			return resultMessage(dialog.prevType);
		}
		if( TDDataManager.instance.userData.orbCnt > 0 ){
			switch(type) {
				case PurchaseType.STAMINA_HEAL		:
					if( TDDataManager.instance.userData.actPt < TDDataManager.instance.userData.maxActPt){
						return "確認消費寶珠１個\n回復體力嗎";
					}
					return "體力已滿\n不需回復";
				case PurchaseType.RAID_POINT_HEAL	:	
					if( TDDataManager.instance.raidData.GetRaidPoint() < TDDataManager.instance.raidData.maxRaidPoint){
						if( dialog.isShortage ){
							return "討伐點數不足無法攻擊。\n確認消費寶珠１個\n回復討伐點數嗎？";
						}
						return "確認消費寶珠１個\n回復討伐點數嗎？";
					}
					return "討伐點數已滿\n不需回復";
				case PurchaseType.BOOK_EXT			:	
					return "確認消費寶珠１個\n擴充背包嗎？";
				case PurchaseType.BATTLE_TIME_CLEAR	:	
					return "確認消費寶珠１個\n重置戰鬥時間嗎？？";
				case PurchaseType.SOL_GET_ODDS_UP	:	
					return "確認消費寶珠１個\n提升金幣獲得機率嗎？";
				case PurchaseType.CARD_GET_ODDS_UP	:	
					return "確認消費寶珠１個\n來提升任務以及召喚戰中的卡片獲得機率嗎？\n※提升效果將在購買之後的24小時之內結束";
				default								:	return string.Empty;
			}
		}
		else {
			// Every non-item type falls here when the player has zero orbs, even when the gauge is
			// already full.
			return "無法購買\n需要1個寶珠";
		}
	}
	
	/// <summary>
	/// This builds the balance line. Fixed options cost one orb; ITEM uses buyPrice in gold or
	/// orbs. For example, 5 orbs at price 1 gives "5→4".
	/// </summary>
	public static string ButtomMessage( this PurchaseType type, S105_PurchaseDialog dialog ) {
		string message = string.Empty;
		int hold = 0;
		int price = 0;
		string holdName = string.Empty;
		switch(type) {
			case PurchaseType.STAMINA_HEAL		:
			case PurchaseType.BATTLE_TIME_CLEAR	:
			case PurchaseType.SOL_GET_ODDS_UP	:
			case PurchaseType.CARD_GET_ODDS_UP	:
			case PurchaseType.BOOK_EXT			:
			case PurchaseType.RAID_POINT_HEAL	:
				holdName = "寶珠";
				hold = TDDataManager.instance.userData.orbCnt;
				price = 1;
				break;
			case PurchaseType.ITEM				:	
				if( dialog.item.buyType == 0 ){
					holdName = "金幣";
					hold = TDDataManager.instance.userData.vm;
				}
				else {
					holdName = "寶珠";
					hold = TDDataManager.instance.userData.orbCnt;
				}
				price = dialog.item.buyPrice;
				break;
			default								:	break;
		}
		// An exact balance still passes, since zero remaining is allowed. When funds are short,
		// only ITEM shows a message and every other type returns an empty string.
		if( hold - price >= 0 ){
			switch(type) {
				case PurchaseType.STAMINA_HEAL		:
					// When the gauge is already full, the message stays empty even though the
					// player can afford it.
					if( TDDataManager.instance.userData.actPt < TDDataManager.instance.userData.maxActPt){
						message = string.Format("所持{0}數:{1}→{2}",holdName,hold,hold - price);
					}
					break;
				case PurchaseType.RAID_POINT_HEAL	:
					if( TDDataManager.instance.raidData.GetRaidPoint() < TDDataManager.instance.raidData.maxRaidPoint){
						message = string.Format("所持{0}數:{1}→{2}",holdName,hold,hold - price);
					}
					break;
				case PurchaseType.BOOK_EXT	:
					message = string.Format("所持{0}數:{1}→{2}",holdName,hold,hold - price);
					// The card count shown assumes an expansion of 10 slots.
					message += string.Format("\n所持卡片數:{0}→{1}",TDDataManager.instance.userData.storageCnt,TDDataManager.instance.userData.storageCnt + 10);
					break;
				
				case PurchaseType.BATTLE_TIME_CLEAR	:
					message = string.Format("所持{0}數:{1}→{2}",holdName,hold,hold - price);
					break;
				case PurchaseType.SOL_GET_ODDS_UP	:
					message = string.Format("所持{0}數:{1}→{2}",holdName,hold,hold - price);
					message += "\n金幣獲得機率20％提升";
					break;
				case PurchaseType.CARD_GET_ODDS_UP	:
					message = string.Format("所持{0}數:{1}→{2}",holdName,hold,hold - price);
					message += "\n卡片獲得機率20％提升";
					break;
				case PurchaseType.ITEM	:
					message = "確認購買？";
					message += string.Format("\n所持{0}數:{1}→{2}",holdName,hold,hold - price);
					break;
				default								:	break;
			}
		}
		else {
			switch(type) {
				case PurchaseType.ITEM	:
					message = string.Format("無法購買\n{0}{1}需要",holdName,price);
					break;
				default								:	break;
			}
		}
		return message;
	}
	
	public static string resultMessage( this PurchaseType type ) {
		switch(type) {
			case PurchaseType.STAMINA_HEAL		:	return "體力已回復";
			case PurchaseType.RAID_POINT_HEAL	:	return "討伐點數已回復";
			case PurchaseType.BOOK_EXT			:	return "背包已擴充";
			case PurchaseType.BATTLE_TIME_CLEAR	:	return "戰鬥時間已重置";
			case PurchaseType.SOL_GET_ODDS_UP	:	return "金幣獲得機率已提升";
			case PurchaseType.CARD_GET_ODDS_UP	:	return "卡片獲得機率已提升";
			case PurchaseType.ORB				:	return "寶珠購買成功";
			case PurchaseType.ITEM				:	return "已購買道具\n馬上學習技能？";
			default								:	return string.Empty;
		}
	}
	
	public static void	SetupIcon( this PurchaseType type, S105_PurchaseDialog dialog ) {
		switch(type) {
			case PurchaseType.ITEM				:
				// This assumes dialog.item.value is a skill id that SkillMap resolves. skill is
				// dereferenced without a null check.
				var skill = SkillMap.GetSkill(dialog.item.value);
				dialog.icon.gameObject.SetActiveRecursively(true);
				dialog.icon.skillId = skill.skillId;
				break;
			default								:
				dialog.icon.gameObject.SetActiveRecursively(false);
				break;
		}
	}
	
	public static void	SetupButton( this PurchaseType type, S105_PurchaseDialog dialog ) {
		switch(type) {
			case PurchaseType.STAMINA_HEAL		:
				dialog.okButton.gameObject.SetActiveRecursively(false);
				dialog.yesButton.gameObject.SetActiveRecursively(IsExecute(type,dialog));
				dialog.noButton.gameObject.SetActiveRecursively(true);
				dialog.yesLabel.text = "回復";
				dialog.noLabel.text = "返回";
				break;
			case PurchaseType.RAID_POINT_HEAL	:
				if( dialog.isShortage ){
					dialog.okButton.gameObject.SetActiveRecursively(false);
					dialog.yesButton.gameObject.SetActiveRecursively(IsExecute(type,dialog));
					dialog.noButton.gameObject.SetActiveRecursively(true);
					dialog.yesLabel.text = "回復＆攻撃";
					dialog.noLabel.text = "返回";
				}
				else {
					dialog.okButton.gameObject.SetActiveRecursively(false);
					dialog.yesButton.gameObject.SetActiveRecursively(IsExecute(type,dialog));
					dialog.noButton.gameObject.SetActiveRecursively(true);
					dialog.yesLabel.text = "回復";
					dialog.noLabel.text = "返回";
				}
				break;
			case PurchaseType.BATTLE_TIME_CLEAR	:	
				dialog.okButton.gameObject.SetActiveRecursively(false);
				dialog.yesButton.gameObject.SetActiveRecursively(IsExecute(type,dialog));
				dialog.noButton.gameObject.SetActiveRecursively(true);
				dialog.yesLabel.text = "重置";
				dialog.noLabel.text = "返回";
				break;
			case PurchaseType.BOOK_EXT			:	
				dialog.okButton.gameObject.SetActiveRecursively(false);
				dialog.yesButton.gameObject.SetActiveRecursively(IsExecute(type,dialog));
				dialog.noButton.gameObject.SetActiveRecursively(true);
				dialog.yesLabel.text = "擴充";
				dialog.noLabel.text = "返回";
				break;
			case PurchaseType.SOL_GET_ODDS_UP	:	
				dialog.okButton.gameObject.SetActiveRecursively(false);
				dialog.yesButton.gameObject.SetActiveRecursively(IsExecute(type,dialog));
				dialog.noButton.gameObject.SetActiveRecursively(true);
				dialog.yesLabel.text = "提升";
				dialog.noLabel.text = "返回";
				break;
			case PurchaseType.CARD_GET_ODDS_UP	:	
				dialog.okButton.gameObject.SetActiveRecursively(false);
				dialog.yesButton.gameObject.SetActiveRecursively(IsExecute(type,dialog));
				dialog.noButton.gameObject.SetActiveRecursively(true);
				dialog.yesLabel.text = "提升";
				dialog.noLabel.text = "返回";
				break;
			case PurchaseType.ITEM				:
				dialog.okButton.gameObject.SetActiveRecursively(false);
				dialog.yesButton.gameObject.SetActiveRecursively(IsExecute(type,dialog));
				dialog.noButton.gameObject.SetActiveRecursively(true);
				dialog.yesLabel.text = "購買";
				dialog.noLabel.text = "返回";
				break;
			case PurchaseType.RESULT			:
				// After an item purchase, the result offers yes/no for learning the skill now.
				// Every other result shows only the return button.
				if( dialog.prevType != PurchaseType.ITEM ){
					dialog.okButton.gameObject.SetActiveRecursively(true);
					dialog.yesButton.gameObject.SetActiveRecursively(false);
					dialog.noButton.gameObject.SetActiveRecursively(false);
					dialog.okLabel.text = "返回";
				}
				else {
					dialog.okButton.gameObject.SetActiveRecursively(false);
					dialog.yesButton.gameObject.SetActiveRecursively(true);
					dialog.noButton.gameObject.SetActiveRecursively(true);
					dialog.yesLabel.text = "是";
					dialog.noLabel.text = "否";
				}
				break;
			default									:	break;
		}
	}
	
	public static PurchaseType OnYes(this PurchaseType type,GameObject gameObject,S105_PurchaseDialog dialog) {
		switch(type) {
			case PurchaseType.STAMINA_HEAL		:
			case PurchaseType.BATTLE_TIME_CLEAR	:
			case PurchaseType.SOL_GET_ODDS_UP	:
			case PurchaseType.CARD_GET_ODDS_UP	:
			case PurchaseType.BOOK_EXT			:
			case PurchaseType.RAID_POINT_HEAL	:
			// All buyable types send a request. CreteRequest returns NONE when it sends one, which
			// keeps the dialog open.
			case PurchaseType.ITEM				:	return CreteRequest(type,gameObject,dialog);
			case PurchaseType.RESULT			:
				if( dialog.prevType == PurchaseType.ITEM ){
					Dictionary<string,object> data = new Dictionary<string,object>();
					// The bought item is found again in userData.itemData, so this relies on the
					// response handler having already added it there.
					data.Add("Item",TDDataManager.instance.userData.itemData.Find(o => o.itemId == dialog.item.itemId));
					data.Add("ReturnSceneId", TDSceneId.S105_Shop);
					TDSceneManager.instance.ChangeScene(TDSceneId.S104_Card_Skill, data);
					// NONE is returned because the scene change replaces the dialog, so it must
					// not run its own close animation.
					return PurchaseType.NONE;
				}
				break;
			default								:	break;
		}
		return PurchaseType.RETURN;
	}
	public static PurchaseType OnNo(this PurchaseType type,GameObject gameObject) {
		switch(type) {
			case PurchaseType.STAMINA_HEAL		:	break;
			case PurchaseType.BATTLE_TIME_CLEAR	:	break;
			case PurchaseType.SOL_GET_ODDS_UP	:	break;
			case PurchaseType.CARD_GET_ODDS_UP	:	break;
			case PurchaseType.BOOK_EXT			:	break;
			case PurchaseType.ITEM				:	break;
			default								:	break;
		}
		return PurchaseType.RETURN;
	}
	public static PurchaseType OnOk(this PurchaseType type,GameObject gameObject) {
		switch(type) {
			case PurchaseType.RAID_POINT_HEAL	:	break;
			case PurchaseType.RESULT			:	break;
			default								:	break;
		}
		return PurchaseType.RETURN;
	}
	
	public static PurchaseType CreteRequest(this PurchaseType type,GameObject gameObject,S105_PurchaseDialog dialog) {
		ProtocolService.ProtocolServiceBase command = null;
		switch(type) {
			case PurchaseType.STAMINA_HEAL		:
			case PurchaseType.BATTLE_TIME_CLEAR	:
			case PurchaseType.SOL_GET_ODDS_UP	:
			case PurchaseType.CARD_GET_ODDS_UP	:
			case PurchaseType.BOOK_EXT			:
			case PurchaseType.RAID_POINT_HEAL	:
				var immediateCommand = new ProtocolService.BuyImmediateEffect();
				immediateCommand.request.type = (int)type;
				
				// The response is delivered by name to a method on gameObject. That method must
				// exist there with exactly this name.
				TDProtocolManager.AddProtocolListener( immediateCommand.protocolId, gameObject, "OnReceiveBuyImmediateEffect" );
				command = immediateCommand;
				break;
			case PurchaseType.ITEM	:
				var withcard = new ProtocolService.BuyShopItemOne();
				withcard.request.buyInfo.shopId = dialog.item.itemId;
				// Exactly one unit is bought per request.
				withcard.request.buyInfo.cnt= 1;
				
				TDProtocolManager.AddProtocolListener( withcard.protocolId, gameObject, "OnReceiveBuyShopItemOne" );
				command = withcard;
				break;
			default								:	break;
		}
		if( command != null ){
			TDProtocolManager.Request(command,IndicatorPosition.Center);
			return PurchaseType.NONE;
		}
		return PurchaseType.RETURN;
	}
	
	/// <summary>
	/// dialog defaults to null, but every handled branch reads dialog.isShortage, so callers must
	/// pass it for these types.
	/// </summary>
	public static PurchaseType RecieveResponse(this PurchaseType type,ProtocolService.ProtocolServiceBase service,S105_PurchaseDialog dialog = null) {
		switch(type) {
			case PurchaseType.STAMINA_HEAL		:
			case PurchaseType.BATTLE_TIME_CLEAR	:
			case PurchaseType.SOL_GET_ODDS_UP	:
			case PurchaseType.CARD_GET_ODDS_UP	:
			case PurchaseType.BOOK_EXT			:
			case PurchaseType.RAID_POINT_HEAL	:
				var immediateCommand = service as ProtocolService.BuyImmediateEffect;
				TDDataManager.instance.userData.SetBuyImmediateEffectResponse(immediateCommand);
				// When the purchase was opened because of a shortage, it returns PURCHASED instead
				// of showing a result screen.
				if( dialog.isShortage ){
					return PurchaseType.PURCHASED;
				}
				return PurchaseType.RESULT;
			case PurchaseType.ITEM	:
				var withcard = service as ProtocolService.BuyShopItemOne;
				var itemdata = TDDataManager.instance.userData.SetBuyShopItemOneResponse(withcard,dialog.item);
				if( dialog.isShortage ){
					return PurchaseType.PURCHASED;
				}
				return PurchaseType.RESULT;
			default								:	break;
		}
		// Types without a request, including NONE and RESULT, fall through to RETURN.
		return PurchaseType.RETURN;
	}
}
