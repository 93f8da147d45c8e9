/*
 * Extension methods on ShopConfirmType that hold the shop confirm dialog's per-mode behaviour: its
 * title and message strings, which buttons and labels it shows, and what each button press
 * returns. A press of Buy or Use goes through OnBuy or OnUse to CreteRequest, which registers a
 * named listener on the given object and sends a buy, use or open-set request, returning NONE when
 * a request goes out and RETURN otherwise. RecieveResponse then stores the reply in TDDataManager
 * and returns RESULT. RESULT mode reads dialog.prevType to pick its title, and SetupDialog also
 * reads prevType to decide whether to replace the top message.
 */
using UnityEngine;

/// <summary>
/// ショップ遷移分岐用拡張クラス
/// </summary>
public static class ShopConfirmTypeExt
{
	/// <summary>
	/// タイトルテキスト
	/// </summary>
	/// <param name="type">ダイアログの表示タイプ</param>
	public static string title(this ShopConfirmType type,ShopConfirmDialog dialog)
	{
		// Each type maps to a fixed title, except RESULT, which takes the title of
		// dialog.prevType; unlisted types give an empty string.
		switch (type) 
		{
		case ShopConfirmType.BUY:
			return "道具購買";
		case ShopConfirmType.USE:
			return "道具使用";
		case ShopConfirmType.ERROR_ORB:
			return "寶珠不足";
		case ShopConfirmType.ERROR_FRIEND:
			return "友情點數不足";
		case ShopConfirmType.ERROR_VM:
			return "金幣不足";
		case ShopConfirmType.ERROR_RURU:
			return "露露之淚不足";
		case ShopConfirmType.RESULT:
			string temp_string = string.Empty;
			//プレビリアスタイプの情報でタイトルモードを変更する
			temp_string = title (dialog.prevType,dialog);

			return temp_string;
		default:
			return string.Empty;
		}
	}
	/// <summary>
	/// メッセージのテキスト
	/// </summary>
	/// <param name="type">ダイアログの表示タイプ</param>
	public static string messageText(this ShopConfirmType type,ShopConfirmDialog dialog)
	{
		// Fixed message per type; RESULT returns the title of dialog.prevType rather than a
		// message, and unlisted types give an empty string.
		switch (type) 
		{
		case ShopConfirmType.BUY:
			return "已購買道具。";
		case ShopConfirmType.USE:
			return "已使用道具。";
		case ShopConfirmType.ERROR_ORB:
			return "購買寶珠嗎？"+"\n"+"寶珠可使用在召喚、體力回復、"+"\n"+"以及重置戰鬥時間。";
		case ShopConfirmType.ERROR_FRIEND:
			return "友情點數、可由通關任務"+"\n"+"以及協助好友獲得。";
		case ShopConfirmType.ERROR_VM:
			return "金幣、可由通關任務"+"\n"+"以及販售卡片獲得。";
		case ShopConfirmType.ERROR_RURU:
			return "露露之淚可由變換卡片獲得。";
		case ShopConfirmType.RESULT:
			string temp_string = string.Empty;
			temp_string = title (dialog.prevType,dialog);
			
			return temp_string;
		default:
			return string.Empty;
		}
	}
	
	/// <summary>
	/// ダイアログの確認ボタンの下のメッセージ
	/// </summary>
	/// <param name="type">ダイアログの表示タイプ</param>
	public static string ConButtomMessage(this ShopConfirmType type,ShopConfirmDialog dialog)
	{
		//購買数と使用数
		var tem_string = string.Empty;
		// Both counts stay 0 for any type other than BUY or USE, so the check below passes but the
		// inner switch adds nothing and the result is empty.
		int userItemNum = 0;
		int itemNum = 0;
		var itemName = string.Empty;
		switch (type) {
		case ShopConfirmType.BUY:
			itemName = dialog.buyType;
			userItemNum = dialog.userNum;
			itemNum = dialog.buyNum;
			break;
		case ShopConfirmType.USE:
			itemName = dialog.buyType;
			userItemNum = dialog.userNum;
			itemNum = dialog.buyNum;
			break;
		default:
			break;
		}
		
		// A negative difference yields an empty string. For example, BUY with userNum 5 and buyNum
		// 2 gives the line with 5→3, while buyNum 7 gives nothing.
		if( userItemNum-itemNum>=0)
		{
			switch (type) {
			case ShopConfirmType.BUY:
				tem_string = "確認購買？";
				tem_string += string.Format ("\n所持{0}數:{1}→{2}",itemName,userItemNum,userItemNum - itemNum);
				break;
			case ShopConfirmType.USE:
				tem_string = "確認使用？";
				// USE shows a drop of exactly one from the owned count, whatever buyNum holds, yet
				// buyNum still decides whether this text appears.
				tem_string += string.Format ("\n所持{0}數:{1}→{2}",itemName,userItemNum,userItemNum - 1);

				break;
			default:
				break;
			}
		}
		
		return tem_string;
	}

