/*
 * A confirmation dialog for buying or using shop items, whose text and buttons come from extension
 * methods on its ShopConfirmType field type. OnEnable fills in the title and confirm message, and
 * the button handlers ask type for a result and slide the dialog out only when that result is
 * RETURN. Each response handler re-enables its button, removes this object's protocol listeners,
 * marks prevType as NEXT and passes the response to RecieveResponse. A RESULT hands off to
 * nextDialog, sliding this dialog out and the next one in; any other result just slides this one
 * out. Each BlockControl(true) before a slide is paired with BlockControl(false) in
 * OnEndAnimation.
 */
using UnityEngine;
using System;

//! 購入・使用確認ダイアログ
public class ShopConfirmDialog : MonoBehaviour
{
	/// <summary>
	/// Kept on after a slide only when a BUY or USE dialog has just handled a response, and turned
	/// off on every other close.
	/// </summary>
	public GameObject mask;					//!< マスク
	public UILabel   _title;				//!< 題目ラベル

	public	UISprite	_itemIcon;	//!< アイテムアイコン
	public	UILabel 	_itemNameLabel;	//!< 名称
	public	UILabel 	_detailDescLabel;//!< 説明文
	
	public UILabel       _confirmMessageLabel;	//!< 確認文ラベル
	public UILabel       _topMessageLabel;	//!< 説明文ラベル
   	public UIButton      _buyButton;		//!< 購入ボタン
   	public UIButton      _useButton;		//!< 使用ボタン
   	public UIButton      _errorButton;	//!< ご破算ボタン
   	public UIButton      _noButton;			//!< NOボタン
	
	public string buyType		= string.Empty;
	/// <summary>
	/// When a response yields RESULT, this dialog gets type RESULT and this dialog's type as
	/// prevType, so it must be set before any response arrives.
	/// </summary>
	public ShopConfirmDialog nextDialog = null;
	/// <summary>
	/// Slid in by OnBuyOrb as this dialog closes.
	/// </summary>
	public S105_OrbPurchase orbPuchase	= null;
	/// <summary>
	/// Read by the purchase response handler, where its category picks the extra gift-box line, so
	/// it must be set before a buy response arrives.
	/// </summary>
	public ProtocolStruct.WidgetItems widgetData	= null;
	
	public int userNum = 0;
	public int buyNum = 0;
	/// <summary>
	/// Set to true by the use and open-set response handlers; nothing in this class resets it.
	/// </summary>
	public bool isReload = false;
	public	UIButton      _orbButton;		//!< 宝珠購入ボタン

	public ShopConfirmType	type		= ShopConfirmType.NONE;
	/// <summary>
	/// NEXT marks that a response has been handled; OnEnable turns it back to NONE.
	/// </summary>
	public ShopConfirmType	prevType		= ShopConfirmType.NONE;
	
	//----------------------------------------------------------
	//! 生成時処理
	//----------------------------------------------------------
	private void OnEnable ()
	{
		// A NEXT left from an earlier response is cleared so it does not carry into this showing.
		if( prevType == ShopConfirmType.NEXT ){
			prevType = ShopConfirmType.NONE;
		}
		mask.SetActiveRecursively(true);
		_title.text = type.title(this);
		type.SetupDialog(this);
		_confirmMessageLabel.text = type.ConButtomMessage(this);
	}
	
