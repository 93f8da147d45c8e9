/*
 * Shows a confirmation dialog for a gacha draw, built from the `info` assigned to it, then sends
 * the draw request and starts the result animation. `OnEnable` uses the number of draws the player
 * can pay for to pick one of four layouts, and `ChangeGachaUIShow` shows or hides the single,
 * multi and step-up control groups to match. `OnEnter` records in flags which button was pressed
 * and sends a request addressed to this object. `OnReceivePlayGacha` reads those same flags to
 * choose the animation that receives the cards. Input stays blocked from the tap until an error
 * dialog appears or the hide animation ends.
 */
using UnityEngine;
using System;

public class S105_GachaConfirm : MonoBehaviour
{
	public UILabel title ;				//タイトル
	public UILabel message ;
	public UIGrid messageGrid ;			//メッセージ用のグリッド
	
	public UIPanel tenNeedPanel;		//10回ガチャ消費パネル
	public UILabel tenNeedLabel;		//10回ガチャ消費量
	
	public UIPanel tenAfterPanel;		//10回ガチャ消費後パネル
	public UILabel tenAfterLabel;		//10回ガチャ消費量
	public UILabel tenTitleLabel;		//10回ガチャタイトルラベル

	
	public UIPanel onceNeedPanel;		//1回ガチャ消費パネル
	public UILabel onceNeedLabel;		//1回ガチャ消費量

	public UIPanel onceAfterPanel;		//1回ガチャ消費後パネル
	public UILabel onceAfterLabel;		//1回ガチャ消費量
	
	public UIPanel stepNeedPanel;		//階段提升ガチャ消費パネル
	public UILabel stepNeedLabel;		//階段提升ガチャ消費量

	public UIPanel stepAfterPanel;		//階段提升ガチャ消費後パネル
	public UILabel stepAfterLabel;		//階段提升ガチャ消費量
	
	public UIButton enterButton;		//実行ボタン
	public UIButton stepButton;			//実行ボタン
	public UILabel enterLabel;			//実行ラベル
	
	public UIButton enter10Button;		//10連ガチャ実行ボタン
	public UILabel enter10Label;		//10連ガチャ実行ボタン

	
	public UIButton returnButton;			//戻るボタン


	//Animateデザインリソース
	public Animation gachaAnim ;

	//MenuAnim
	public Animation menuAnim ;
	
	//1回召喚の結果
	public S105_Animation_Gacha onceAnimation ;
	
	//10回召喚の結果
	public S105_Animation_Gacha tenAnimation ;


	
	/// <summary>
	/// Backing field for `info`; assigning through the property keeps `_gachaType` in step, so
	/// `info` must be set before the object is enabled because `OnEnable` reads its members.
	/// </summary>
	private S105_GachaInfo _info ;			//ガチャ情報

	
	/// <summary>
	/// Set by `OnEnter` and read again in `OnReceivePlayGacha`, where `_isOnceGacha` decides
	/// whether `onceAnimation` or `tenAnimation` gets the cards.
	/// </summary>
	private bool _isOnceGacha ;				//1回ガチャフラグ
	
	private bool _isTenGacha ;				//10回ガチャフラグ
	
	private bool _isStepGacha ;				//階段提升召喚フラグ
	
	public UIButton orbPurchaseButton ;//ガチャの支払いに使用するギャルボを購入するボタン
	
