/*
 * Maps each RewardType to the sprites, sizes and icon stack counts used for login-bonus icons, and
 * drives the present-receipt dialog. Display helpers fill an S109_PresentDialog's labels, icon,
 * separator and buttons from its type, prevType, present and gainCardNum. The button and response
 * methods return the next RewardType: None while a request is pending, RESULT after a response,
 * RETURN to go back, and EXIT to leave. A RESULT dialog mostly delegates to its prevType, so it
 * shows the same reward that was just confirmed.
 */
using UnityEngine;

/// <summary>
/// 報酬種別の拡張メソッド
/// </summary>
public static class RewardTypeExt {
	// スプライトフレーム取得
	public static string GetSpriteName(this RewardType type,TDLoginBonusData lbData){
		string spriteName;
		switch(type){
		case RewardType.VM:
			// 金貨
			spriteName = "flame_ue_sol";
			break;
		case RewardType.Orb:
			// 寶珠
			spriteName = "flame_ue_aube";
			break;
		case RewardType.FriendPt:
			// 友情
			spriteName = "p15_icon_yujo";
			break;
		case RewardType.Item:
		case RewardType.Skill:
			// Item and Skill both look up SkillMap by lbData.value. An iconId of 7 is zero-padded
			// by D3 to "skillitem_007", and a missing entry gives an empty name.
			SkillMap skillMap = SkillMap.GetSkill(lbData.value);
			spriteName = skillMap != null ? string.Format("skillitem_{0:D3}", skillMap.iconId) : string.Empty;
			break;
		
		case RewardType.Card:
			// Card gets no sprite name here.
			spriteName = "";//カードはテクスチャでやるっぽ
			break;
		case RewardType.EventPoint:
			spriteName = "ep_icon";
			break;
		case RewardType.LivePoint:
			spriteName = "icon_lp";
			break;
		default:
			// マッピングのないものはここに来る
			spriteName = "p29_flame_question";
			break;
		}
		return spriteName;
	}

	// スプライト縦横取得
	public static Vector3 GetSpriteSize(this RewardType type){
		Vector3 frameSize;
		switch(type){
		case RewardType.VM:
			// 金貨
			frameSize = new Vector3(39.0f, 42.0f, 0);
			break;
		case RewardType.Orb:
			// 寶珠
			frameSize = new Vector3(42.0f, 42.0f, 0);
			break;
		case RewardType.FriendPt:
			// 友情
			frameSize = new Vector3(49.0f, 36.0f, 0);
			break;
		case RewardType.Item:
		case RewardType.Skill:
			frameSize = new Vector3(70.0f, 70.0f, 0);
			break;
		case RewardType.Card:
			frameSize = Vector3.one;
			break;
		case RewardType.EventPoint:
			// The Vector2 is implicitly widened to a Vector3 with z = 0.
			frameSize = new Vector2(70f, 60f);
			break;
		case RewardType.LivePoint:
			frameSize = new Vector2(70f, 60f);
			break;
		default:
			frameSize = new Vector3(37.0f, 58.0f, 0);
			break;
		}
		return frameSize;
	}
	
		// 縦に何個連ねるか
	public static int GetShowableIconsLastIndex(this RewardType type,TDLoginBonusData lbData){
		int index = 0;
		switch(type){
		case RewardType.VM:
			// 金貨
			index = lbData.count / 500;
			break;
		case RewardType.Orb:
			// 寶珠
			index = (lbData.count) - 1;
			break;
		case RewardType.FriendPt:
			// 友情
			index = lbData.count / 500;
			break;
		case RewardType.EventPoint:
			index = lbData.count / 500;
			break;
		case RewardType.LivePoint:
			index = lbData.count / 500;
			break;
		default:
			index = 0;
			break;
		}
		return (index > 4) ? 4 : index;
	}