	/// <summary>
	/// ダイアログのセットアップ処理
	/// </summary>
	public static void SetupDialog(this ShopConfirmType type,ShopConfirmDialog dialog)
	{
		// Each case sets the active state of the buttons and labels itself; types not listed fall
		// to default and leave the dialog as it was.
		string script = string.Empty;
		switch (type) 
		{
		case ShopConfirmType.BUY:
			//ボタンのアクティブ状態
			dialog._buyButton.gameObject.SetActiveRecursively (true);
			dialog._useButton.gameObject.SetActiveRecursively (false);
			dialog._errorButton.gameObject.SetActiveRecursively (false);
			dialog._orbButton.gameObject.SetActiveRecursively (false);
			//プロダクトのアイテムのアイコンアクティブ状態
			dialog._itemIcon.gameObject.SetActiveRecursively (true);
			dialog._itemIcon.spriteName = dialog.widgetData.iconName ;
			dialog._itemNameLabel.gameObject.SetActiveRecursively (true);
			dialog._itemNameLabel.text = dialog.widgetData.itemName;
			dialog._detailDescLabel.gameObject.SetActiveRecursively (true);
			dialog._detailDescLabel.text = dialog.widgetData.detailDesc;
			//ダイアログの情報を分ける処理
			dialog._confirmMessageLabel.gameObject.SetActiveRecursively (true);
			script = "確認購買？";

			// Same count text as ConButtomMessage for BUY, but written without its negative check,
			// so 5 owned and 7 bought shows 5→-2.
			script += string.Format ("\n所持{0}數:{1}→{2}", dialog.buyType, dialog.userNum, dialog.userNum - dialog.buyNum	);
			dialog._confirmMessageLabel.text = script;
			dialog._topMessageLabel.gameObject.SetActiveRecursively (false);
			break;
		case ShopConfirmType.USE:
			//ボタンのアクティブ状態
			dialog._useButton.gameObject.SetActiveRecursively (true);
			dialog._buyButton.gameObject.SetActiveRecursively (false);
			dialog._errorButton.gameObject.SetActiveRecursively (false);
			dialog._orbButton.gameObject.SetActiveRecursively (false);
			//プロダクトのアイテムのアイコンアクティブ状態
			dialog._itemIcon.gameObject.SetActiveRecursively (true);
			dialog._itemIcon.spriteName = dialog.widgetData.iconName ;
			dialog._itemNameLabel.gameObject.SetActiveRecursively (true);
			dialog._itemNameLabel.text = dialog.widgetData.itemName;
			dialog._detailDescLabel.gameObject.SetActiveRecursively (true);
			dialog._detailDescLabel.text = dialog.widgetData.detailDesc;
			//ダイアログの情報を分ける処理
			dialog._confirmMessageLabel.gameObject.SetActiveRecursively (true);
			script = "確認使用？";
			// USE shows only the counts, without the item name, and subtracts one from userNum.
			script += string.Format ("\n所持數:{0}→{1}",  dialog.userNum, dialog.userNum - 1	);
			dialog._confirmMessageLabel.text = script;
			dialog._topMessageLabel.gameObject.SetActiveRecursively (false);
			break;
		case ShopConfirmType.ERROR_ORB:
			//ボタンのアクティブ状態
			dialog._errorButton.gameObject.SetActiveRecursively (false);
			dialog._buyButton.gameObject.SetActiveRecursively (false);
			dialog._useButton.gameObject.SetActiveRecursively (false);
			dialog._noButton.gameObject.SetActiveRecursively (true);
			dialog._orbButton.gameObject.SetActiveRecursively (true);
			//プロダクトのアイテムのアイコン非アクティブ状態
			dialog._itemIcon.gameObject.SetActiveRecursively (false);
			dialog._itemNameLabel.gameObject.SetActiveRecursively (false);
			dialog._detailDescLabel.gameObject.SetActiveRecursively (false);
			//ダイアログの情報を分ける処理
			dialog._confirmMessageLabel.gameObject.SetActiveRecursively (false);
			dialog._topMessageLabel.gameObject.SetActiveRecursively (true);
			dialog._topMessageLabel.text = type.messageText (dialog);
			break;
		case ShopConfirmType.ERROR_FRIEND:
		case ShopConfirmType.ERROR_RURU:
		case ShopConfirmType.ERROR_VM:
		case ShopConfirmType.RESULT:
		case ShopConfirmType.RETURN:
		case ShopConfirmType.NONE:
			//ボタンのアクティブ状態
			dialog._errorButton.gameObject.SetActiveRecursively (true);
			dialog._buyButton.gameObject.SetActiveRecursively (false);
			dialog._useButton.gameObject.SetActiveRecursively (false);
			dialog._noButton.gameObject.SetActiveRecursively (true);
			dialog._orbButton.gameObject.SetActiveRecursively (false);
			//プロダクトのアイテムのアイコン非アクティブ状態
			dialog._itemIcon.gameObject.SetActiveRecursively (false);
			dialog._itemNameLabel.gameObject.SetActiveRecursively (false);
			dialog._detailDescLabel.gameObject.SetActiveRecursively (false);
			//ダイアログの情報を分ける処理
			dialog._confirmMessageLabel.gameObject.SetActiveRecursively (false);
			dialog._topMessageLabel.gameObject.SetActiveRecursively (true);
			// When the previous mode was USE or BUY, the top label keeps its current text instead
			// of getting this type's message.
			if (dialog.prevType != ShopConfirmType.USE && dialog.prevType != ShopConfirmType.BUY) {
				dialog._topMessageLabel.text = type.messageText (dialog);
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// 購買ボタンタップ後の処理分け
	/// </summary>
	/// <param name="type">ダイアログの表示タイプ</param>
	/// <param name="gameObject">ゲームオブジェクト</param>
	/// <returns></returns>
	public static ShopConfirmType OnBuy(this ShopConfirmType type,GameObject gameObject, ShopConfirmDialog dialog)
	{
		// Only a dialog in BUY mode sends a request; any other mode returns RETURN.
		switch (type) {
		case ShopConfirmType.BUY:
			return CreteRequest(type,gameObject, dialog);
		default:
			return ShopConfirmType.RETURN;
		}
	}
	/// <summary>
	/// 使用ボタンタップ後の処理分け
	/// </summary>
	/// <param name="type">ダイアログの表示タイプ</param>
	/// <param name="gameObject">ゲームオブジェクト</param>
	/// <returns></returns>
	public static ShopConfirmType OnUse(this ShopConfirmType type,GameObject gameObject, ShopConfirmDialog dialog)
	{
		//通信を作る
		switch (type) {
		// Only a dialog in USE mode sends a request; any other mode returns RETURN.
		case ShopConfirmType.USE:
			return CreteRequest(type,gameObject, dialog);
		default:
			return ShopConfirmType.RETURN;
		}
	}

	/// <summary>
	/// エラーボタンタップ後の処理分け
	/// </summary>
	/// <param name="type">ダイアログのタイプ</param>
	/// <param name="gameObject">ゲームオブジェクト</param>
	/// <returns></returns>
	public static ShopConfirmType OnErro(this ShopConfirmType type,GameObject gameObject)
	{
		// Every type gives RETURN.
		switch (type) {
		default:
			return ShopConfirmType.RETURN;
		}
	}
	/// <summary>
	/// Noボタンタップ後の処理分け
	/// </summary>
	/// <param name="type">ダイアログのタイプ</param>
	/// <param name="gameObject">ゲームオブジェクト</param>
	/// <returns></returns>
	public static ShopConfirmType OnNo(this ShopConfirmType type,GameObject gameObject)
	{
		// Every type gives RETURN.
		switch (type) {
		default:
			return ShopConfirmType.RETURN;
		}
	}


	/// <summary>
	/// Create request for server.
	/// 目的別にリクエスト情報を作って送信する
	/// </summary>
	/// <param name="type"> ショップ遷移判別の変数 <see cref=" ShopConfirmType"/>.</param>
	/// <returns> 次の遷移タイプを返す<see cref="ShopConfirmType"/>.</returns>
	/// <param name="gameObject">ゲームオブジェクト</param>
	public static ShopConfirmType CreteRequest(this ShopConfirmType type, GameObject gameObject, ShopConfirmDialog dialog) {
		// Stays null for types other than BUY and USE, which then return RETURN without sending.
		ProtocolService.ProtocolServiceBase service = null;
		switch (type) {
		case ShopConfirmType.BUY:
			ProtocolService.BuyProductsItemsService  bpis = new ProtocolService.BuyProductsItemsService ();
			bpis.request.itemId = dialog.widgetData.itemId;
			bpis.request.category = dialog.widgetData.category;
			//プロトコルマネージャに通信先とメソッド名を入れて結果をもらう
			TDProtocolManager.AddProtocolListener (bpis.protocolId, gameObject, "OnReceiveBuyProductsItemsService");
			service = bpis;
			break;
		case ShopConfirmType.USE:
			//アイテム使用の処理
			if (dialog.widgetData.isSetItem == 0) {	
				ProtocolService.UsePossessedItemsService upis = new ProtocolService.UsePossessedItemsService ();
				upis.request.itemId = dialog.widgetData.itemId;
				upis.request.category = dialog.widgetData.category;
				TDProtocolManager.AddProtocolListener (upis.protocolId, gameObject, "OnReceiveUsePossessedItemsService");
				service = upis;
			} else {
				//花火アイテムの処理
				ProtocolService.OpenSetItemsService osis = new ProtocolService.OpenSetItemsService ();
				osis.request.itemId = dialog.widgetData.itemId;
				osis.request.category = dialog.widgetData.category;
				TDProtocolManager.AddProtocolListener (osis.protocolId, gameObject, "OnReceiveOpenSetItemsService");
				service = osis;
			}
			break;
		}
		//通信を飛ばす
		if (service != null) {
			// NONE tells the caller the request is in flight and the dialog should wait for the
			// reply.
			TDProtocolManager.Request (service,IndicatorPosition.Center);
			return ShopConfirmType.NONE;
		}else
			return ShopConfirmType.RETURN;
	}

	/// <summary>
	/// 通信結果の保存をここで行う
	/// </summary>
	/// <returns>The response.</returns>
	/// <param name="type">type.</param>
	public static ShopConfirmType RecieveResponse(this ShopConfirmType type, ProtocolService.ProtocolServiceBase service,ShopConfirmDialog dialog = null)
	{

		// The type must match the one that sent the request, since each case casts service to that
		// request's class.
		switch (type) {
		case ShopConfirmType.BUY:
			ProtocolService.BuyProductsItemsService bpis = service as ProtocolService.BuyProductsItemsService;
			TDDataManager.instance.productItemsData.SetProductItemsData (bpis.response.productItems);
			TDDataManager.instance.userData.SetUserInfo (bpis.response.userInfo);
			return ShopConfirmType.RESULT;

		case ShopConfirmType.USE:
			// Uses the same isSetItem test as CreteRequest to pick the cast, so dialog must not be
			// null here and widgetData must not change between request and reply.
			if (dialog.widgetData.isSetItem == 0) {
				ProtocolService.UsePossessedItemsService upis = service as ProtocolService.UsePossessedItemsService;
				TDDataManager.instance.possessedItemsData.SetPossessedItemsData (upis.response.possessedItems);
				TDDataManager.instance.userData.SetUserInfo (upis.response.userInfo);
				return ShopConfirmType.RESULT;
			} else {
				ProtocolService.OpenSetItemsService osis = service as ProtocolService.OpenSetItemsService;
				// The open-set reply updates only the possessed items, not the user info.
				TDDataManager.instance.possessedItemsData.SetPossessedItemsData (osis.response.possessedItems);
				return ShopConfirmType.RESULT;
			}
		default:
			return ShopConfirmType.RETURN;
		}
	}

}