	public GameObject gachaFooter;

	
	////////// public member method	///////////////////////////////	
	/// <summary>
	/// ガチャ情報プロパティ.
	/// </summary>
	public S105_GachaInfo info
	{
		get{ return _info ; }
		set
		{ 
			// Acts only on a change, so assigning the same instance again leaves `_gachaType`
			// alone; null resets it to NONE.
			if( _info != value )
			{
				_info = value ;
				
				if( _info != null ) _gachaType = _info.type ;
				else				_gachaType = GachaType.NONE ;
			}
		}
	}
	
	
	/// <summary>
	/// Written only by the `info` setter, as a copy of `info.type`.
	/// </summary>
	private GachaType _gachaType = GachaType.NONE ;
	/// <summary>
	/// ガチャ　タイプ取得.
	/// </summary>
	public GachaType gachaType
	{
		get{ return _gachaType ; }
	}
	
	
	/// <summary>
	/// 有効化時処理.
	/// </summary>
	void OnEnable()
	{
		// Number of draws the current balance of `info.buyType` covers at `info.price`.
		int executeNumber = BuyTypeExt.executeNum(info.buyType, info.price);//実行回数
		// 10連は1回にする（決定済み、キャラ召喚チケットのみ）
		if( gachaType != GachaType.NONE && (1 < executeNumber && executeNumber < 10) )
		{
			// For example, 5 affordable draws on a non-NONE type are shown as one draw; with type
			// NONE the 5 stays and falls to the final branch.
			executeNumber = 1 ;
		}
		
		// Zero or fewer draws: all three control groups are hidden and only the shortage message
		// shows, with the purchase button only for Orb payment.
		if( executeNumber <= 0 )						//消化不能
		{
		    title.text = "召喚確認";
			message.text = System.String.Format( "\n" + info.buyType.buyTypeString() + "不足。" );
			
			//ガチャ操作UIを非表示にさせる.
			ChangeGachaUIShow( false, false, false ) ;
			
			//ギャルボ購入ボタン
			if ( info.buyType == BuyType.Orb )
			{
				//表示します
				orbPurchaseButton.gameObject.SetActiveRecursively( true ) ;				
			}
			else
			{
				//表示しません
				orbPurchaseButton.gameObject.SetActiveRecursively( false ) ;				
			}
		}
		else if( executeNumber == 1 )					//1回
		{
			//階段提升召喚
			if( info.type == GachaType.STEPUP )
			{
				title.text = "階段提升召喚確認";
				message.text = "\nStep " + info.stepCount.ToString() + "\n階段提升召喚設置？";
				
				stepNeedLabel.text = GachaTypeExt.needStepupString( gachaType, info.buyType, info.price, 1 );
				stepAfterLabel.text = GachaTypeExt.afterStepupString( gachaType, info.buyType, info.price, 1 );
				
				// Every step-up layout moves the step button to this same fixed position.
				stepButton.gameObject.transform.localPosition = new Vector3( -170, -175, -1 ) ;
				enterLabel.text = "召喚";
				
				//ガチャ操作UIを非表示にさせる.
				ChangeGachaUIShow( false, false, true ) ;
			}
			else
			{
				title.text = "召喚確認";
				// The remaining count is recomputed with `executeNum` and appended to the type's
				// own message.
				message.text = GachaTypeExt.message( gachaType, info.buyType, info.price ) + System.String.Format("\n尚有{0}次可進行召喚",info.buyType.executeNum(info.price));
				
				onceNeedLabel.text = GachaTypeExt.needString( gachaType, info.buyType, info.price, 1 );
				onceAfterLabel.text = GachaTypeExt.afterString( gachaType, info.buyType, info.price, 1 );
				enterLabel.text = "１次";
				
				//ガチャ操作UIを表示させる.
				ChangeGachaUIShow( true, false, false ) ;
			}
		}
		else if( executeNumber >= 10 )					//10連以上
		{
			//階段提升召喚
			if( info.type == GachaType.STEPUP )
			{
				title.text = "階段提升召喚確認";
				message.text = "\nStep " + info.stepCount.ToString() + "\n階段提升召喚嗎？";
				
				stepNeedLabel.text = GachaTypeExt.needStepupString( gachaType, info.buyType, info.price, 1 );
				stepAfterLabel.text = GachaTypeExt.afterStepupString( gachaType, info.buyType, info.price, 1 );
				
				stepButton.gameObject.transform.localPosition = new Vector3( -170, -175, -1 ) ;
				enterLabel.text = "召喚";

				//ガチャ操作UIを非表示にさせる.
				ChangeGachaUIShow( false, false, true ) ;
			}
			else
			{
				title.text = "連續召喚確認";
				// The multi-draw labels are fixed at 10, so 25 affordable draws still show the
				// cost of 10.
				message.text = GachaTypeExt.messageCount( gachaType, info.buyType, info.price, 10 );
				
				tenNeedLabel.text = GachaTypeExt.needString( gachaType, info.buyType, info.price, 10 );
				tenAfterLabel.text = GachaTypeExt.afterString( gachaType, info.buyType, info.price, 10 );
				
				onceNeedLabel.text = GachaTypeExt.needString( gachaType, info.buyType, info.price, 1 );
				onceAfterLabel.text = GachaTypeExt.afterString( gachaType, info.buyType, info.price, 1 );
				
				tenTitleLabel.text = "10次：消費";
				enter10Label.text = "10次召喚";
				enterLabel.text = "1次";
				
				//ガチャ操作UIを表示させる.
				ChangeGachaUIShow( true, true, false) ;
			}
		}
		else														//10未満
		{
			//階段提升召喚
			if( info.type == GachaType.STEPUP )
			{
				title.text = "階段提升召喚確認";
				message.text = "\nStep " + info.stepCount.ToString() + "\n階段提升召喚嗎？";
				
				stepNeedLabel.text = GachaTypeExt.needStepupString( gachaType, info.buyType, info.price, 1 );
				stepAfterLabel.text = GachaTypeExt.afterStepupString( gachaType, info.buyType, info.price, 1 );
				
				stepButton.gameObject.transform.localPosition = new Vector3( -170, -175, -1 ) ;
				enterLabel.text = "召喚";

				//ガチャ操作UIを非表示にさせる.
				ChangeGachaUIShow( false, false, true ) ;
			}
			else
			{
				// `executeNumber` is 2 to 9 here, which only happens when `gachaType` is NONE,
				// because the earlier check turns that range into 1 otherwise.
				title.text = "召喚確認";
				message.text = GachaTypeExt.messageCount( gachaType, info.buyType, info.price, executeNumber );
				
				tenNeedLabel.text = GachaTypeExt.needString( gachaType, info.buyType, info.price, executeNumber );
				tenAfterLabel.text = GachaTypeExt.afterString( gachaType,  info.buyType, info.price, executeNumber );
				
				onceNeedLabel.text = GachaTypeExt.needString( gachaType, info.buyType, info.price, 1 );
				onceAfterLabel.text = GachaTypeExt.afterString( gachaType, info.buyType, info.price, 1 );
				
				// The labels use the exact count, for example 7 giving a 7-draw title and button.
				tenTitleLabel.text = executeNumber.ToString() + "次：消費";
				enter10Label.text = executeNumber.ToString() + "連召喚";
				enterLabel.text = "1次";
				
				//ガチャ操作UIを表示させる.
				ChangeGachaUIShow(true, true, false);
			}
		}
		
		//請購買以太幣的按鈕設置為不可見
		if( executeNumber > 0 )
		{
			// Hides the purchase button whenever at least one draw is affordable; the zero branch
			// set it itself.
			orbPurchaseButton.gameObject.SetActiveRecursively( false ) ;
		}
		
		//値の変化を反映させるため.
		messageGrid.repositionNow = true ;
	}
	