	/// <summary>
	/// Returns the display name shown as the dialog's top message. RESULT and ALL are not listed,
	/// so they return an empty string.
	/// </summary>
	public static string Name(this RewardType type,ProtocolService.PresentInfo present){
		string result = "";
		switch(type){
		case RewardType.VM:
			// 金貨
			result = "金幣";
			break;
		case RewardType.Item:
			// Item and Skill names come from the ItemMap entry for present.itemId.
			ItemMap itemMap = ItemMap.GetItem(present.itemId);
			result = itemMap.name;
			
			break;
		case RewardType.Orb:
			result = "寶珠";
			break;
		case RewardType.Card:
			CardMap cardMap = CardMap.GetCard(present.itemId);
			// Falls back to a generic card label when no CardMap entry exists.
			result = cardMap != null ? cardMap.cardName : "卡片";
			break;
		case RewardType.Skill:
			ItemMap itemMap2 = ItemMap.GetItem(present.itemId);
			result = itemMap2.name;
			break;
		case RewardType.FriendPt:
			// 友情
			result = "友情";
			break;
		case RewardType.EventPoint:
			result = "活動點數";
			break;
		case RewardType.LivePoint:
			result = "LP點數";
			break;
		}
		return result;
	}

	/// <summary>
	/// Item, Skill and any unlisted type return an empty sprite name.
	/// </summary>
	public static string IconName(this RewardType type, ProtocolService.PresentInfo present){
		string result = "";
		switch(type){
		case RewardType.VM:
			result = "flame_ue_sol";//金幣
			break;
		case RewardType.Orb:
			result = "flame_ue_aube";//寶珠
			break;
		case RewardType.Card:
			result = "flame_ue_card";
			break;
		case RewardType.FriendPt:
			// 友情
			result = "p15_icon_yujo";
			break;
		case RewardType.EventPoint:
			result = "ep_icon";
			break;
		case RewardType.LivePoint:
			result = "icon_lp";
			break;
		}
		return result;
	}

	/// <summary>
	/// Item, Skill and unlisted types keep the zero vector. SetupIcon multiplies this size by 1.73,
	/// so VM's 78×84 becomes about 134.9×145.3.
	/// </summary>
	public static Vector2 IconSize(this RewardType type, ProtocolService.PresentInfo presnet){
		Vector2 result = new Vector2();
		switch(type){
		case RewardType.VM:
			result = new Vector2(78.0f, 84.0f); //flame_ue_sol
			break;
		case RewardType.FriendPt:
			// 友情
			result = new Vector2(90.0f, 70.0f); //p15_icon_yujo
			break;
		case RewardType.Orb:
			result = new Vector2(90.0f, 90.0f); //flame_ue_aube
			break;
		case RewardType.EventPoint:
			result = new Vector2(70f, 60f);
			break;
		case RewardType.LivePoint:
			result = new Vector2(70f, 60f);
			break;
		}
		return result;
	}

	/// <summary>
	/// Decides which atlas the dialog's icon uses.
	/// </summary>
	public static bool IsSkill(this RewardType type, ProtocolService.PresentInfo present){
		switch(type){
		case RewardType.Item:
			// An Item counts as a skill only if its ItemMap entry exists and its type equals
			// TDItemType.Skill.
			ItemMap itemMap = ItemMap.GetItem(present.itemId);
			// かつ スキルの場合のみ
			if(itemMap != null){
				return itemMap.type == (int)TDItemType.Skill;
			}else{
				return false;
			}
		case RewardType.Skill:
			// 無条件
			return true;
		}
		return false;
	}

	public static string Num(this RewardType type, ProtocolService.PresentInfo present){
		switch(type){
		case RewardType.VM:
		case RewardType.Item:
		case RewardType.Orb:
		case RewardType.Card:
		case RewardType.Skill:
		case RewardType.FriendPt:
		case RewardType.EventPoint:
		case RewardType.LivePoint:
			// Every real reward type reports the present's itemNum. RESULT and ALL fall through to
			// "0".
			return present.itemNum.ToString();
		}
		return "0";
	}
	
	// トップメッセージを取得
	public static string TopMessage(this RewardType type, S109_PresentDialog dialog){
		string result = "";
		switch(type){
		case RewardType.VM:
		case RewardType.Item:
		case RewardType.Orb:
		case RewardType.Card:
		case RewardType.Skill:
		case RewardType.FriendPt:
		case RewardType.EventPoint:
		case RewardType.LivePoint:
			result = type.Name(dialog.present);
			break;
		// 完了ダイアログ
		case RewardType.RESULT:
			// A RESULT dialog repeats the name of the reward it follows. A result that follows ALL
			// has no top message.
			if(dialog.prevType != RewardType.ALL){
				result = dialog.prevType.TopMessage(dialog);
			}
			break;
		}
		return result;
	}

