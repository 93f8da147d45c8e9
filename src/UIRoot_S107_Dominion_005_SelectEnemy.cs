/*
 * Lets the player pick a dominion opponent and start a battle. OnStartScene requests the enemy
 * list, and OnReceiveProtocol builds one clickable panel per enemy under a grid and then listens
 * for DominionAutoPlacement. Tapping a panel copies that enemy into the pre-battle view and
 * animates it in. Tapping battle sends the auto-placement request, and its response becomes a
 * DominionBattleBootParam for the battle scene. _viewState and the pre-battle animation decide
 * what back does and whether taps are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIRoot_S107_Dominion_005_SelectEnemy : MonoBehaviour
{
	// ================================================================================
	// constant

	private enum ViewState
	{
		List,
		PreBattle,
	}

	// ================================================================================
	// variable (SerializeField)

	[SerializeField]
	private UIDraggablePanel _draggablePanel;

	[SerializeField]
	private UIGrid _grid;

	[SerializeField]
	private S107_005_PlayerPanel _prefab_PlayerPanel;

	[SerializeField]
	private GameObject _view_PreBattle;

	[SerializeField]
	private S107_005_PlayerPanel _preBattlePlayer_Me;

	[SerializeField]
	private S107_005_PlayerPanel _preBattlePlayer_Enemy;

	[SerializeField]
	private MultipleAssetLoader _assetLoader;
	
 	[SerializeField]
 	private UISprite _titleSelect;

	[SerializeField]
	private UISprite _titleConfirm;


	// ================================================================================
	// variable (private)


	private ViewState _viewState;
	/// <summary>
	/// Win and loss counts from the enemy list response, kept for the player's own pre-battle
	/// panel.
	/// </summary>
	private int winCnt;
	private int loseCnt;

	// ================================================================================
	// accessor

	private bool isBusy
	{
		// True while the pre-battle view's animation plays, whether it is sliding in or out. Enemy
		// taps and back taps are ignored during that time.
		get
		{
			return _view_PreBattle.GetComponent<Animation>().isPlaying;
		}
	}

	// ================================================================================
	// function

	private IEnumerator OnStartScene(TDSceneEvent ev)
	{
		yield return TDSceneManager.instance.ShowCustomBackground(2);

		_titleConfirm.gameObject.SetActiveRecursively(false);
		_titleSelect.gameObject.SetActiveRecursively(true);

		_viewState = ViewState.List;

		var service = new ProtocolService.DominionEnemyList();
		
		// リスナー登録しておく
		TDProtocolManager.AddProtocolListener( service.protocolId , gameObject , "OnReceiveProtocol" );
		
		// 送信
		yield return TDProtocolManager.Request( service , IndicatorPosition.Center );
	}

	private void OnReceiveProtocol( CommonProtocolEvent prt_event )
	{
		Debug.Log("OnReceiveProtocol");
		
		// リスナー削除
		TDProtocolManager.RemoveProtocolListener( prt_event.protocolService.protocolId , gameObject , "OnReceiveProtocol" );

		var prt = prt_event.protocolService as ProtocolService.DominionEnemyList;

		// The reservation mode is set before any panel receives the shared loader, and
		// RunReservations is called once after every panel has its enemy assigned.
		_assetLoader.defaultReserveMode = MultipleAssetLoader.ReserveMode.None;
		winCnt = prt.response.winCnt;
		loseCnt = prt.response.loseCnt;
		foreach (var enemy in prt.response.enemies)
		{
			var panelNode = TDGameObjectUtility.CreateObjectFromPrefab(_prefab_PlayerPanel.gameObject, _grid.transform);
			var panel = panelNode.GetComponent<S107_005_PlayerPanel>();
			panel.transform.localScale = Vector3.one;
			panel.assetLoader = _assetLoader;
			panel.enemy = enemy;
			panel.GetComponent<UIDragPanelContents>().draggablePanel = _draggablePanel;
			// Each panel gets a UIButtonMessage that calls OnTapEnemy on this object when clicked,
			// passing the panel's game object. That is how OnTapEnemy finds the
			// S107_005_PlayerPanel.
			var bVM = panel.gameObject.AddComponent<UIButtonMessage>();
			bVM.target = gameObject;
			bVM.trigger = UIButtonMessage.Trigger.OnClick;
			bVM.functionName = "OnTapEnemy";
		}

		_grid.Reposition();

		_assetLoader.RunReservations();
		// Registered only after the list arrives. OnRemoveScene removes it together with every
		// other listener of this object.
		TDProtocolManager.AddProtocolListener( ProtocolId.DominionAutoPlacement , gameObject , "OnReceivePrtDominionAutoPlacement" );
		
	}

	private IEnumerator OnRemoveScene()
	{
		TDSceneManager.instance.LockSceneChange();
		
		TDProtocolManager.RemoveProtocolListener(gameObject);

		var trans = _grid.transform;
		// Here each child is detached and destroyed immediately before the frame wait, one per
		// frame, while scene changes stay locked.
		while (trans.childCount > 0)
		{
			// 親から剥がさないとこのフレームの再描画でオブジェクトが残るのでここで親から剥がす
			var child = trans.GetChild(0);
			child.transform.parent = null;
			DestroyImmediate(child.gameObject);
			yield return 0;
		}

		TDSceneManager.instance.UnlockSceneChange(false);
	}
	
	private void OnTapEnemy( GameObject button )
	{
		if (isBusy)
		{
			return;
		}

		// A tap from an object without a player panel does nothing.
		var panel = button.transform.GetComponent<S107_005_PlayerPanel>();
		if (panel != null)
		{
			_titleConfirm.gameObject.SetActiveRecursively(true);
			_titleSelect.gameObject.SetActiveRecursively(false);

			_preBattlePlayer_Me.assetLoader = _assetLoader;
			_preBattlePlayer_Me.SetMyInfo(winCnt, loseCnt);
			_preBattlePlayer_Enemy.assetLoader = _assetLoader;
			_preBattlePlayer_Enemy.enemy = panel.enemy;
			// The same asset loader serves the list and both pre-battle panels. RunReservations
			// runs again to start loads requested by the newly assigned panels.
			_view_PreBattle.SetActiveRecursively(true);

			_draggablePanel.GetComponent<Animation>().Play("Anim_S107_005_ListOut");
			_view_PreBattle.GetComponent<Animation>().Play("Anim_S107_005_PreBattleIn");
			_viewState = ViewState.PreBattle;
			_assetLoader.RunReservations();
		}
	}

	private void OnTapBattle( GameObject button )
	{
		// Nothing is sent unless the selected enemy has user info. The request uses deck 1 on both
		// sides, matching the deck filter applied when the response builds the ally deck.
		if (_preBattlePlayer_Enemy.enemy == null
		    || _preBattlePlayer_Enemy.enemy.userInfo == null)
		{
			return;
		}
		
		var service = new ProtocolService.DominionAutoPlacement();
		service.request.deckId = 1;
		service.request.enemyUserId = _preBattlePlayer_Enemy.enemy.userInfo.userId;
		service.request.enemyDeckId = 1;
		// 送信
		TDProtocolManager.Request( service , IndicatorPosition.Center );
	}

	private void OnReceivePrtDominionAutoPlacement( CommonProtocolEvent prt_ev )
	{
		var prt = prt_ev.protocolService as ProtocolService.DominionAutoPlacement;
		// An error message shows an alert and leaves the player on the pre-battle view.
		if (prt.errorMessage != null)
		{
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "對戰對手情報取得失敗", "錯誤");
			return;
		}

		var myUserData = TDDataManager.instance.userData;
		var enemyUserData = _preBattlePlayer_Enemy.enemy.userInfo;

		var bootParam = new DominionBattleBootParam();

		bootParam.battleId = prt.response.battleId;
		
		// 自分のデッキ
		var allyDeck = new List<TDCardData>();
		foreach( TDCardData card in myUserData.cardData )
		{
			// デッキ1に配置されているカードのみを登録
			if (card.deckId == 1)
			{
				allyDeck.Add( card );
			}
		}
		bootParam.allyDeck = allyDeck.ToArray();
		
		// 自分のフォメ
		bootParam.allyFormation = new int[prt.response.unitPositions.Length][];
		// Each formation row is {seqId, x, y}, one per unit position in the response.
		for (int i = 0; i < bootParam.allyFormation.Length; ++i )
		{
			var f = prt.response.unitPositions[i];
			bootParam.allyFormation[i] = new [] {f.seqId, f.x, f.y};
		}
		
		// プレイヤーのデッキ情報
		bootParam.allyDeckId = prt.response.deckid;
		bootParam.allyNickname = myUserData.nickname;
		bootParam.allyGrade = myUserData.gradeId;
		bootParam.allyAffliation = (TDAffiliationCode)myUserData.affiliation;
		
		// 対戦相手の情報
		bootParam.enemyDeck = new TDCardData[prt.response.enemyPositions.Length];
		for (int i = 0; i < bootParam.enemyDeck.Length; ++i)
		{
			var pos = prt.response.enemyPositions[i];
			// Enemy cards are rebuilt from position data alone, with only the sequence id, card id
			// and normal skill id filled in.
			bootParam.enemyDeck[i] = new TDCardData(new ProtocolStruct.CardInfo { seqId = pos.seqId, cardId = pos.cardId, normalSkId = pos.normalSkId });
		}
		bootParam.enemyFormation = new int[prt.response.enemyPositions.Length][];
		for (int i = 0; i < bootParam.enemyFormation.Length; ++i )
		{
			var f = prt.response.enemyPositions[i];
			// The enemy x is mirrored to 5 minus x: 3 becomes 2, 4 becomes 1 and 5 becomes 0,
			// while y is kept.
			bootParam.enemyFormation[i] = new[] { f.seqId, 2 - (f.x - 3), f.y };
		}
		// The enemy ids come from the request held by the service. The nickname, grade and
		// affiliation come from the selected enemy panel.
		bootParam.enemyUserId = prt.request.enemyUserId;
		bootParam.enemyDeckId = prt.request.enemyDeckId;
		bootParam.enemyNickname = enemyUserData.nickname;
		bootParam.enemyGrade = enemyUserData.gradeId;
		bootParam.enemyAffliation = (TDAffiliationCode)enemyUserData.affiliation;
		
		TDSceneManager.instance.ChangeScene(TDSceneId.S202_DominionBattle, bootParam);
	}
	
	private void OnTapBack()
	{
		if (isBusy)
		{
			return;
		}

		// From the list, back leaves for the dominion menu. From the pre-battle view it plays the
		// reverse animations and returns to the list without leaving the scene.
		switch (_viewState)
		{
		case ViewState.List:
			TDSceneManager.instance.ChangeScene(TDSceneId.S107_Dominion_001_Menu);
			break;
		case ViewState.PreBattle:
			_titleConfirm.gameObject.SetActiveRecursively(false);
			_titleSelect.gameObject.SetActiveRecursively(true);

			_draggablePanel.GetComponent<Animation>().Play("Anim_S107_005_ListIn");
			_view_PreBattle.GetComponent<Animation>().Play("Anim_S107_005_PreBattleOut");
			_viewState = ViewState.List;


			break;
		}
	}
}