	///<summary>
	//ガチャ操作UIを表示・非表示の切り替えをさせる.
	///</summary>
	void ChangeGachaUIShow( bool isOne, bool isTen, bool isStepup )
	{
		//有効・無効の切り替え
		onceNeedPanel.gameObject.SetActiveRecursively( isOne );
		// Each group's need panel, after panel and button are toggled together, so a group is
		// either fully visible or fully hidden.
		onceAfterPanel.gameObject.SetActiveRecursively( isOne );
		enterButton.gameObject.SetActiveRecursively( isOne ); 
		
		//有効・無効の切り替え
		tenNeedPanel.gameObject.SetActiveRecursively( isTen );
		tenAfterPanel.gameObject.SetActiveRecursively( isTen );
		enter10Button.gameObject.SetActiveRecursively( isTen ); 
		
		//有効・無効の切り替え
		stepNeedPanel.gameObject.SetActiveRecursively( isStepup );
		stepAfterPanel.gameObject.SetActiveRecursively( isStepup );
		stepButton.gameObject.SetActiveRecursively( isStepup ); 
	}
	
	/////////////////////////　イベント　///////////////////////
	/// <summary>
	/// 実行ボタン押下時処理.
	/// </summary>
	void OnEnter( GameObject obj )
	{
		//Footerはタップを止めます
		gachaFooter.GetComponent<S105_GachaFooter>().scrollEnable = false;
		// Scrolling is stopped and the footer tween is played backward to hide it;
		// `S105_GachaConfirmReturnButton.OnFinishReturn` restores both.
		TweenPosition tweenFooter = gachaFooter.GetComponent<TweenPosition>();
		//Footerを非表示にする
		tweenFooter.Play( false );

		// Released in `OnReceivePlayGacha` on a failing status, or by `OnFinishedHideAnimation`
		// after a successful draw.
		TDSceneManager.instance.BlockControl( true );
		
		//どのボタンが押されたかを判定する
		if( obj == stepButton.gameObject )
		{
			_isOnceGacha = false ;
			_isTenGacha = false ;
			_isStepGacha = true ;
		}
		else if( obj == enterButton.gameObject )
		{
			_isOnceGacha = true ;
			_isTenGacha = false ;
			_isStepGacha = false ;
		}
		else if( obj == enter10Button.gameObject )
		{
			// The multi-draw button only clears the other two flags, which sends the request
			// building into the final else branch below.
			_isOnceGacha = false ;
			_isStepGacha = false ;
		}
		
		
		ProtocolService.ProtocolServiceBase request;// リクエストプロトコル.

		if( _isOnceGacha )
		{
			// A single draw passes `gachaId` in both id positions, while step-up uses
			// `stepupGachaId` with `stepupStepId`.
			request = GachaTypeExt.CreteRequest( gachaType, gameObject, info.gachaId, 1, info.gachaId );
		}
		else if( _isStepGacha )
		{
			request = GachaTypeExt.CreteRequest( gachaType, gameObject, info.stepupGachaId, 1, info.stepupStepId );
		}
		else
		{
			// Recomputed from the current balance with the same 2-to-9 rule as `OnEnable`, plus a
			// cap, so 25 becomes 10 and 7 on type NONE stays 7.
			int executeNumber = info.buyType.executeNum( info.price ) ;//実行回数
			
			if( gachaType != GachaType.NONE && (1 < executeNumber && executeNumber < 10) )
			{
				executeNumber = 1 ;
			}
			else if( executeNumber > 10 )
			{
				executeNumber = 10 ;
			}
			
			if( _isStepGacha )
			{
				request = GachaTypeExt.CreteRequest( gachaType, gameObject, info.innerGachaId, executeNumber, info.stepupStepId );
			}
			else
			{
				request = GachaTypeExt.CreteRequest( gachaType, gameObject, info.gachaId, executeNumber, info.gachaId );
			}
		}
		
		// リクエスト送信.
		request.isUseDefaultStatusErrorHandler = false;
		// The default status error handler is turned off, so a non-zero status is shown by the
		// dialog branch of `OnReceivePlayGacha`.
		TDProtocolManager.Request( request, IndicatorPosition.Center );
	}
	
	
	/// <summary>
	/// ガチャ実行終了時受信処理.
	/// </summary>
	void OnReceivePlayGacha( CommonProtocolEvent protocolEvent )
	{
		// 重複を防ぐために必ずリスナーは削除.
		TDProtocolManager.RemoveProtocolListener( gameObject );
		
		// A status of 0 means success; any other value goes to the error dialog.
		int status = GachaTypeExt.GetProtocolStatus( gachaType, protocolEvent.protocolService );	//プロトコルによるリザルトコード取得
		if ( 0 == status )	// 正常
		{		
			
			// プロトコル解析.
			ProtocolStruct.CardInfo[] resultCards = GachaTypeExt.RecieveResponse( gachaType, protocolEvent.protocolService ) ;
			
			// `presents` may be null; it is still passed to `SetPresentData`, and only the log
			// checks for null.
			ProtocolStruct.GachaPresent[] presents = GachaTypeExt.RecieveResponsePresents( gachaType, protocolEvent.protocolService ) ;

			TDDataManager manager = TDDataManager.instance;
			TDGachaData gachaData = manager.gachaData;
			//ガチャデータの更新
			gachaData.SetPresentData( presents );
			
			if ( presents != null )
			{
				CommonDebug.Log( String.Format( "ガチャプレゼントリザルトカウント:{0}", presents.Length ) ) ;
			}

			//1次和10次召喚的動畫
			if( _isOnceGacha )
			{
				// Only one animation holds cards at a time; every draw other than a single one,
				// step-up included, uses `tenAnimation`.
				onceAnimation.cardInfo = resultCards;
				tenAnimation.cardInfo = null;
			}
			else
			{
				onceAnimation.cardInfo = null;
				tenAnimation.cardInfo = resultCards ;
			}

			//選択したメニューを隠す
			S105_GachaMenu menuTop = NGUITools.FindInParents<S105_GachaMenu>( gameObject );
			if( menuTop != null )
			{
				menuTop.ClearGachaMenu();
			}
			
			
			// Info画面が隠れるアニメーションの再生
			TDActiveAnimation animation = TDActiveAnimation.Play(
				this.GetComponent("Animation") as Animation,
				"S104_Card_Slide",
				AnimationOrTween.Direction.Forward,
				AnimationOrTween.EnableCondition.EnableThenPlay,
				AnimationOrTween.DisableCondition.DisableAfterForward );
			
			// Unblocks input only after this panel has finished sliding away.
			animation.onFinished = this.OnFinishedHideAnimation;

			TDActiveAnimation.Play(
				menuAnim,
				"S104_Card_Slide",
				AnimationOrTween.Direction.Forward,
				AnimationOrTween.EnableCondition.EnableThenPlay,
				AnimationOrTween.DisableCondition.DisableAfterForward );
			
			// `gachaAnim` plays in reverse while this panel and the menu slide forward.
			TDActiveAnimation.Play(
				gachaAnim,
				"S104_Card_Slide",
				AnimationOrTween.Direction.Reverse,
				AnimationOrTween.EnableCondition.EnableThenPlay,
				AnimationOrTween.DisableCondition.DisableAfterForward );

			// Both result objects are deactivated before `PlayGacha` is called on the chosen one.
			onceAnimation.gameObject.SetActiveRecursively( false ) ;
			tenAnimation.gameObject.SetActiveRecursively( false ) ;
			//召喚結果のアニメーション再生
			S105_Animation_Gacha anim = _isOnceGacha ? onceAnimation : tenAnimation ;
			anim.PlayGacha() ;
		}
		else
		{
			// ダイアログの表示
			TDSceneManager.instance.ShowProtocolStatusDialog((int)protocolEvent.protocolService.resultCode, status, null, null); 
			// On failure, input is unblocked at once, since no hide animation will run.
			TDSceneManager.instance.BlockControl( false );
		}		
	}
	