	// 真ん中メッセージを取得
	public static string MiddleMessage(this RewardType type, S109_PresentDialog dialog){
		string result = "";
		
		switch(type){
		case RewardType.Card:
			// 完了の時だけ数量を書き換える
			if(dialog.type == RewardType.RESULT){
				result = string.Format("數量：{0}", dialog.gainCardNum.ToString());
			}else{
				result = string.Format("數量：{0}", type.Num(dialog.present));
			}
			break;
		case RewardType.VM:
		case RewardType.Item:
		case RewardType.Orb:
		case RewardType.Skill:
		case RewardType.FriendPt:
		case RewardType.EventPoint:
		case RewardType.LivePoint:
			result = string.Format("數量：{0}", type.Num(dialog.present));
			break;
		case RewardType.RESULT:
			// A result that follows a single reward shows that reward's quantity. A result that
			// follows ALL shows the everything-received text.
			if(dialog.prevType != RewardType.ALL){
				result = dialog.prevType.MiddleMessage(dialog);
			}else{
				result = "全部道具收取";
			}
			break;
		case RewardType.ALL:
			result = "全部禮物\n一鍵收取嗎？";
			break;
		}
		return result;
	}

	// 下メッセージを取得
	public static string ButtomMessage(this RewardType type, S109_PresentDialog dialog){
		string result = "";
		switch(type){
		case RewardType.VM:
		case RewardType.Item:
		case RewardType.Orb:
		case RewardType.Card:
		case RewardType.Skill:
		case RewardType.FriendPt:
		case RewardType.EventPoint:
		case RewardType.LivePoint:
			result = "收取此道具嗎？";
			break;
		case RewardType.RESULT:
			// A result that follows ALL leaves the bottom message empty.
			if(dialog.prevType != RewardType.ALL){
				result = "道具已收取";
			}
			break;
		}
		return result;
	}

	public static void SetupSeparate(this RewardType type, S109_PresentDialog dialog){
		switch(type){
		case RewardType.ALL:
			// The separator is hidden for the receive-all confirmation and for its result, and
			// shown for everything else.
			dialog.separate.gameObject.SetActiveRecursively(false);
			break;
		case RewardType.RESULT:
			if(dialog.prevType == RewardType.ALL){
				dialog.separate.gameObject.SetActiveRecursively(false);
			}else{
				dialog.separate.gameObject.SetActiveRecursively(true);
			}
			break;
		default:
			dialog.separate.gameObject.SetActiveRecursively(true);
			break;
		}
	}

		// 真ん中アイコンの設定
	public static void SetupIcon(this RewardType type, S109_PresentDialog dialog){
		switch(type){
		case RewardType.Card:
			dialog.icon.gameObject.SetActiveRecursively(false);
			dialog.card.gameObject.SetActiveRecursively(true);
			// カードのテクスチャ
			dialog.card.LoadTexture(dialog.present.itemId, Card.CardSize.M, false);
			break;
		case RewardType.VM:
		case RewardType.Item:
		case RewardType.Orb:
		case RewardType.Skill:
		case RewardType.FriendPt:
		case RewardType.EventPoint:
		case RewardType.LivePoint:
			dialog.icon.spriteName = type.IconName(dialog.present);
			// The size is scaled up by 1.73 from IconSize.
			dialog.icon.transform.localScale = type.IconSize(dialog.present) * 1.73f;
			dialog.icon.gameObject.SetActiveRecursively(true);
			// カードではないテクスチャ
			dialog.card.UnloadTexture();
			dialog.card.gameObject.SetActiveRecursively(false);
			break;
		case RewardType.RESULT:
			// A result dialog delegates to prevType. If prevType is ALL, this lands in the default
			// case and both icon and card are hidden.
			dialog.prevType.SetupIcon(dialog);
			break;
		default:
			dialog.icon.gameObject.SetActiveRecursively(false);
			// カードではないテクスチャ
			dialog.card.UnloadTexture();
			dialog.card.gameObject.SetActiveRecursively(false);
			break;
		}
	}

