/*
 * Runs the possessed-items screen: when the scene starts it asks the server for the player's
 * items, waits for the reply, slides in a category tab bar and fills an item grid with the items
 * of the chosen category. OnStartScene drives this order: it blocks input, runs the
 * GetPossessedItems coroutine until OnReceiveGetPossessedItems clears isWaiting, then opens tab 1
 * and only then sets _isEnabledButtons. Three tabs filter the shared TDDataManager item list by
 * category into _itemContainer, while the second tab hands the list to the inherited itemSelector
 * instead. Picking an item opens the confirm dialog in USE mode, and Update rebuilds the grid
 * whenever that dialog raises isReload.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S105_PossessedItems : S105_ItemSelectorSettings
{
	[SerializeField]
	private GameObject _obj_CategoryList;

	[SerializeField]
	private TweenPosition _categoryMenu1Tween;//ガチャアイテム
	[SerializeField]
	private TweenPosition _categoryMenu2Tween;//使用アイテム
	[SerializeField]
	private TweenPosition _categoryMenu3Tween;//特殊アイテム
	[SerializeField]
	private TweenPosition _categoryMenu4Tween;//花火アイテム

	[SerializeField]
	private List<TweenPosition> _tweends;//TABアニメーション

	[SerializeField]
	public UIDraggablePanel itemListPanel;	// アイテムリストパネル

	[SerializeField]
	private TDUIGridContainer _itemContainer;	// アイテムグリッド
	[SerializeField]
	private ShopConfirmDialog _shopConfirmDialog;
	
	[SerializeField]
	private UISprite _sprite_Menu_Title;
	
	/// <summary>
	/// Scene to go back to on return; OnStartScene overwrites it from TDDataManager, and OnReturn
	/// falls back to S102_MyPage when it is None.
	/// </summary>
	private TDSceneId _returnSceneId = TDSceneId.S102_MyPage;
	
	/// <summary>
	/// Stays false from OnEnable until OnStartScene has loaded the items and shown tab 1, so
	/// OnReturn does nothing during loading, and OnReturn clears it again so a second press is
	/// ignored.
	/// </summary>
	private bool _isEnabledButtons = false;	// ボタン押下可能状態

	/// <summary>
	/// Set by GetPossessedItems and cleared only on a successful reply in
	/// OnReceiveGetPossessedItems; the coroutine polls it once per frame.
	/// </summary>
	private bool isWaiting = false;

	/// <summary>
	/// 1, 2 and 3 mean the grid shows that item category; 0 means the grid is empty, either before
	/// any tab is chosen or while tab 2 uses itemSelector, and Update does not rebuild anything for
	/// 0.
	/// </summary>
	private int currentCategory =0;
	
	private void OnEnable()
	{
		// Resets state each time the object is enabled, so a screen shown again starts with
		// buttons locked and an empty grid until OnStartScene reloads it.
		_isEnabledButtons = false;
		_itemContainer.Clear();

		currentCategory = 0;

		//ここからヘッダーフッター表示制御
		if (TDSceneManager.instance != null) 
		{
			TDSceneManager.instance.OrbBtnCollider (false);

			TDSceneManager.instance.ShowHeader ();
			TDSceneManager.instance.HideFooter ();
		}

		if(NaviCharacter.main != null)
		{
			NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);

			NaviCharacter.main.HideBalloon(true);
		}
	}
	
	private IEnumerator OnStartScene()
	{
		// Input stays blocked for the whole load, including the server round trip and the wait for
		// the scene animation, and is released only after tab 1 has been built.
		TDSceneManager.instance.BlockControl(true);

		_returnSceneId = TDDataManager.instance.callerItemSceneId;

		// Nested coroutine: this line resumes only after isWaiting is cleared by a successful
		// reply.
		yield return StartCoroutine (GetPossessedItems());

		while (TDSceneManager.instance.isPlayingAnimation) {

			yield return 0;
		}
		
		// The tab bar moves to y -215 here, while OnReturn and OnRemoveScene move it back to y
		// -320.
		TweenPosition tweenPos = TweenPosition.Begin (_obj_CategoryList.gameObject, 0.5f, new Vector3 (0f, -215f, 0f));
		tweenPos.method = UITweener.Method.EaseInOut;
		
		TDSceneManager.instance.MoveRightHeader();
		TDSceneManager.instance.HideCustomBackground(true);
		TDSceneManager.instance.ShowBackground();		
		
		ShowCategoryMenu1 ();
		
		// One frame passes after building tab 1 before input and buttons are enabled again.
		yield return 0;

		TDSceneManager.instance.BlockControl(false);

		_isEnabledButtons = true;
	}

	/// <summary>
	/// Shows category 1 in the grid. It sets the title sprite, hides itemSelector, sets the tab
	/// positions, filters the stored items by category 1 and scrolls the list back to its reset
	/// position.
	/// </summary>
	private void ShowCategoryMenu1()
	{

		// タイトルスプライトサイズ修正
		UIAtlas _sprite_Menu_Title_atlas = _sprite_Menu_Title.atlas;
		// The title's local scale is set to the atlas sprite's outer width and height, so each
		// tab's title gets that sprite's own size; the other tab methods repeat this with their
		// own sprite names.
		float title_height = _sprite_Menu_Title_atlas.GetSprite( "txt_shop_007" ).outer.height;
		float title_width = _sprite_Menu_Title_atlas.GetSprite( "txt_shop_007" ).outer.width;
		_sprite_Menu_Title.transform.localScale = new Vector3 (title_width, title_height, 1f);
		_sprite_Menu_Title.spriteName = "txt_shop_007";
		_sprite_Menu_Title.pivot = UIWidget.Pivot.Center;

		// itemSelector is emptied only when it has rows, then deactivated, so what tab 2 left in
		// it does not stay on screen.
		if (itemSelector.container.table.children.Count > 0) {

			itemSelector.container.Clear();
		}

		itemSelector.gameObject.SetActiveRecursively(false);
		
		// Lowers every tab to y 0 and enables its button, then the chosen tab is raised to y 20
		// and its button disabled, so the active tab stands out and cannot be pressed again. Each
		// tween's parent must carry a UIButton.
		foreach (var tween in _tweends) {

			TDGameObjectUtility.SetAndPlayTween(tween, tween.gameObject.transform.localPosition, new Vector3(0f, 0f, 0f), 0.3f);

			Transform trans = tween.transform.parent;
			UIButton btn = trans.GetComponent<UIButton>();
			btn.isEnabled=true;
		}
		
		TDGameObjectUtility.SetAndPlayTween(_categoryMenu1Tween, _categoryMenu1Tween.gameObject.transform.localPosition, new Vector3(0f, 20f, 0f), 0.3f);

		Transform trans1 = _categoryMenu1Tween.transform.parent;
		UIButton btn1 = trans1.GetComponent<UIButton>();
		btn1.isEnabled=false;

		currentCategory = 1;
		_itemContainer.Clear();
		//カテゴリ１ガチャアイテムの絞り込み
		List<ProtocolStruct.PossessedItems> arr = TDDataManager.instance.possessedItemsData.possessedItems.FindAll(o => o.category == 1);

		_itemContainer.SetContents(arr.ToArray());

		//パネルを戻す
		SpringPanel panel = itemListPanel.GetComponent<SpringPanel> ();
	
		
		if (panel != null)
		{
			panel.target = (Vector3)itemListPanel.relativePositionOnReset;
		}
	}

	/// <summary>
	/// Tab 2 leaves the grid empty and sets currentCategory to 0; the list comes from itemSelector,
	/// which is shown and then told to run its UpdateList coroutine by name.
	/// </summary>
	private void ShowCategoryMenu2()
	{

		// タイトルスプライトサイズ修正
		UIAtlas _sprite_Menu_Title_atlas = _sprite_Menu_Title.atlas;
		float title_height = _sprite_Menu_Title_atlas.GetSprite( "txt_shop_006" ).outer.height;
		float title_width = _sprite_Menu_Title_atlas.GetSprite( "txt_shop_006" ).outer.width;
		_sprite_Menu_Title.transform.localScale = new Vector3 (title_width, title_height, 1f);
		_sprite_Menu_Title.spriteName = "txt_shop_006";
		_sprite_Menu_Title.pivot = UIWidget.Pivot.Center;


		foreach (var tween in _tweends) {
			
			TDGameObjectUtility.SetAndPlayTween(tween, tween.gameObject.transform.localPosition, new Vector3(0f, 0f, 0f), 0.3f);

			Transform trans = tween.transform.parent;
			UIButton btn = trans.GetComponent<UIButton>();
			btn.isEnabled=true;
		}
		
		TDGameObjectUtility.SetAndPlayTween(_categoryMenu2Tween, _categoryMenu2Tween.gameObject.transform.localPosition, new Vector3(0f, 20f, 0f), 0.3f);

		Transform trans1 = _categoryMenu2Tween.transform.parent;
		UIButton btn1 = trans1.GetComponent<UIButton>();
		btn1.isEnabled=false;

		currentCategory = 0;
		_itemContainer.Clear();

		ShowItemSelector ();
		
		if (itemSelector != null)
		{
			itemSelector.StartCoroutine("UpdateList");
		}
	}

	/// <summary>
	/// Same steps as tab 1 with category 2 and its own title sprite, but without resetting the
	/// scroll panel.
	/// </summary>
	private void ShowCategoryMenu3()
	{

		// タイトルスプライトサイズ修正
		UIAtlas _sprite_Menu_Title_atlas = _sprite_Menu_Title.atlas;
		float title_height = _sprite_Menu_Title_atlas.GetSprite( "txt_shop_005" ).outer.height;
		float title_width = _sprite_Menu_Title_atlas.GetSprite( "txt_shop_005" ).outer.width;
		_sprite_Menu_Title.transform.localScale = new Vector3 (title_width, title_height, 1f);
		_sprite_Menu_Title.spriteName = "txt_shop_005";
		_sprite_Menu_Title.pivot = UIWidget.Pivot.Center;

		if (itemSelector.container.table.children.Count > 0) {
			
			itemSelector.container.Clear();
		}
		
		itemSelector.gameObject.SetActiveRecursively(false);
		
		foreach (var tween in _tweends) {
			
			TDGameObjectUtility.SetAndPlayTween(tween, tween.gameObject.transform.localPosition, new Vector3(0f, 0f, 0f), 0.3f);

			Transform trans = tween.transform.parent;
			UIButton btn = trans.GetComponent<UIButton>();
			btn.isEnabled=true;
		}
		
		TDGameObjectUtility.SetAndPlayTween(_categoryMenu3Tween, _categoryMenu3Tween.gameObject.transform.localPosition, new Vector3(0f, 20f, 0f), 0.3f);
		
		Transform trans1 = _categoryMenu3Tween.transform.parent;
		UIButton btn1 = trans1.GetComponent<UIButton>();
		btn1.isEnabled=false;

		currentCategory = 2;
		_itemContainer.Clear();
		//カテゴリ2特殊アイテムの絞り込み
		List<ProtocolStruct.PossessedItems> arr = TDDataManager.instance.possessedItemsData.possessedItems.FindAll(o => o.category == 2);
		
		_itemContainer.SetContents(arr.ToArray());
	}

	/// <summary>
	/// Same steps as tab 3 with category 3 and its own title sprite.
	/// </summary>
	private void ShowCategoryMenu4()
	{

		// タイトルスプライトサイズ修正
		UIAtlas _sprite_Menu_Title_atlas = _sprite_Menu_Title.atlas;
		float title_height = _sprite_Menu_Title_atlas.GetSprite( "txt_shop_004" ).outer.height;
		float title_width = _sprite_Menu_Title_atlas.GetSprite( "txt_shop_004" ).outer.width;
		_sprite_Menu_Title.transform.localScale = new Vector3 (title_width, title_height, 1f);
		_sprite_Menu_Title.spriteName = "txt_shop_004";
		_sprite_Menu_Title.pivot = UIWidget.Pivot.Center;
		
		if (itemSelector.container.table.children.Count > 0) {
			
			itemSelector.container.Clear();
		}
		
		itemSelector.gameObject.SetActiveRecursively(false);
		
		foreach (var tween in _tweends) {
			
			TDGameObjectUtility.SetAndPlayTween(tween, tween.gameObject.transform.localPosition, new Vector3(0f, 0f, 0f), 0.3f);

			Transform trans = tween.transform.parent;
			UIButton btn = trans.GetComponent<UIButton>();
			btn.isEnabled=true;
		}
		
		TDGameObjectUtility.SetAndPlayTween(_categoryMenu4Tween, _categoryMenu4Tween.gameObject.transform.localPosition, new Vector3(0f, 20f, 0f), 0.3f);
		
		Transform trans1 = _categoryMenu4Tween.transform.parent;
		UIButton btn1 = trans1.GetComponent<UIButton>();
		btn1.isEnabled=false;

		currentCategory = 3;
		_itemContainer.Clear();
		//カテゴリ3花火アイテムの絞り込み
		List<ProtocolStruct.PossessedItems> arr = TDDataManager.instance.possessedItemsData.possessedItems.FindAll(o => o.category == 3);
		
		_itemContainer.SetContents(arr.ToArray());
	}

	private void OnReturn()
	{
		// Ignored while loading and after a first return, see _isEnabledButtons.
		if (!_isEnabledButtons) {
			return;
		}
		
		_isEnabledButtons = false;
		
		TDSceneManager.instance.BlockControl(true);
		
		TweenPosition tweenPos = TweenPosition.Begin (_obj_CategoryList.gameObject, 0.5f, new Vector3 (0f, -320f, 0f));
		tweenPos.method = UITweener.Method.EaseInOut;
		
		TDSceneManager.instance.MoveBaseHeader();
		TDSceneManager.instance.OrbBtnCollider (true);
		
		TDSceneManager.instance.BlockControl(false);
		
		// A None return scene, or a None caller value copied in OnStartScene, sends the player to
		// S102_MyPage.
		if (_returnSceneId != TDSceneId.None) {
			TDSceneManager.instance.ChangeScene(_returnSceneId, null);
		} else {
			
			TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage, null);
		}
	}
	
	/// <summary>
	/// Sends the possessed-items request and yields each frame until the reply handler clears
	/// isWaiting.
	/// </summary>
	private IEnumerator GetPossessedItems()
	{
		isWaiting = true;
		
		ProtocolService.GetPossessedItemsService service = new ProtocolService.GetPossessedItemsService();
		
		// The listener must be registered before the request is sent so the reply reaches
		// OnReceiveGetPossessedItems on this object by name.
		TDProtocolManager.AddProtocolListener (service.protocolId, gameObject, "OnReceiveGetPossessedItems");
		
		// The default status error handling is turned off, so this class checks the status itself
		// in OnReceiveGetPossessedItems.
		service.isUseDefaultStatusErrorHandler = false;
		
		TDProtocolManager.Request (service, IndicatorPosition.Center);
		
		while (isWaiting) {
			
			yield return 0;
		}
	}
	
	private void OnReceiveGetPossessedItems(CommonProtocolEvent prt_event)
	{
		var playersData= TDDataManager.instance;
		var dataStore_possessedItemsData = playersData.possessedItemsData;

		TDProtocolManager.RemoveProtocolListener (ProtocolId.GetShopInfo, gameObject, "OnReceiveGetPossessedItems");

		ProtocolService.GetPossessedItemsService service = prt_event.protocolService as ProtocolService.GetPossessedItemsService;

		CommonDebug.Log("OnReceiveGetPossessedItems");
		
		// A positive status shows the status dialog and returns before storing data, leaving
		// isWaiting set, so the wait loop in GetPossessedItems keeps yielding.
		if (service.response.status > 0) {
			
			TDSceneManager.instance.ShowProtocolStatusDialog((int)service.resultCode, service.response.status, "OnCloseStatusError", gameObject);
			return;
		}

		// Replaces the shared item list that all tab filters and Update read.
		dataStore_possessedItemsData.SetPossessedItemsData(service.response.possessedItems);

		isWaiting = false;
	}

	/// <summary>
	/// Restores the tab bar and header the same way OnReturn does, without checking buttons or
	/// changing scenes.
	/// </summary>
	private void OnRemoveScene()
	{
		TweenPosition tweenPos = TweenPosition.Begin (_obj_CategoryList.gameObject, 0.5f, new Vector3 (0f, -320f, 0f));
		tweenPos.method = UITweener.Method.EaseInOut;
		
		TDSceneManager.instance.MoveBaseHeader();
		TDSceneManager.instance.OrbBtnCollider (true);
	}

	private void OnSelectItem(object obj)
	{
		// Other selection types are ignored.
		PossessedItemsWidget prdItemsWidget = obj as PossessedItemsWidget;
		
		if (prdItemsWidget != null) {
			_shopConfirmDialog.type = ShopConfirmType.USE;
			_shopConfirmDialog.widgetData = prdItemsWidget.widgetData;
			// userNum takes the owned count, which ConButtomMessage and SetupDialog use for the
			// count text.
			_shopConfirmDialog.userNum = prdItemsWidget.widgetData.possessNum;

			
			// Plays the slide clip in reverse, enabling the dialog object first.
			TDActiveAnimation.Play(_shopConfirmDialog.GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Reverse,
			                       AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
			
		}
	}

	void Update()
	{
		// The confirm dialog raises isReload after a change; the flag is cleared before rebuilding
		// so each request rebuilds the grid once, filtering by currentCategory again.
		if(_shopConfirmDialog.isReload)
		{
			List<ProtocolStruct.PossessedItems> arr=new List<ProtocolStruct.PossessedItems>();

			_shopConfirmDialog.isReload =false;
			switch(currentCategory)
			{
			case 1:
				_itemContainer.Clear();
				//カテゴリ１ガチャアイテムの絞り込み
				arr = TDDataManager.instance.possessedItemsData.possessedItems.FindAll(o => o.category == 1);
				_itemContainer.SetContents(arr.ToArray());
				break;
			case 2:
				_itemContainer.Clear();
				//カテゴリ2特殊アイテムの絞り込み
				arr = TDDataManager.instance.possessedItemsData.possessedItems.FindAll(o => o.category == 2);
				_itemContainer.SetContents(arr.ToArray());
				break;
			case 3:
				_itemContainer.Clear();
				//カテゴリ3花火アイテムの絞り込み
				arr = TDDataManager.instance.possessedItemsData.possessedItems.FindAll(o => o.category == 3);
				_itemContainer.SetContents(arr.ToArray());
				break;
			default:
				break;
			}
		}
	}


}
