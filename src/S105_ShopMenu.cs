/*
 * Runs the shop screen. OnEnable hides the panels. The OnStartScene coroutine then fetches shop
 * data through the protocol layer, plays the level-up present and first-visit dialogs when needed,
 * and slides the menu and navi character into place. Only after all that are the buttons enabled.
 * Left-menu selections open purchase cards, and each category method fills the item grid with a
 * filtered slice of productItems while CoBuyItmeLayout swaps in the buy layout. OnReturn reads
 * returnType to choose between restoring the top layout and leaving for MyPage. Flags such as
 * isWaiting, endPresentAnime and endFirstShopAnime hold coroutines in loops until a callback
 * clears them, and the navi character plays random voice lines on show, touch and idle, drawn from
 * pools that depend on shop level and date.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ProtocolEnum;
using ProtocolService;
using ProtocolStruct;


/// <summary>
/// 商店メニュー.
/// </summary>
public class S105_ShopMenu : MonoBehaviour {
	/// <summary>
	/// ゴールド購入丸ダイアログ
	/// </summary>
	public S105_PurchaseDialog purchaseDialog;
	
	/// <summary>
	/// オーブ購入
	/// </summary>
	public S105_OrbPurchase orbPuchase;

	/// <summary>
	/// アイテム購入
	/// </summary>
	public S105_ItemPurchaseMenu itemPurchaseMenu;

	/// <summary>
	/// First-visit dialog. OnStartScene plays it in reverse to open it, waits until
	/// OnFrstDialogReturn clears endFirstShopAnime, then plays it forward to close and disable it.
	/// </summary>
	[SerializeField]
	private Animation _firstShopDialog ;

	/// <summary>
	/// ネームラベル
	/// </summary>
	[SerializeField]
	private UILabel _label_Name;

	/// <summary>
	/// 商店主ラベル
	/// </summary>
	[SerializeField]
	private UILabel _label_ShopTitle;

	/// <summary>
	/// Filled in OnStartScene with the shop level from shopData.shoplevel.
	/// </summary>
	[SerializeField]
	private UILabel _label_ShopLevel;

	/// <summary>
	/// Menu window root. OnStartScene tweens it to y -215 to show the shop, and OnReturn tweens it
	/// to y -317 when leaving.
	/// </summary>
	[SerializeField]
	private GameObject _obj_MenuList;

	/// <summary>
	/// Visible in the top shop layout and hidden by CoBuyItmeLayout while a category list is shown.
	/// </summary>
	[SerializeField]
	private GameObject _obj_ViewList;

	/// <summary>
	/// シャップレベルスライダー
	/// </summary>
	[SerializeField]
	private UISlider _shopLevelSlider;

	/// <summary>
	/// 視聴可能グリッド
	/// </summary>
	[SerializeField]
	private UIGrid _viewIcon;

	/// <summary>
	/// Shown only in the top shop layout. OnStartScene and CoShopLayout turn it on, and
	/// CoBuyItmeLayout turns it off.
	/// </summary>
	[SerializeField]
	private S102_NotifyIcon _possessedItemsIcon;

	/// <summary>
	/// One tween per category button, each used by the matching ShowCategoryMenuN. The selected
	/// button is raised to y 20 and its parent UIButton disabled, so the current category cannot be
	/// picked again until another one resets it.
	/// </summary>
	[SerializeField]
	private TweenPosition _categoryMenu1Tween;

	[SerializeField]
	private TweenPosition _categoryMenu2Tween;

	[SerializeField]
	private TweenPosition _categoryMenu3Tween;

	[SerializeField]
	private TweenPosition _categoryMenu4Tween;

	[SerializeField]
	private TweenPosition _categoryMenu5Tween;

	[SerializeField]
	private TweenPosition _categoryMenu6Tween;

	[SerializeField]
	private TweenPosition _categoryMenu7Tween;

	/// <summary>
	/// All category tweens. Every category method and CoShopLayout tweens each one back to the
	/// origin over 0.3 s and re-enables its parent UIButton, so each tween's parent is expected to
	/// carry a UIButton.
	/// </summary>
	[SerializeField]
	private List<TweenPosition> _tweends;

	/// <summary>
	/// 商店商品一覧グリッド.
	/// </summary>
	[SerializeField]
	private TDUIGridContainer _itemContainer;

	/// <summary>
	/// 各種回復一覧.
	/// </summary>
	[SerializeField]
	private GameObject _VariousRecoveryList;

	/// <summary>
	/// 商店右一覧.
	/// </summary>
	[SerializeField]
	private UIPanel _RightPanel;

	/// <summary>
	/// 確認ダイアログ.
	/// </summary>
	[SerializeField]
	private ShopConfirmDialog _shopConfirmDialog;

	/// <summary>
	/// フリーサイズメニュータイトル.
	/// </summary>
	[SerializeField]
	private UISprite _sprite_Menu_Title;

	/// <summary>
	/// プレゼント画面GameObjectキャッシュ
	/// </summary>
	public Animation gachaPresentPanel;

	/// <summary>
	/// 会話待機時間の残り
	/// </summary>
	private float _idleTime;

	/// <summary>
	/// Set true by OnStartScene just before it waits, and cleared by OnFrstDialogReturn to release
	/// that wait.
	/// </summary>
	private bool endFirstShopAnime = false;

	/// <summary>
	/// Set true by OnStartScene before the present animation starts, and cleared by
	/// OnFinishedCloseAnimation when the animation ends.
	/// </summary>
	private bool endPresentAnime = false;
	/// <summary>
	/// 取得処理待ち中.
	/// </summary>
	private bool isWaiting = false;

	/// <summary>
	/// ボタン活性.
	/// </summary>
	private bool _isEnabledButtons = false;

	/// <summary>
	/// 戻る処理用.
	/// </summary>
	private bool returnType = false;

	/// <summary>
	/// メニュー切り替え中.
	/// </summary>
	private bool menuSwitching = false;

	/// <summary>
	/// 会話開始待ち時間(秒)
	/// </summary>
	private static float IdleTalkTime = 120.0f;

	/// <summary>
	/// Runs on every enable and returns the screen to its hidden starting state. Buttons stay
	/// disabled until OnStartScene or CoSetMenuWindow turns them back on, and the scene manager and
	/// navi character are null-checked here.
	/// </summary>
	private void OnEnable() {
		_isEnabledButtons = false;
		_shopLevelSlider.sliderValue = 0f;
		_viewIcon.gameObject.SetActiveRecursively(false);
		_VariousRecoveryList.SetActiveRecursively(false);
		_RightPanel.gameObject.SetActiveRecursively(false);

		// The orb button collider stays off while the shop is open. OnReturn turns it back on
		// before leaving.
		if (TDSceneManager.instance != null) {
			TDSceneManager.instance.OrbBtnCollider(false);
			TDSceneManager.instance.ShowHeader();
			TDSceneManager.instance.HideFooter();
		}
		if (NaviCharacter.main != null) {
			NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
		}

	}

	/// <summary>
	/// 商店左一覧.
	/// </summary>
	/// <param name="obj"></param>
	private void OnSelect(object obj) {
		// Any sender that is not an S105_ShopMenuButton is ignored.
		S105_ShopMenuButton ShopMenuBtn = obj as S105_ShopMenuButton;
		if (ShopMenuBtn != null) {
			switch (ShopMenuBtn.type) {
			case PurchaseType.ORB:
				// With the Taiwan billing setting on, no orb card is shown. A player with an
				// bribetor balance of 0 is sent to the S110_Chain scene instead, and any other
				// player opens the SDK billing screen.
				if (!TDSystemSetting.instance.isObraRoBilling) {
					//オーブ購入カード
					TDActiveAnimation.Play(
						orbPuchase.GetComponent<Animation>(),
						"S104_Card_Slide",
						AnimationOrTween.Direction.Reverse,
						AnimationOrTween.EnableCondition.EnableThenPlay,
						AnimationOrTween.DisableCondition.DisableAfterForward);
				} else {
					// ゲームポイント課金を起動
					if(TDDataManager.instance.userData.bribetor == 0){
						TDSceneManager.instance.ChangeScene(TDSceneId.S110_Chain , "ralbenor");
					}else{
						// ゲームポイント課金を起動
						FenvaVel.ObraRo.Ins.RegisterCallBack( FenvaVel.ObraRo_PROTOCOL.BILLING, OnBillingFinish);
						FenvaVel.ObraRo.Ins.Open( FenvaVel.ObraRo_PROTOCOL.BILLING );
					
					}
				
				}
				
				break;
			// Slides this menu's own card out (forward) and the item purchase card in (reverse).
			case PurchaseType.ITEM:
				//アイテム購入カード
				TDActiveAnimation.Play(
					GetComponent<Animation>(),
					"S104_Card_Slide",
					AnimationOrTween.Direction.Forward,
					AnimationOrTween.EnableCondition.EnableThenPlay,
					AnimationOrTween.DisableCondition.DisableAfterForward);
				TDActiveAnimation.Play(
					itemPurchaseMenu.GetComponent<Animation>(),
					"S104_Card_Slide",
					AnimationOrTween.Direction.Reverse,
					AnimationOrTween.EnableCondition.EnableThenPlay,
					AnimationOrTween.DisableCondition.DisableAfterForward);
				break;
			// Every other purchase type goes to the gold dialog. The type is copied first so the
			// dialog knows which purchase it is opening for.
			default:
				//金貨カード
				purchaseDialog.type = ShopMenuBtn.type;
				TDActiveAnimation.Play(
					purchaseDialog.GetComponent<Animation>(),
					"S104_Card_Slide",
					AnimationOrTween.Direction.Reverse,
					AnimationOrTween.EnableCondition.EnableThenPlay,
					AnimationOrTween.DisableCondition.DisableAfterForward);
				break;
			}
		}
	}
	
	/// <summary>
	/// 課金コールバック.
	/// </summary>
	/// <param name="result">Result.</param>
	/// <param name="value">Value.</param>
	/// <param name="message">Message.</param>
	public void OnBillingFinish(FenvaVel.ObraRo_RESULT result , string value , string message)
	{
		CommonDebug.Log("S105_ShopMenu OnBillingFinish");
	}
	

	/// <summary>
	/// メニューを戻る時に呼びます.
	/// </summary>
	public	void ReturnShopMenu()
	{
		// 会話中断
		NaviCharacter.main.HideBalloon();
		
		// ウィンドウ表示
		StartCoroutine(CoSetMenuWindow());
	}

	/// <summary>
	/// 戻る処理.
	/// </summary>
	private void OnReturn() {
		// returnType is false in the top shop layout, so a back press leaves for MyPage. It is
		// true after a category opened the buy layout, so a back press restores the top layout
		// through CoShopLayout instead.
		if (returnType == false) {
			//購入処理
			if (_isEnabledButtons == false) {
				// Back is ignored while buttons are disabled. That covers the time before the
				// entry sequence finishes and any press after a first accepted back press.
				return;
			}
			
			// Cleared first so that repeated presses during the exit return early instead of
			// starting a second scene change.
			_isEnabledButtons = false;
			TDSceneManager.instance.BlockControl(true);
			
			// The touch voice and the OnShowFinished subscription are removed so that the navi
			// character does not talk or react after the shop has begun closing.
			DetachTouchVoice(NaviCharacter.main);
			NaviCharacter.main.onShowFinished -= OnShowFinished;
			NaviCharacter.main.StopVoice();
			NaviCharacter.main.balloonOffset = new Vector3(0f,0f,0f);
			NaviCharacter.main.HideBalloon();
			
			// Slides the menu list down to y -317 over 0.5 s.
			TweenPosition tween = TweenPosition.Begin(_obj_MenuList.gameObject, 0.5f, new Vector3(0,-317,0));
			tween.method = UITweener.Method.EaseInOut;
			
			TDSceneManager.instance.MoveBaseHeader();
			TDSceneManager.instance.OrbBtnCollider(true);
			TDSceneManager.instance.BlockControl(false);

			// CoChengeNaviCharacter swaps the navi character back and then changes to MyPage.
			StartCoroutine(CoChengeNaviCharacter());

		} else {
			//購入処理以外
			StartCoroutine(CoShopLayout());
		}
	}
	
	/// <summary>
	/// Entry sequence. It fetches shop data, plays the present animation, moves the menu and
	/// header, shows the navi character, fills the labels and gauge, plays the first-visit dialog,
	/// then shows the icons and enables the buttons. Control is blocked throughout except while a
	/// dialog or animation needs input.
	/// </summary>
	IEnumerator OnStartScene()
	{
		TDSceneManager.instance.BlockControl(true);
		// On an error status, OnReceiveGetShopInfo shows the status dialog and leaves isWaiting
		// true, so this coroutine does not continue past here.
		yield return StartCoroutine(GetShopInfos());

		//GameObject中のプレゼントをすべて受け取る処理を呼ぶ
		if (TDDataManager.instance.shopData.shopPresents != null && TDDataManager.instance.shopData.shopPresents.Count > 0)
		{
			//プレゼントアニメ用
			TDSceneManager.instance.BlockControl(false);
			// The flag is set before the animation starts so its finish callback can clear it.
			// Control is unblocked for the duration of the present animation.
			endPresentAnime = true;
			OnReceiveLevelUpPresent();
			while (endPresentAnime)
			{
				yield return 0;
			}
			TDSceneManager.instance.BlockControl(true);

		}

		// Waits for any scene-manager animation to finish before moving the menu.
		while(TDSceneManager.instance.isPlayingAnimation)
		{
			yield return 0;
		}
			
//			メニューウィンドウ下に
		TweenPosition tweenPos = TweenPosition.Begin(_obj_MenuList.gameObject, 0.5f, new Vector3(0,-215,0));
		// Moves the menu window to y -215 over 0.5 s.
		tweenPos.method = UITweener.Method.EaseInOut;
		
		//右エリアをヘッダーを出す
		TDSceneManager.instance.MoveRightHeader();
			
//		右エリアをヘッダーを出すまで待機
		while(NaviCharacter.main.isMoving){
			yield return 0;
		}
		
		CommonDebug.Log(string.Format("キャラクターセット"));
		// The character number and balloon offset are assigned first, and the loop below then
		// waits on isLoadingImage.
		NaviCharacter.main.characterNo = (int)TDCharacterNo.Rayla;
		NaviCharacter.main.balloonOffset = new Vector3(-10f,50f,0f);
		//画像ロード終了まで待機
		while(NaviCharacter.main.isLoadingImage){
			yield return 0;
		}
		
		//表示アニメはこれを上から一番下に移動させる.
		NaviCharacter.main.ShowCharacter(NaviCharacter.Position.Right);
		
		//アニメーション中かどうか
		if(NaviCharacter.main.isMoving)
		{
			// If the show animation is still running, OnShowFinished runs later through the event
			// and unsubscribes itself. Otherwise it is called at once, so the greeting line plays
			// in both cases.
			NaviCharacter.main.onShowFinished += OnShowFinished;
		}
		else
		{
			// 終了時の処理
			OnShowFinished(NaviCharacter.main);
		}
		
		// Backgroundを表示する
		yield return TDSceneManager.instance.ShowCustomBackground(TDDataManager.instance.shopData.backgroundNo);

			
		//レベルゲージセット
		SetSliderValue();
			
		// Shown only once the shop data has been stored.
		_obj_ViewList.SetActiveRecursively(true);
		
		//商店主の情報
		_label_Name.text = TDWording.GetGrade(TDDataManager.instance.userData.gradeId) + " " + TDDataManager.instance.userData.nickname;
		// The level label and shop title both come from the level that OnReceiveGetShopInfo
		// stored.
		_label_ShopLevel.text = string.Format("商店　Lv.{0}",TDDataManager.instance.shopData.shoplevel);
		_label_ShopTitle.text = TDWording.GetShopLv(TDDataManager.instance.shopData.shoplevel);

		// A firstShop value of 0 triggers the first-visit dialog. Control is unblocked while it is
		// open, and the loop waits until OnFrstDialogReturn clears endFirstShopAnime.
		if (TDDataManager.instance.shopData.firstShop == 0)
		{
			TDSceneManager.instance.BlockControl(false);
			TDGameObjectUtility.PlayAnimation(_firstShopDialog, "FirstDialog", true, AnimationOrTween.Direction.Reverse, AnimationOrTween.DisableCondition.DoNotDisable);
			endFirstShopAnime = true;
			while (endFirstShopAnime)
			{
				yield return 0;
			}

			TDGameObjectUtility.PlayAnimation(_firstShopDialog, "FirstDialog", true, AnimationOrTween.Direction.Forward, AnimationOrTween.DisableCondition.DisableAfterForward);
			TDSceneManager.instance.BlockControl(true);
		}
			
		//必要項目を開ける
		_possessedItemsIcon.gameObject.SetActiveRecursively(true);
		// The grid is activated and flagged for repositioning so that its icons are laid out
		// again.
		_viewIcon.gameObject.SetActive(true);
		_viewIcon.repositionNow = true;
		TDSceneManager.instance.BlockControl(false);
		// Buttons are enabled last, so OnReturn ignores input until the whole entry sequence has
		// run.
		_isEnabledButtons = true;
	}
	
	
	/// <summary>
	/// ネットワーク通信 Request
	/// </summary>
	/// <returns>The shop infos.</returns>
	IEnumerator GetShopInfos() {
		
		// Set before the request so the wait loop below holds until OnReceiveGetShopInfo clears
		// it.
		isWaiting = true;
		
		GetShopInfoService service = new GetShopInfoService();
		// The listener is bound to this GameObject by method name. OnReceiveGetShopInfo removes it
		// on the first response.
		TDProtocolManager.AddProtocolListener(
			service.protocolId,
			this.gameObject,
			"OnReceiveGetShopInfo");
		
		// The default status handler is turned off so that OnReceiveGetShopInfo shows its own
		// status dialog, with OnCloseStatusError as the callback.
		service.isUseDefaultStatusErrorHandler = false;
		TDProtocolManager.Request(service, IndicatorPosition.Center);
		
		// 取得処理待ち
		while (isWaiting) {
			yield return 0;
		}
		
	}
	
	// プロトコールリクエスト結果
	private void OnReceiveGetShopInfo(CommonProtocolEvent prt_event) {
		var dmn = TDDataManager.instance;
		var shopdata = dmn.shopData;
		var productItemsData = dmn.productItemsData;
			
		// The listener is removed before anything else, so each request is handled once.
		TDProtocolManager.RemoveProtocolListener(
			ProtocolId.GetShopInfo,
			this.gameObject, "OnReceiveGetShopInfo");
		
		var service = prt_event.protocolService as GetShopInfoService;
		Debug.Log("OnReceiveRaidGetInfo");
		
		// A status above 0 counts as an error. The data is left untouched and isWaiting is not
		// cleared.
		if (service.response.status > 0) {
			
			TDSceneManager.instance.ShowProtocolStatusDialog(
				(int)service.resultCode,
				service.response.status,
				"OnCloseStatusError",
				gameObject);
			
			return;
		}
		
		CommonDebug.Log(string.Format("ショップパラメータセット"));
		// Stores shop info, presents and product items in the data manager. OnStartScene and the
		// category methods read them from there afterwards.
		shopdata.SetShopInfoData(service.response.shopInfo);
		shopdata.SetShopPresentsData(service.response.shopPresents);
		productItemsData.SetProductItemsData(service.response.productItems);
		
		// 完了.
		isWaiting = false;
	}
	
	//アシストショップ
	private void ShowCategoryMenu1() {
		// CoBuyItmeLayout runs only when coming from the top layout. Moving between categories
		// keeps the buy layout, because menuSwitching stays true until CoShopLayout clears it.
		if (!menuSwitching) {
			StartCoroutine(CoBuyItmeLayout());
		}
		// The title sprite's localScale is set to the outer width and height of the atlas sprite,
		// so the title is drawn at that sprite's pixel size.
		UIAtlas atlas = _sprite_Menu_Title.atlas;
		float height = atlas.GetSprite("txt_shop_008").outer.height;
		float width = atlas.GetSprite("txt_shop_008").outer.width;
		_sprite_Menu_Title.transform.localScale = new Vector3(width, height, 1f);
		_sprite_Menu_Title.spriteName = "txt_shop_008";
		_sprite_Menu_Title.pivot = UIWidget.Pivot.Center;
		
		// Every category button is reset first, then the chosen one is raised and disabled.
		foreach (TweenPosition tween in _tweends) {
			TDGameObjectUtility.SetAndPlayTween(tween, tween.gameObject.transform.localPosition, 
				new Vector3(0f, 0f, 0f), 0.3f);
			Transform pr = tween.transform.parent;
			UIButton bt = pr.GetComponent<UIButton>();
			bt.isEnabled = true;
		}
		TDGameObjectUtility.SetAndPlayTween(_categoryMenu1Tween, _categoryMenu1Tween.gameObject.transform.localPosition,
		                                    new Vector3(0f, 20f, 0f), 0.3f);
		Transform pr2 = _categoryMenu1Tween.transform.parent;
		UIButton bt2 = pr2.GetComponent<UIButton>();
		bt2.isEnabled = false;
		// The grid is cleared and the other panels hidden before the new contents are set.
		_itemContainer.Clear();
		_VariousRecoveryList.SetActiveRecursively(false);
		itemPurchaseMenu.gameObject.SetActiveRecursively(false);
		
		//アシスト一覧
		List<ProtocolStruct.ProductItems> assistList = TDDataManager.instance.productItemsData.productItems
			.FindAll(o => o.isRecommend == 1);
		// Lists only products with isRecommend equal to 1. If none match, the grid is set with an
		// empty array.
		_itemContainer.SetContents(assistList.ToArray());
	}
	
	//強化の書シリーズ
	private void ShowCategoryMenu2() {
		// Same flow as ShowCategoryMenu1, with a different title sprite and a category filter.
		if (!menuSwitching) {
			StartCoroutine(CoBuyItmeLayout());
		}
		
		UIAtlas atlas = _sprite_Menu_Title.atlas;
		float height = atlas.GetSprite("txt_shop_007").outer.height;
		float width = atlas.GetSprite("txt_shop_007").outer.width;
		_sprite_Menu_Title.transform.localScale = new Vector3(width, height, 1f);
		_sprite_Menu_Title.spriteName = "txt_shop_007";
		_sprite_Menu_Title.pivot = UIWidget.Pivot.Center;
		
		foreach (TweenPosition tween in _tweends) {
			TDGameObjectUtility.SetAndPlayTween(tween, tween.gameObject.transform.localPosition, 
				new Vector3(0f, 0f, 0f), 0.3f);
			Transform pr = tween.transform.parent;
			UIButton bt = pr.GetComponent<UIButton>();
			bt.isEnabled = true;
		}
		TDGameObjectUtility.SetAndPlayTween(_categoryMenu2Tween, _categoryMenu2Tween.gameObject.transform.localPosition,
		                                    new Vector3(0f, 20f, 0f), 0.3f);
		Transform pr2 = _categoryMenu2Tween.transform.parent;
		UIButton bt2 = pr2.GetComponent<UIButton>();
		bt2.isEnabled = false;
		_itemContainer.Clear();
		_VariousRecoveryList.SetActiveRecursively(false);
		itemPurchaseMenu.gameObject.SetActiveRecursively(false);
		
		//強化の書一覧
		List<ProtocolStruct.ProductItems> kiwamiList = TDDataManager.instance.productItemsData.productItems
			.FindAll(o => o.category == 1);
		// Lists only products with category 1.
		_itemContainer.SetContents(kiwamiList.ToArray());
	}
	
	//食べ物
	private void ShowCategoryMenu3() {
		// Same layout switch, but this category fills no grid and shows itemPurchaseMenu instead.
		if (!menuSwitching) {
			StartCoroutine(CoBuyItmeLayout());
		}
		
		UIAtlas atlas = _sprite_Menu_Title.atlas;
		float height = atlas.GetSprite("txt_shop_006").outer.height;
		float width = atlas.GetSprite("txt_shop_006").outer.width;
		_sprite_Menu_Title.transform.localScale = new Vector3(width, height, 1f);
		_sprite_Menu_Title.spriteName = "txt_shop_006";
		_sprite_Menu_Title.pivot = UIWidget.Pivot.Center;
		
		foreach (TweenPosition tween in _tweends) {
			TDGameObjectUtility.SetAndPlayTween(tween, tween.gameObject.transform.localPosition, 
				new Vector3(0f, 0f, 0f), 0.3f);
			Transform pr = tween.transform.parent;
			UIButton bt = pr.GetComponent<UIButton>();
			bt.isEnabled = true;
		}
		TDGameObjectUtility.SetAndPlayTween(_categoryMenu3Tween, 	_categoryMenu3Tween.gameObject.transform.localPosition,
		                                    new Vector3(0f, 20f, 0f), 0.3f);
		Transform pr3 = _categoryMenu3Tween.transform.parent;
		UIButton bt3 = pr3.GetComponent<UIButton>();
		bt3.isEnabled = false;
		_itemContainer.Clear();
		_VariousRecoveryList.SetActiveRecursively(false);
		// The item purchase menu is turned on here rather than the product grid.
		itemPurchaseMenu.gameObject.SetActiveRecursively(true);
	}
	
	//南瓜マント他
	private void ShowCategoryMenu4() {
		// Same flow as the other categories, filtering by category 2.
		if (!menuSwitching) {
			StartCoroutine(CoBuyItmeLayout());
		}
		UIAtlas atlas = _sprite_Menu_Title.atlas;
		float height = atlas.GetSprite("txt_shop_005").outer.height;
		float width = atlas.GetSprite("txt_shop_005").outer.width;
		_sprite_Menu_Title.transform.localScale = new Vector3(width, height, 1f);
		_sprite_Menu_Title.spriteName = "txt_shop_005";
		_sprite_Menu_Title.pivot = UIWidget.Pivot.Center;
		
		foreach (TweenPosition tween in _tweends) {
			TDGameObjectUtility.SetAndPlayTween(tween, tween.gameObject.transform.localPosition, 
				new Vector3(0f, 0f, 0f), 0.3f);
			Transform pr = tween.transform.parent;
			UIButton bt = pr.GetComponent<UIButton>();
			bt.isEnabled = true;
		}
		TDGameObjectUtility.SetAndPlayTween(_categoryMenu4Tween, _categoryMenu4Tween.gameObject.transform.localPosition,
		                                    new Vector3(0f, 20f, 0f), 0.3f);
		Transform pr4 = _categoryMenu4Tween.transform.parent;
		UIButton bt4 = pr4.GetComponent<UIButton>();
		bt4.isEnabled = false;
		_itemContainer.Clear();
		_VariousRecoveryList.SetActiveRecursively(false);
		itemPurchaseMenu.gameObject.SetActiveRecursively(false);
		
		//着せ替えバック一覧
		List<ProtocolStruct.ProductItems> changeBackList = TDDataManager.instance.productItemsData.productItems
			.FindAll(o => o.category == 2);
		// Lists only products with category 2.
		_itemContainer.SetContents(changeBackList.ToArray());
	}
	
	//技/コスチュームアイテム
	private void ShowCategoryMenu5() {
		// Same flow as the other categories, filtering by category 3 or 4.
		if (!menuSwitching) {
			StartCoroutine(CoBuyItmeLayout());
		}
		
		UIAtlas atlas = _sprite_Menu_Title.atlas;
		float height = atlas.GetSprite("txt_shop_004").outer.height;
		float width = atlas.GetSprite("txt_shop_004").outer.width;
		_sprite_Menu_Title.transform.localScale = new Vector3(width, height, 1f);
		_sprite_Menu_Title.spriteName = "txt_shop_004";
		_sprite_Menu_Title.pivot = UIWidget.Pivot.Center;
		
		foreach (TweenPosition tween in _tweends) {
			TDGameObjectUtility.SetAndPlayTween(tween, tween.gameObject.transform.localPosition, 
				new Vector3(0f, 0f, 0f), 0.3f);
			Transform pr = tween.transform.parent;
			UIButton bt = pr.GetComponent<UIButton>();
			bt.isEnabled = true;
		}
		TDGameObjectUtility.SetAndPlayTween(_categoryMenu5Tween, _categoryMenu5Tween.gameObject.transform.localPosition,
		                                    new Vector3(0f, 20f, 0f), 0.3f);
		Transform pr5 = _categoryMenu5Tween.transform.parent;
		UIButton bt5 = pr5.GetComponent<UIButton>();
		bt5.isEnabled = false;
		_itemContainer.Clear();
		_VariousRecoveryList.SetActiveRecursively(false);
		itemPurchaseMenu.gameObject.SetActiveRecursively(false);
		
		//技/コスチュームアイテム一覧
		List<ProtocolStruct.ProductItems> waza_CosList = TDDataManager.instance.productItemsData.productItems
			.FindAll(o => o.category == 3 || o.category ==4);
		// Lists products whose category is 3 or 4.
		_itemContainer.SetContents(waza_CosList.ToArray());
	}
	
	//各種回復
	private void ShowCategoryMenu6() {
		// Same layout switch, but this category shows the recovery list and fills no grid.
		if (!menuSwitching) {
			StartCoroutine(CoBuyItmeLayout());
		}
		
		UIAtlas atlas = _sprite_Menu_Title.atlas;
		float height = atlas.GetSprite("txt_shop_003").outer.height;
		float width = atlas.GetSprite("txt_shop_003").outer.width;
		_sprite_Menu_Title.transform.localScale = new Vector3(width, height, 1f);
		_sprite_Menu_Title.spriteName = "txt_shop_003";
		_sprite_Menu_Title.pivot = UIWidget.Pivot.Center;
		
		foreach (TweenPosition tween in _tweends) {
			TDGameObjectUtility.SetAndPlayTween(tween, tween.gameObject.transform.localPosition, 
				new Vector3(0f, 0f, 0f), 0.3f);
			Transform pr = tween.transform.parent;
			UIButton bt = pr.GetComponent<UIButton>();
			bt.isEnabled = true;
		}
		TDGameObjectUtility.SetAndPlayTween(_categoryMenu6Tween, _categoryMenu6Tween.gameObject.transform.localPosition,
		                                    new Vector3(0f, 20f, 0f), 0.3f);
		Transform pr6 = _categoryMenu6Tween.transform.parent;
		UIButton bt6 = pr6.GetComponent<UIButton>();
		bt6.isEnabled = false;
		_itemContainer.Clear();
		itemPurchaseMenu.gameObject.SetActiveRecursively(false);
		// The recovery list is turned on last, after the item purchase menu is hidden.
		_VariousRecoveryList.SetActiveRecursively(true);
	}
	
	//購入履歴メニュー
	private void ShowCategoryMenu7() {
		// Unlike the other categories, this one starts no CoBuyItmeLayout and sets no title. It
		// only updates the button states and clears the panels, so returnType and menuSwitching
		// stay as they were.
		foreach (TweenPosition tween in _tweends) {
			TDGameObjectUtility.SetAndPlayTween(tween, tween.gameObject.transform.localPosition, 
				new Vector3(0f, 0f, 0f), 0.3f);
			Transform pr = tween.transform.parent;
			UIButton bt = pr.GetComponent<UIButton>();
			bt.isEnabled = true;
		}
		TDGameObjectUtility.SetAndPlayTween(_categoryMenu7Tween, _categoryMenu7Tween.gameObject.transform.localPosition,
		                                    new Vector3(0f, 20f, 0f), 0.3f);
		Transform pr7= _categoryMenu7Tween.transform.parent;
		UIButton bt7 = pr7.GetComponent<UIButton>();
		bt7.isEnabled = false;
		_itemContainer.Clear();
		_VariousRecoveryList.SetActiveRecursively(false);
		itemPurchaseMenu.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Switches to the buy layout. menuSwitching blocks further layout starts, and returnType set
	/// to true makes the next back press call CoShopLayout.
	/// </summary>
	IEnumerator CoBuyItmeLayout() {
		menuSwitching = true;
		returnType = true;
		_RightPanel.gameObject.SetActiveRecursively(true);
		_obj_ViewList.gameObject.SetActiveRecursively(false);
		_possessedItemsIcon.gameObject.SetActiveRecursively(false);
		_viewIcon.gameObject.SetActive(false);
		_viewIcon.repositionNow = false;

		// Touch voice and show callbacks are detached before the navi character is hidden, so no
		// line plays during the switch.
		DetachTouchVoice(NaviCharacter.main);
		NaviCharacter.main.onShowFinished -= OnShowFinished;
		NaviCharacter.main.StopVoice();
		NaviCharacter.main.balloonOffset = new Vector3(0f,0f,0f);
		NaviCharacter.main.HideBalloon();
		
		// Moves the header to its base position and waits for that animation before hiding the
		// header.
		TDSceneManager.instance.MoveBaseHeader();
		
		//ヘッダーが閉まるまで待機
		while(TDSceneManager.instance.isPlayingAnimation){
			yield return 0;
		}
		
		TDSceneManager.instance.HideHeader();

		// 少女を隠す
		if (NaviCharacter.main != null)
		{
			NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
			// The affiliation info is read before waiting. After the hide finishes, the navi
			// character is switched to that affiliation's character number.
			AffiliationInfo info = AffiliationInfo.GetAffiliationInfo((TDAffiliationCode)TDDataManager.instance.userData.affiliation, true);
	
			while(NaviCharacter.main.isMoving){
				yield return 0;
			}
			NaviCharacter.main.characterNo = info.no;
			while(NaviCharacter.main.isLoadingImage){
				yield return 0;
			}
		}

		yield break;
	}

	/// <summary>
	/// Restores the top shop layout, reversing CoBuyItmeLayout. It sets the title sprite with a
	/// bottom pivot, clears the flags and grid, resets the category buttons, shows the header and
	/// navi character, and ends with the greeting.
	/// </summary>
	IEnumerator CoShopLayout() {
		
		// アトラスから「強化指南書」→「さてどちらにしますか?」
		UIAtlas atlas = _sprite_Menu_Title.atlas;
		float height = atlas.GetSprite("moji_shop_02").outer.height;
		float width = atlas.GetSprite("moji_shop_02").outer.width;
		_sprite_Menu_Title.transform.localScale = new Vector3(width, height, 1f);
		_sprite_Menu_Title.spriteName = "moji_shop_02";
		_sprite_Menu_Title.pivot = UIWidget.Pivot.Bottom;
		
		// Clearing both flags lets the next category start CoBuyItmeLayout again and makes back
		// leave the shop.
		returnType = false;
		menuSwitching = false;
		_itemContainer.Clear();
		
		//選択ボタンの位置を戻す.
		foreach (TweenPosition tween in _tweends) {
			TDGameObjectUtility.SetAndPlayTween(tween, tween.gameObject.transform.localPosition, 
				new Vector3(0f, 0f, 0f), 0.3f);
			Transform pr = tween.transform.parent;
			UIButton bt = pr.GetComponent<UIButton>();
			bt.isEnabled = true;
		}
		itemPurchaseMenu.gameObject.SetActiveRecursively(false);
		_VariousRecoveryList.SetActiveRecursively(false);
		_RightPanel.gameObject.SetActiveRecursively(false);
		_obj_ViewList.gameObject.SetActiveRecursively(true);
		_possessedItemsIcon.gameObject.SetActiveRecursively(true);
		_viewIcon.gameObject.SetActive(true);
		_viewIcon.repositionNow = true;

		// ヘッダーを表示する
		TDSceneManager.instance.ShowHeader();
			
		//右エリアをヘッダーを出すまで待機
		while (TDSceneManager.instance.isPlayingAnimation) {
			yield return 0;
		}

		// Runs only after the header animation finishes, then puts TDCharacterNo.Rayla back as the
		// navi character.
		TDSceneManager.instance.MoveRightHeader();
		NaviCharacter.main.characterNo = (int)TDCharacterNo.Rayla;
		NaviCharacter.main.balloonOffset = new Vector3(-10f,50f,0f);
		//画像ロード終了まで待機
		while (NaviCharacter.main.isLoadingImage) {
			yield return 0;
		}
		
		//表示アニメはこれを上から一番下に移動させる.
		NaviCharacter.main.ShowCharacter(NaviCharacter.Position.Right);
		
		//アニメーション中かどうか
		if (NaviCharacter.main.isMoving) {
			// Same split as in OnStartScene: the greeting runs through the event if the navi is
			// still moving, and directly otherwise.
			NaviCharacter.main.onShowFinished += OnShowFinished;
		} else {
			// 終了時の処理
			OnShowFinished(NaviCharacter.main);
		}
	}
	
	/// <summary>
	/// _idleTime counts up in seconds. OnTimer and OnShowFinished reset it to
	/// 0, so an idle line fires after 120 s without a show or idle line.
	/// </summary>
	private void Update() {
		_idleTime += Time.deltaTime;
		
		if (_idleTime > IdleTalkTime) {
			OnTimer();
		}
	}
	
	/// <summary>
	/// メニューウィンドウの色々処理待ち.
	/// </summary>
	/// <returns></returns>
	private IEnumerator CoSetMenuWindow() {
		// アニメーション終了まで待つ
		while (TDSceneManager.instance.isPlayingAnimation) {
			// Waits for scene animations, then moves the header and waits for the navi to stop
			// moving.
			yield return 0;
		}
		TDSceneManager.instance.MoveRightHeader();
		// ヘッダーのアニメーション終了まで待つ
		while (NaviCharacter.main.isMoving) {
			yield return 0;
		}
		CommonDebug.Log(string.Format("キャラクターセット"));
		// Puts TDCharacterNo.Rayla back as the navi character and waits for its image before
		// showing it on the right.
		NaviCharacter.main.characterNo = (int)TDCharacterNo.Rayla;
		NaviCharacter.main.balloonOffset = new Vector3(-10f,50f,0f);
		// 画像ロード終了まで待機.
		while (NaviCharacter.main.isLoadingImage) {
			yield return 0;
		}
		
		//表示アニメはこれを上から一番下に移動させる.
		NaviCharacter.main.ShowCharacter(NaviCharacter.Position.Right);
		
		// ヘッダーのアニメーション終了まで待つ
		while (NaviCharacter.main.isMoving) {
			yield return 0;
		}
		
		// Buttons are enabled only after the show movement ends, and the gauge is then refreshed
		// from the current shop data.
		_isEnabledButtons = true;
		
		// キャラ吹き出しに表示するゲージの値を決める.
		SetSliderValue();
		
		yield return 0;
	}

	/// <summary>
	/// ナビキャラクターを戻してマイページへ進む.
	/// </summary>
	/// <returns></returns>
	private IEnumerator CoChengeNaviCharacter()
	{
		// Hides the navi character, switches it to the character for the user's affiliation, and
		// waits for the image to load before changing the scene.
		if (NaviCharacter.main != null)
		{
			// 少女を隠す
			NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
			AffiliationInfo info = AffiliationInfo.GetAffiliationInfo((TDAffiliationCode)TDDataManager.instance.userData.affiliation, true);

			// キャラクター隠すのが終わるまで待ちます.
			while(NaviCharacter.main.isMoving){
				yield return 0;
			}
			NaviCharacter.main.characterNo = info.no;
			// 画像ロード終了まで待機.
			while(NaviCharacter.main.isLoadingImage){
				yield return 0;
			}
		}
		// マイページへ進む
		yield return TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage);
	}


	/// <summary>
	/// Ad hoc proc to execute on show finished
	/// </summary>
	/// <param name="naviCharacter">Navigation character.</param>
	private void OnShowFinished(NaviCharacter naviCharacter) {
		
		// Unsubscribes first so that this handler fires once for each subscription made in
		// OnStartScene or CoShopLayout.
		NaviCharacter.main.onShowFinished -= OnShowFinished;
		
		//セリフリストをランダムで決める
		List<int> randomVoice = new List<int>();
		int shoplevel = TDDataManager.instance.shopData.shoplevel;
		
		// Five base lines are always present, so the random pick below always has at least one
		// candidate.
		randomVoice.Add(10132);
		randomVoice.Add(10150);
		randomVoice.Add(10133);
		randomVoice.Add(10134);
		randomVoice.Add(10135);

        // Hour conditions add lines for 6 to 9, 10 to 17 and 17 onward. At hour 17 both 10137 and
        // 10138 are added. Example: at shop level 13 at 12:00 on Dec 25, the pool is the 5 base
        // lines plus 10137, 10129, 10140, 10141, 10142 and 10143, for 11 candidates.
        if(6 <= DateTime.Now.Hour) { if (DateTime.Now.Hour <= 9)
    	 {randomVoice.Add(10136);} }

        if(10 <= DateTime.Now.Hour) { if (DateTime.Now.Hour <= 17)
    	 {randomVoice.Add(10137);} }

        if(17 <= DateTime.Now.Hour) { if (DateTime.Now.Hour <= 24)
    	 {randomVoice.Add(10138);} }

		if(DateTime.Now.Month == 12) { if(DateTime.Now.Day == 25)
    	 {randomVoice.Add(10129);} }
 
		if(DateTime.Now.Month == 1) {  if(DateTime.Now.Day == 1)
    	 {randomVoice.Add(10130);} }

		if(DateTime.Now.Month == 2) {  if(DateTime.Now.Day == 14)
    	 {randomVoice.Add(10131);} }

		if(8 <= DateTime.Now.Hour) { if (DateTime.Now.Hour <= 17 && 5 <= shoplevel)
    	 {randomVoice.Add(10140);} }

		if(12 <= DateTime.Now.Hour) { if (DateTime.Now.Hour <= 17 && 5 <= shoplevel)
    	 {randomVoice.Add(10141);} }

		if(13 <= shoplevel){randomVoice.Add(10142);
						   randomVoice.Add(10143);}
		
		if(17 <= shoplevel){randomVoice.Add(10144);
						   randomVoice.Add(10145);}
			
		// The integer Random.Range excludes its maximum, so the index runs from 0 to Count-1.
		NaviCharacter.main.PlayVoice(randomVoice[UnityEngine.Random.Range(0,randomVoice.Count)]);

		// リスナ追加と初期化
		AttachTouchVoice(naviCharacter);
		// Resetting the idle timer delays the next idle line by another 120 s.
		_idleTime = 0;
	}

	/// <summary>
	/// リスナ追加
	/// </summary>
	/// <param name="naviCharacter"></param>
	private void AttachTouchVoice(NaviCharacter naviCharacter)
	{
		// Each Attach adds one more OnDown subscription and each Detach removes one, so the two
		// calls should stay paired. OnReturn and CoBuyItmeLayout detach, and each OnShowFinished
		// attaches.
		CommonTouch commonTouch = naviCharacter.GetComponent<CommonTouch>();
		commonTouch.enabled = true;			// タッチイベントの受付開始
		commonTouch.onDownEvent += OnDown;	// リスナー追加
		naviCharacter.collider.enabled = true;	// 当たり判定開始
	}


	/// <summary>
	/// リスナ削除
	/// </summary>
	/// <param name="naviCharacter"></param>
	private void DetachTouchVoice(NaviCharacter naviCharacter)
	{
		CommonTouch commonTouch = naviCharacter.GetComponent<CommonTouch>();
		commonTouch.enabled = false;		// タッチイベントの受付停止
		commonTouch.onDownEvent -= OnDown;	// リスナー削除
		naviCharacter.collider.enabled = false;	// 当たり判定停止
	}

	/// <summary>
	/// On timer callback
	/// </summary>
	private void OnTimer()
	{
		// An idle line plays only if the navi is not already talking. The timer is reset in either
		// case, so the next try comes 120 s later.
		if(!NaviCharacter.main.isTalking)
		{		
			//キャラクターボタン放置時ボイス
			int voiceIdTalkCharaIdle = 0;
			List<int> randomVoice = new List<int>();
			int shoplevel = TDDataManager.instance.shopData.shoplevel;
		
			// 22 base lines, 10000 to 10021, are always in the pool.
			randomVoice.Add(10000);
			randomVoice.Add(10001);
			randomVoice.Add(10002);
			randomVoice.Add(10003);
			randomVoice.Add(10004);

			randomVoice.Add(10005);
			randomVoice.Add(10006);
			randomVoice.Add(10007);
			randomVoice.Add(10008);
			randomVoice.Add(10009);

			randomVoice.Add(10010);
			randomVoice.Add(10011);
			randomVoice.Add(10012);
			randomVoice.Add(10013);
			randomVoice.Add(10014);

			randomVoice.Add(10015);
			randomVoice.Add(10016);
			randomVoice.Add(10017);
			randomVoice.Add(10018);
			randomVoice.Add(10019);

			randomVoice.Add(10020);
			randomVoice.Add(10021);

			// Level bands add lines for 1 to 4, 5 to 12, 13 to 20 and 17 to 20, and the last two
			// overlap. Example: at level 18 the pool is 22 + 3 + 3 = 28. At level 0 or above 20,
			// only the 22 base lines remain.
			if(1 <= shoplevel)  {if(shoplevel <= 4)
        	 {randomVoice.Add(10022);
			   randomVoice.Add(10023);
			   randomVoice.Add(10024);} }
		
			if(5 <= shoplevel) {if(shoplevel <= 12)
        	 {randomVoice.Add(10025);
			   randomVoice.Add(10026);
			   randomVoice.Add(10027);
			   randomVoice.Add(10028);
			   randomVoice.Add(10029);
			   randomVoice.Add(10030);} }
			
			if(13 <= shoplevel) {if(shoplevel <= 20)
		 {randomVoice.Add(10031);
			   randomVoice.Add(10032);
			   randomVoice.Add(10033);} }
			
			if(17 <= shoplevel) {if(shoplevel <= 20)
		 {randomVoice.Add(10034);
			   randomVoice.Add(10035);
			   randomVoice.Add(10036);} }
			
			// The pool is never empty, so the index is always valid.
			int i = UnityEngine.Random.Range(0,randomVoice.Count);
			voiceIdTalkCharaIdle = randomVoice[i];
			
			if (voiceIdTalkCharaIdle != 0) {
				NaviCharacter.main.PlayVoice(voiceIdTalkCharaIdle);
			}
		}
		_idleTime = 0;
	}

	/// <summary>
	/// Touch handler added by AttachTouchVoice. It builds a level- and date-dependent pool and
	/// plays one random line from it.
	/// </summary>
	private void OnDown(CommonTouchEvent ev) {
		CommonTouch naviCharacter = NaviCharacter.main.GetComponent<CommonTouch>();
		
		//ボイス通常
		int voiceIdTalkChara = 0;
		List<int> randomVoice = new List<int>();
		int shoplevel = TDDataManager.instance.shopData.shoplevel;
		
		// Ten base lines are always present.
		randomVoice.Add(10037);
		randomVoice.Add(10038);
		randomVoice.Add(10039);
		randomVoice.Add(10040);
		randomVoice.Add(10041);

		randomVoice.Add(10042);
		randomVoice.Add(10043);
		randomVoice.Add(10044);
		randomVoice.Add(10045);
		randomVoice.Add(10046);

        // Levels up to 2 also pass the following up-to-4 check and get both sets. Example: level 1
        // gives 10 + 4 + 11 = 25 candidates, and level 4 gives 10 + 11 + 15 = 36.
        if(shoplevel <= 2){
		randomVoice.Add(10047);
		randomVoice.Add(10048);
		randomVoice.Add(10049);
		randomVoice.Add(10050);}
		
        if(shoplevel <= 4){
		randomVoice.Add(10051);
		randomVoice.Add(10052);
		randomVoice.Add(10053);
		randomVoice.Add(10054);
		randomVoice.Add(10055);

		randomVoice.Add(10056);
		randomVoice.Add(10057);
		randomVoice.Add(10058);
		randomVoice.Add(10059);
		randomVoice.Add(10060);

		randomVoice.Add(10061);}
		
        if(3 <= shoplevel) {if(shoplevel <= 6)
    	 {randomVoice.Add(10062);
		   randomVoice.Add(10063);
		   randomVoice.Add(10064);
		   randomVoice.Add(10065);
		   randomVoice.Add(10066);

		   randomVoice.Add(10067);
		   randomVoice.Add(10068);
		   randomVoice.Add(10069);
		   randomVoice.Add(10070);
		   randomVoice.Add(10071);

		   randomVoice.Add(10072);
		   randomVoice.Add(10073);
		   randomVoice.Add(10074);
		   randomVoice.Add(10075);
		   randomVoice.Add(10076);} }
        
		    // The bands overlap. Example: level 5 gets the 10 base lines, the 15 lines for levels
		    // 3 to 6 and the 14 lines for levels 5 to 12, for 39 candidates.
		    if(5 <= shoplevel) {if(shoplevel <= 12)
    	 {randomVoice.Add(10077);
		   randomVoice.Add(10078);
		   randomVoice.Add(10079);
		   randomVoice.Add(10080);
		   randomVoice.Add(10081);

		   randomVoice.Add(10082);
		   randomVoice.Add(10083);
		   randomVoice.Add(10084);
		   randomVoice.Add(10085);
		   randomVoice.Add(10086);

		   randomVoice.Add(10087);
		   randomVoice.Add(10088);
		   randomVoice.Add(10089);
		   randomVoice.Add(10090);} }
		
		    if(9 <= shoplevel) {if(shoplevel <= 14)
    	 {randomVoice.Add(10091);
		   randomVoice.Add(10092);
		   randomVoice.Add(10093);
		   randomVoice.Add(10094);
		   randomVoice.Add(10095);

		   randomVoice.Add(10096);
		   randomVoice.Add(10097);
		   randomVoice.Add(10098);
		   randomVoice.Add(10099);
		   randomVoice.Add(10100);

		   randomVoice.Add(10101);
		   randomVoice.Add(10102);
		   randomVoice.Add(10103);
		   randomVoice.Add(10104);} }
		
		    if(13 <= shoplevel) {if(shoplevel <= 20)
    	 {randomVoice.Add(10105);
		   randomVoice.Add(10106);
		   randomVoice.Add(10107);
		   randomVoice.Add(10108);
		   randomVoice.Add(10109);

		   randomVoice.Add(10110);
		   randomVoice.Add(10111);
		   randomVoice.Add(10112);
		   randomVoice.Add(10113);
		   randomVoice.Add(10114);} }
		
			if(17 <= shoplevel) {if(shoplevel <= 20)
    	 {randomVoice.Add(10115);
			   randomVoice.Add(10116);
			   randomVoice.Add(10117);
			   randomVoice.Add(10118);
			   randomVoice.Add(10119);

			   randomVoice.Add(10120);
			   randomVoice.Add(10121);
			   randomVoice.Add(10122);
			   randomVoice.Add(10123);
			   randomVoice.Add(10124);

			   randomVoice.Add(10125);
			   randomVoice.Add(10126);
			   randomVoice.Add(10127);
			   randomVoice.Add(10128);} }
			
			   // Date lines for Dec 25, Jan 1 and Feb 14 are added on top of the level pool,
			   // matching the dates checked in OnShowFinished.
			   if(DateTime.Now.Month == 12) { if(DateTime.Now.Day == 25)
				 {randomVoice.Add(10129);} }
				
				if(DateTime.Now.Month == 1) {  if(DateTime.Now.Day == 1)
				 {randomVoice.Add(10130);} }
				
				if(DateTime.Now.Month == 2) {  if(DateTime.Now.Day == 14)
				 {randomVoice.Add(10131);} }

			int i = UnityEngine.Random.Range(0,randomVoice.Count);
			voiceIdTalkChara = randomVoice[i];
			
			if (voiceIdTalkChara != 0) {
				NaviCharacter.main.PlayVoice(voiceIdTalkChara);
			}
	}

	/// <summary>
	/// 値のセット
	/// </summary>
	void SetSliderValue() 
	{
		// Fills the gauge with progress inside the current level. Example: with before 100, next
		// 250 and exp 180, now is 80 and max is 150. 80 / 150 * 1000 = 533.3, which floors to 533
		// and gives 0.533.
		float value = 0f;
		int now = 0;
		int max = 0;
		
		now = TDDataManager.instance.shopData.shopExp - TDDataManager.instance.shopData.shopBeforeExp;
		max = TDDataManager.instance.shopData.shopNextExp - TDDataManager.instance.shopData.shopBeforeExp;
		
		// When before and next are equal the bar is set full at 1, so the division below never
		// runs with a max of 0.
		if (TDDataManager.instance.shopData.shopBeforeExp == TDDataManager.instance.shopData.shopNextExp) {
			value = 1f;
		} else {
			value = Mathf.Floor((float)now / (float)max * 1000f) / 1000f; //少数を3桁で切り捨て
		}
		
		_shopLevelSlider.sliderValue = value;
	}
	
	private void OnReceiveLevelUpPresent()
	{
		// DoNotDisable keeps the panel active after playing. The onFinished callback is attached
		// right after Play, and it clears endPresentAnime to release OnStartScene.
		TDActiveAnimation anim = TDActiveAnimation.Play(gachaPresentPanel, "GachaPresentAnimation", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DoNotDisable);
		anim.onFinished = OnFinishedCloseAnimation;
	}
	
	private void OnFinishedCloseAnimation(TDActiveAnimation anim)
	{
		endPresentAnime = false;
	}

	/// <summary>
	/// Releases OnStartScene's first-visit wait. The dialog's close animation is then played by
	/// OnStartScene.
	/// </summary>
	private void OnFrstDialogReturn()
	{
		CommonDebug.Log("最初のダイアログ戻るボタン");
		endFirstShopAnime = false;
	}

	/// <summary>
	/// 商店商品一覧.
	/// </summary>
	/// <param name="obj"></param>
	private void OnSelectItem(object obj) {
		//購入アイテム確定ウインドウ表示.
		ProductItemsWidget prtItemWidget = obj as ProductItemsWidget;
		
		// Both branches open the same dialog. On success the type is set to BUY here. On failure
		// CheckUserNum has already set an error type, so the type alone controls what the dialog
		// shows.
		if (prtItemWidget != null) {
			//ユーザーの所持額が買い物金額より多いか判定
			if (CheckUserNum(prtItemWidget.widgetData.buyType, prtItemWidget.widgetData.buyPrice)) {
				_shopConfirmDialog.type = ShopConfirmType.BUY;
				_shopConfirmDialog.widgetData = prtItemWidget.widgetData;
				TDActiveAnimation.Play(
					_shopConfirmDialog.GetComponent<Animation>(),
					"S104_Card_Slide",
					AnimationOrTween.Direction.Reverse,
					AnimationOrTween.EnableCondition.EnableThenPlay,
					AnimationOrTween.DisableCondition.DisableAfterForward);
			} else {
				CommonDebug.Log("所持不足エラーダイアログ");
				_shopConfirmDialog.widgetData = prtItemWidget.widgetData;
				TDActiveAnimation.Play(
					_shopConfirmDialog.GetComponent<Animation>(),
					"S104_Card_Slide",
					AnimationOrTween.Direction.Reverse,
					AnimationOrTween.EnableCondition.EnableThenPlay,
					AnimationOrTween.DisableCondition.DisableAfterForward);
			}
		}
	}

	/// <summary>
	/// ユーザーの所持額が買い物金額より多いか判定
	/// </summary>
	private bool CheckUserNum(int buyTypeNum , int buyNum) {
		// Maps the buy type to a balance: 1 is vm, 2 is orbCnt, 3 is friendPt and 6 is ruru. A
		// balance equal to the price counts as enough, so vm 500 against a price of 500 returns
		// true and fills the dialog fields. Types 4, 5 and any other value return false and leave
		// the dialog's type unchanged.
		bool findou = false;
		int num = 0;
		switch(buyTypeNum)
		{
		case 1:
			num = TDDataManager.instance.userData.vm;
			if (num >= buyNum)
			{
				findou = true;
				_shopConfirmDialog.buyType = "金幣";
				_shopConfirmDialog.userNum = num;
				_shopConfirmDialog.buyNum = buyNum;
			}
			else
			{
				// On a shortfall only the error type is set. userNum and buyNum keep their earlier
				// values.
				_shopConfirmDialog.type = ShopConfirmType.ERROR_VM;
			}
			break;
			
		case 2:
			num = TDDataManager.instance.userData.orbCnt;
			if (num >= buyNum)
			{
				findou = true;
				_shopConfirmDialog.buyType = "寶珠";
				_shopConfirmDialog.userNum = num;
				_shopConfirmDialog.buyNum = buyNum;
			}
			else
			{
				_shopConfirmDialog.type = ShopConfirmType.ERROR_ORB;
				
			}
			break;

		case 3:
			num = TDDataManager.instance.userData.friendPt;
			if (num >= buyNum)
			{
				findou = true;
				_shopConfirmDialog.buyType = "友情";
				_shopConfirmDialog.userNum = num;
				_shopConfirmDialog.buyNum = buyNum;
			}
			else
			{
				_shopConfirmDialog.type = ShopConfirmType.ERROR_FRIEND;
			}
			break;

		case 4:
			break;
		case 5:
			break;

		case 6:
			num = TDDataManager.instance.userData.ruru;
			if (num >= buyNum)
			{
				findou = true;
				_shopConfirmDialog.buyType = "露露之涙";
				_shopConfirmDialog.userNum = num;
				_shopConfirmDialog.buyNum = buyNum;
			}
			else
			{
				_shopConfirmDialog.type = ShopConfirmType.ERROR_RURU;
			}
			break;
		}
		return findou;
	}
}