	// ボタンの設定
	public static void SetupButton(this RewardType type, S109_PresentDialog dialog){
		switch(type){
		case RewardType.VM:
		case RewardType.Item:
		case RewardType.Orb:
		case RewardType.Card:
		case RewardType.Skill:
		case RewardType.FriendPt:
		case RewardType.EventPoint:
		case RewardType.LivePoint:
		case RewardType.ALL:
			// Confirmation dialogs (every reward type and ALL) show Yes/No. RESULT and anything
			// else show a single OK labelled as a back button.
			dialog.okButton.gameObject.SetActiveRecursively(false);
			dialog.yesButton.gameObject.SetActiveRecursively(true);
			dialog.noButton.gameObject.SetActiveRecursively(true);
			dialog.yesLabel.text = "是";
			dialog.noLabel.text = "否";
			break;
		default:
			dialog.okButton.gameObject.SetActiveRecursively(true);
			dialog.yesButton.gameObject.SetActiveRecursively(false);
			dialog.noButton.gameObject.SetActiveRecursively(false);
			dialog.okLabel.text = "返回";
			break;
		}
	}

	public static RewardType OnYes(this RewardType type, GameObject gameObject, S109_PresentDialog dialog){
		switch(type){
		case RewardType.VM:
		case RewardType.Item:
		case RewardType.Orb:
		case RewardType.Card:
		case RewardType.Skill:
		case RewardType.FriendPt:
		case RewardType.EventPoint:
		case RewardType.LivePoint:
		case RewardType.ALL:
			// Sends the receive request, so the caller gets None (waiting) or RETURN.
			return CreteRequest(type, gameObject, dialog);
		default:
			return RewardType.RETURN;
		}
	}

	public static RewardType OnNo(this RewardType type, GameObject gameObject){
		switch(type){
		default:
			// No is always a plain return, whatever the type.
			return RewardType.RETURN;
		}
	}

	public static RewardType OnOk(this RewardType type, GameObject gameObject, S109_PresentDialog dialog){
		switch(type){
		case RewardType.RESULT:
			// Only the result of a receive-all exits the screen. Every other OK goes back.
			if(dialog.prevType == RewardType.ALL){
				return RewardType.EXIT;
			}
			break;
		}
		return RewardType.RETURN;
	}


	/// <summary>
	/// Builds a ReceivePresent request, registers this gameObject's OnReceivePresent as its
	/// listener, and sends it. The listener is registered before Request so the response has
	/// somewhere to go.
	/// </summary>
	public static RewardType CreteRequest(this RewardType type, GameObject gameObject, S109_PresentDialog dialog){
		ProtocolService.ProtocolServiceBase service = null;
		switch(type){
		case RewardType.VM:
		case RewardType.Item:
		case RewardType.Orb:
		case RewardType.Card:
		case RewardType.Skill:
		case RewardType.FriendPt:
		case RewardType.EventPoint:
		case RewardType.LivePoint:
			ProtocolService.ReceivePresent rp = new ProtocolService.ReceivePresent();
			rp.request.presentId = dialog.present.presentId;
			TDProtocolManager.AddProtocolListener(rp.protocolId, gameObject, "OnReceivePresent");
			service = rp;
			break;
		case RewardType.ALL:
			ProtocolService.ReceivePresent rp2 = new ProtocolService.ReceivePresent();
			// Receive-all sends presentId 0 instead of a specific present's id.
			rp2.request.presentId = 0;
			TDProtocolManager.AddProtocolListener(rp2.protocolId, gameObject, "OnReceivePresent");
			service = rp2;
			break;
		}
		if(service!=null){
			TDProtocolManager.Request(service);
			// None means a request is in flight and the dialog waits for OnReceivePresent. RETURN
			// is given only when no request was built.
			return RewardType.None;
		}else{
			return RewardType.RETURN;
		}
	}

	public static RewardType RecieveResponse(this RewardType type, ProtocolService.ProtocolServiceBase service, S109_PresentDialog dialog = null){
		switch(type){
		case RewardType.VM:
		case RewardType.Item:
		case RewardType.Orb:
		case RewardType.Card:
		case RewardType.Skill:
		case RewardType.FriendPt:
		case RewardType.EventPoint:
		case RewardType.LivePoint:
		case RewardType.ALL:
			ProtocolService.ReceivePresent service_ = (service as ProtocolService.ReceivePresent);
			// Hands the response to userData, then tells the caller to move on to a RESULT dialog.
			TDDataManager.instance.userData.SetReceivePresentResponse(service_);
			return RewardType.RESULT;
		default:
			return RewardType.RETURN;
		}
	}
}