	/// <summary>
	/// インフォメーションのアニメーションが終わったら呼ばれます.
	/// </summary>
	void OnFinishedHideAnimation( TDActiveAnimation anim )
	{
		TDSceneManager.instance.BlockControl( false );
	}
	
	/// <summary>
	/// 10回ガチャが実行可能かの判定.
	/// </summary>
	public bool isActive( GameObject obj )
	{
		// The `obj` argument is ignored; the result depends only on `gachaType`, `_info.buyType`
		// and `_info.price`.
		return GachaTypeExt.isPlay10Gacha( gachaType, _info.buyType, _info.price );
	}
	
	
	
	/// <summary>
	/// シーン遷移
	/// </summary>
	public void OnTapOrbPurchase()
	{
		// Taps are ignored while a protocol request is in progress.
		if( TDProtocolManager.isWorking ){
			return;
		}
		
		TDSceneRoot scene = TDSceneManager.instance.GetScene( TDSceneId.S105_Shop_Orb );
		// The scene changes only when the orb shop scene is not already loaded, and `Gacha` is
		// recorded as its current entry before the change.
		if (scene == null)
		{
			S105_Shop_Orb.currentScene = S105_Shop_Orb.CurrentScene.Gacha;
			TDSceneManager.instance.ChangeScene( TDSceneId.S105_Shop_Orb, null );
		}
		
	}
	
	
}