	// スキルガチャパーチェス
	private void OnReceiveBuyProductsItemsService(CommonProtocolEvent protocolEvent)
	{
		// The response has arrived, so the buy button accepts taps again.
		_buyButton.collider.enabled = true;
		
		prevType = ShopConfirmType.NEXT;
		// Listeners for this object are removed before the result is handled, so a later request
		// needs a fresh listener.
		TDProtocolManager.RemoveProtocolListener( gameObject );
		ShopConfirmType type = this.type.RecieveResponse( protocolEvent.protocolService,this);
		TDSceneManager.instance.BlockControl(true);
		if( type == ShopConfirmType.RESULT ){
			// Both fields are set before the slide animation enables nextDialog, since its
			// OnEnable reads type and passes the dialog to build its title and buttons.
			nextDialog.prevType	= this.type;
			nextDialog.type	= type;
			nextDialog._topMessageLabel.text = "已購買道具。";
			
			// Categories 3 and 4 get an extra line about the gift box.
			if( this.widgetData.category == 4 || this.widgetData.category == 3 ) {
				nextDialog._topMessageLabel.text += "\n卡片已發送至主頁的禮物箱中";
			}
			
			var anim = TDActiveAnimation.Play(GetComponent<Animation>(),"S104_Card_Slide",AnimationOrTween.Direction.Forward,
												AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
			
			anim = TDActiveAnimation.Play(nextDialog.GetComponent<Animation>(),"S104_Card_Slide",AnimationOrTween.Direction.Reverse,
												AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
			// anim now holds nextDialog's animation, so OnEndAnimation runs when the incoming
			// dialog finishes its slide. It is still this instance's method, though, and it checks
			// this dialog's type and prevType.
			anim.onFinished = OnEndAnimation;
		}
		else {
			// On any result other than RESULT, this dialog hides its mask and slides out with no
			// follow-up dialog.
			mask.SetActiveRecursively(false);
			var anim = TDActiveAnimation.Play(GetComponent<Animation>(),"S104_Card_Slide",AnimationOrTween.Direction.Forward,
												AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
			anim.onFinished = OnEndAnimation;
		}
	}
	
	// スキル使用
	private void OnReceiveUsePossessedItemsService(CommonProtocolEvent protocolEvent)
	{
		_useButton.collider.enabled = true;
		
		prevType = ShopConfirmType.NEXT;
		// isReload is set only by the use-type handlers, not by the purchase handler.
		isReload = true;
		TDProtocolManager.RemoveProtocolListener( gameObject );
		ShopConfirmType type = this.type.RecieveResponse( protocolEvent.protocolService,this);
		TDSceneManager.instance.BlockControl(true);
		if( type == ShopConfirmType.RESULT ){
			nextDialog.prevType	= this.type;
			nextDialog.type	= type;
			nextDialog._topMessageLabel.text = "已使用道具。";
			var anim = TDActiveAnimation.Play(GetComponent<Animation>(),"S104_Card_Slide",AnimationOrTween.Direction.Forward,
												AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
			anim = TDActiveAnimation.Play(nextDialog.GetComponent<Animation>(),"S104_Card_Slide",AnimationOrTween.Direction.Reverse,
												AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
			anim.onFinished = OnEndAnimation;
		}
		else {
			mask.SetActiveRecursively(false);
			var anim = TDActiveAnimation.Play(GetComponent<Animation>(),"S104_Card_Slide",AnimationOrTween.Direction.Forward,
												AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
			anim.onFinished = OnEndAnimation;
		}
	}
	
	// 合成アイテム使用
	private void OnReceiveOpenSetItemsService(CommonProtocolEvent protocolEvent)
	{
		_useButton.collider.enabled = true;
		
		prevType = ShopConfirmType.NEXT;
		isReload = true;
		TDProtocolManager.RemoveProtocolListener( gameObject );
		ShopConfirmType type = this.type.RecieveResponse( protocolEvent.protocolService,this);
        // command is null when the response is of another type, and then no item lines are added.
        ProtocolService.OpenSetItemsService command = protocolEvent.protocolService as ProtocolService.OpenSetItemsService;
		TDSceneManager.instance.BlockControl(true);
		if( type == ShopConfirmType.RESULT ){
			nextDialog.prevType	= this.type;
			nextDialog.type	= type;
			nextDialog._topMessageLabel.text = "已使用道具。";
            if( command != null ){
                // Each opened item adds one line of its name and counts, for example 2 before and
                // 5 after gives 2個→5個.
                foreach( var item in command.response.getOpneItems ){
                    string itemName = string.Format("{0} {1}個→{2}個",item.itemName,item.beforeItemNum,item.afterItemNum );
                    nextDialog._topMessageLabel.text += "\n" + itemName;
                }
            }
			var anim = TDActiveAnimation.Play(GetComponent<Animation>(),"S104_Card_Slide",AnimationOrTween.Direction.Forward,
												AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
			anim = TDActiveAnimation.Play(nextDialog.GetComponent<Animation>(),"S104_Card_Slide",AnimationOrTween.Direction.Reverse,
												AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
			anim.onFinished = OnEndAnimation;
		}
		else {
			mask.SetActiveRecursively(false);
			var anim = TDActiveAnimation.Play(GetComponent<Animation>(),"S104_Card_Slide",AnimationOrTween.Direction.Forward,
												AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
			anim.onFinished = OnEndAnimation;
		}
	}
	
	
	//! 購入ボタン押下
	private void OnBuy()
	{
		// Only RETURN closes the dialog, and any other result leaves it as it is.
		var result = type.OnBuy(gameObject,this);
		if( result == ShopConfirmType.RETURN ){
			TDSceneManager.instance.BlockControl(true);
			mask.SetActiveRecursively(false);
			var anim = TDActiveAnimation.Play(GetComponent<Animation>(),"S104_Card_Slide",AnimationOrTween.Direction.Forward,
																	AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
			anim.onFinished = OnEndAnimation;
		}
	}
	//! 使用ボタン押下
	private void OnUse()
	{
		var result = type.OnUse(gameObject,this);
		if( result == ShopConfirmType.RETURN ){
			TDSceneManager.instance.BlockControl(true);
			mask.SetActiveRecursively(false);
			var anim = TDActiveAnimation.Play(GetComponent<Animation>(),"S104_Card_Slide",AnimationOrTween.Direction.Forward,
																	AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
			anim.onFinished = OnEndAnimation;
		}
	}
	//! エラーボタン押下
	private void OnErro()
	{
		// The error button takes the same OnNo path as the no button and closes the same way.
		var result = type.OnNo(gameObject);
		CommonDebug.Log("ON_Erro:"+type+"->"+result);
		if( result == ShopConfirmType.RETURN ){
			TDSceneManager.instance.BlockControl(true);
			mask.SetActiveRecursively(false);
			var anim = TDActiveAnimation.Play(GetComponent<Animation>(),"S104_Card_Slide",AnimationOrTween.Direction.Forward,
																	AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
			anim.onFinished = OnEndAnimation;
		}
	}
	//! 宝珠購入ボタン押下
	private void OnBuyOrb()
	{
		// Closes like the no button, then slides orbPuchase in, so that field must be set.
		var result = type.OnNo(gameObject);
		CommonDebug.Log("OnBuyOrb:"+type+"->"+result);
		if( result == ShopConfirmType.RETURN ){
			TDSceneManager.instance.BlockControl(true);
			mask.SetActiveRecursively(false);
			var anim = TDActiveAnimation.Play(GetComponent<Animation>(),"S104_Card_Slide",AnimationOrTween.Direction.Forward,
																	AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
			anim.onFinished = OnEndAnimation;
			
			TDActiveAnimation.Play(orbPuchase.GetComponent<Animation>(),"S104_Card_Slide",AnimationOrTween.Direction.Reverse,
												AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
		}
	}
	
	//! NOボタン押下
	private void OnNo()
	{
		var result = type.OnNo(gameObject);
		CommonDebug.Log("ON_NO:"+type+"->"+result);
		if( result == ShopConfirmType.RETURN ){
			TDSceneManager.instance.BlockControl(true);
			mask.SetActiveRecursively(false);
			var anim = TDActiveAnimation.Play(GetComponent<Animation>(),"S104_Card_Slide",AnimationOrTween.Direction.Forward,
																	AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
			anim.onFinished = OnEndAnimation;
		}
	}
	
	/// <summary>
	/// Runs once the slide ends and releases the input block taken before the slide.
	/// </summary>
	private void OnEndAnimation(TDActiveAnimation anim)
	{
		CommonDebug.Log ("OnEndAnimation");
		TDSceneManager.instance.BlockControl(false);
		// BUY or USE with NEXT means a response was just handled, so the mask stays on; every
		// other combination hides it.
		if( type == ShopConfirmType.BUY  && prevType == ShopConfirmType.NEXT ){
			mask.SetActiveRecursively(true);
		}
		else if( type == ShopConfirmType.USE  && prevType == ShopConfirmType.NEXT ){
			mask.SetActiveRecursively(true);
		}
		else {
			mask.SetActiveRecursively(false);
		}
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
