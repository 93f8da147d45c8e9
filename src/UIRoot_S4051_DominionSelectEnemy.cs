/*
 * Runs the tutorial enemy-select screen for a dominion battle. OnStartScene builds one fixed
 * opponent panel from hard-coded data plus the player's own leader card, and points the arrow at
 * it. Tapping the panel switches to a pre-battle view. The battle tap then fills a
 * DominionBattleBootParam from the player's deck 1, mirrors that deck as the enemy's with preset
 * positions, and changes to the tutorial battle scene. While the pre-battle view's animation
 * plays, isBusy makes enemy and back taps do nothing. OnRemoveScene locks scene changes while it
 * tears down the list.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class UIRoot_S4051_DominionSelectEnemy : MonoBehaviour {

	[SerializeField]
	UIDraggablePanel _draggablePanel;
	[SerializeField]
	UIGrid _grid;
	[SerializeField]
	S107_005_PlayerPanel _prefab_PlayerPanel;

	[SerializeField]
	GameObject _view_PreBattle;
	[SerializeField]
	S107_005_PlayerPanel _preBattlePlayer_Me;
	[SerializeField]
	S107_005_PlayerPanel _preBattlePlayer_Enemy;

	//アセットローダー
	[SerializeField]
	MultipleAssetLoader _assetLoader;
	
	//タイトルスプライト
	[SerializeField]
	UISprite _titleSelect;
	[SerializeField]
	UISprite _titleConfirm;

	//矢印
	[SerializeField]
	NaviArrow _naviArrow;
	
	//ボタン
	[SerializeField]
	UIButton _btnBack;
	[SerializeField]
	UIButton _btnBattle;

	// 画面状態
	enum ViewState
	{
		List,
		PreBattle,
	}
	/// <summary>
	/// Starts at List, the enum's first value, and switches only between List and PreBattle.
	/// </summary>
	ViewState _viewState;
	/// <summary>
	/// The win and loss counts stay zero for the tutorial and are shown on the player's own
	/// pre-battle panel.
	/// </summary>
	int winCnt = 0;
	int loseCnt = 0;

	void OnStartScene () {
		// The back button starts disabled, so the tutorial proceeds through the enemy panel.
		_btnBack.isEnabled = false;
		_titleConfirm.gameObject.SetActiveRecursively(false);
		_titleSelect.gameObject.SetActiveRecursively(true);

		// The opponent is built locally with the player's own leader card id instead of coming
		// from the server.
		var enemy = new ProtocolService.DominionEnemyList.Enemy();
		enemy.userInfo = new ProtocolStruct.OtherPlayerInfo();
		enemy.userInfo.battlePt = 0;
		enemy.userInfo.gradeId = 1;
		enemy.userInfo.level = 1;
		enemy.userInfo.nickname = "マーフィー";
		enemy.userInfo.leaderCard = new ProtocolStruct.CardInfo();
		enemy.userInfo.leaderCard.cardId = TDDataManager.instance.userData.leaderCard.cardId;
		enemy.winCnt = 0;
		enemy.loseCnt = 0;
		_assetLoader.defaultReserveMode = MultipleAssetLoader.ReserveMode.None;

		winCnt = 0;
		loseCnt = 0;

		GameObject cobj = TDGameObjectUtility.CreateObjectFromPrefab(_prefab_PlayerPanel.gameObject, _grid.transform);
		var player = cobj.GetComponent<S107_005_PlayerPanel>();
		player.transform.localScale = Vector3.one;
		player.assetLoader = _assetLoader;
		player.enemy = enemy;
		player.GetComponent<UIDragPanelContents>().draggablePanel = _draggablePanel;
		// NGUI's UIButtonMessage sends OnTapEnemy to this object on click, passing the panel's
		// game object.
		var ucom =  player.gameObject.AddComponent<UIButtonMessage>();
		ucom.target = gameObject;
		ucom.trigger = UIButtonMessage.Trigger.OnClick;
		ucom.functionName = "OnTapEnemy";

		//矢印制御（プレイヤーのボタンをチェイスする）
		_naviArrow.chaseTarget = player.transform;
		_naviArrow.rotZ = 0;
		_naviArrow.far = 50;
		_naviArrow.ShowArrow();


		// 中央合わせ
		_grid.Reposition();
		
		_assetLoader.RunReservations();
	}
	
	IEnumerator OnRemoveScene()
	{
		
		// Scene changes are locked until every panel has been destroyed.
		TDSceneManager.instance.LockSceneChange();

		yield return TDSceneManager.instance.HideCustomBackground(true);

		// プロトコルイベント削除
		TDProtocolManager.RemoveProtocolListener(gameObject);
		
		// パネル削除
		var trans = _grid.transform;
		// Each child is detached before DestroyImmediate, so childCount drops right away and the
		// loop ends; it yields one frame per child.
		while (trans.childCount > 0){
			var child = trans.GetChild(0);
			child.transform.parent = null;
			GameObject.DestroyImmediate(child.gameObject);
			yield return 0;
		}
		
		TDSceneManager.instance.UnlockSceneChange();
	}
	
	IEnumerator OnTapEnemy(GameObject button){
		// Taps are ignored while the pre-battle animation is still playing.
		if (isBusy) {
			yield break;
		}

		var panel = button.transform.GetComponent<S107_005_PlayerPanel>();
		if (panel != null) {
			//タイトルスプライトを切り替える
			_titleConfirm.gameObject.SetActiveRecursively(true);
			_titleSelect.gameObject.SetActiveRecursively(false);
			
			var anim = _view_PreBattle.GetComponent<Animation>();

			// 対戦詳細画面へ遷移
			_preBattlePlayer_Me.assetLoader = _assetLoader;
			_preBattlePlayer_Me.SetMyInfo(winCnt, loseCnt);
			_preBattlePlayer_Enemy.assetLoader = _assetLoader;
			_preBattlePlayer_Enemy.enemy = panel.enemy;
			_view_PreBattle.SetActiveRecursively(true);
			_draggablePanel.GetComponent<Animation>().Play ("Anim_S107_005_ListOut");
			_view_PreBattle.GetComponent<Animation>().Play ("Anim_S107_005_PreBattleIn");
			_viewState = ViewState.PreBattle;
			_assetLoader.RunReservations();

			// The arrow hides for 0.2 seconds while the views animate, then reappears on the
			// battle button.
			_naviArrow.HideArrow(false);
			yield return new WaitForSeconds(0.2f);
			//矢印制御（対戦ボタンをチェイスして止める）
			_naviArrow.chaseTarget = _btnBattle.transform;
			_naviArrow.rotZ = 180;
			_naviArrow.far = 50;
			_naviArrow.ShowArrow();
		}

	}

	/// <summary>
	/// Sorts by attack type, then attack, both ascending; for cards of the same type with attack
	/// 500 and 300, 500 - 300 = 200 is positive, so the 300 card comes first.
	/// </summary>
	int CompareCardAtk(TDCardData x, TDCardData y)
	{
		int ret = x.atkType - y.atkType;
		return ret == 0 ? x.atk - y.atk : ret;
	}

	void OnTapBattle(GameObject button){
		// Without a chosen enemy that has user info, the tap does nothing.
		if (_preBattlePlayer_Enemy.enemy == null 
		    || _preBattlePlayer_Enemy.enemy.userInfo == null) {
			return;
		}

		var userData = TDDataManager.instance.userData;

		var enemyUserData = _preBattlePlayer_Enemy.enemy.userInfo;

		// 対戦
		DominionBattleBootParam param = new DominionBattleBootParam();
		param.battleId = 0;

		// ユーザー情報
		var deck = new List<TDCardData>();
		// Only cards in deck 1 go into the battle deck.
		foreach(var card in userData.cardData){
			if (card.deckId == 1) {
				deck.Add(card);
			}
		}

		deck.Sort(CompareCardAtk);

		// One position pair per sorted card slot; there are only ten entries, so deck 1 must hold
		// at most ten cards.
		var battleIndex = new int[][]{
			new int[]{2,2},
			new int[]{2,4},
			new int[]{2,0},
			new int[]{1,3},
			new int[]{1,1},
			new int[]{2,3},
			new int[]{2,1},
			new int[]{0,0},
			new int[]{0,4},
			new int[]{1,2}
		};
		// Same pairs as the ally table, except slots 3 and 4, and slots 5 and 6 (zero-based), are
		// swapped.
		var tutorialEnemyIndex = new int[][]{
			new int[]{2,2},
			new int[]{2,4},
			new int[]{2,0},
			new int[]{1,1},
			new int[]{1,3},
			new int[]{2,1},
			new int[]{2,3},
			new int[]{0,0},
			new int[]{0,4},
			new int[]{1,2}
		};

		param.allyDeck = deck.ToArray();
		int i = 0;
		param.allyFormation = new int[param.allyDeck.Length][];
		for (int j=0; j < param.allyFormation.Length; ++j){
			// Each entry is the card's seqId followed by its slot's pair, so the first sorted card
			// gets {seqId, 2, 2}.
			param.allyFormation[j] = new int[]{param.allyDeck[j].seqId, battleIndex[j][0], battleIndex[j][1]};
		}
		param.allyDeckId = 1;
		
		param.allyNickname = userData.nickname;
		param.allyGrade = userData.gradeId;
		param.allyAffliation = (TDAffiliationCode)userData.affiliation;
		
		// 敵情報
		param.enemyDeck = new TDCardData[param.allyDeck.Length];
		// The enemy uses a copy of the ally array that holds the same card objects, so both sides
		// field the same cards.
		System.Array.Copy(param.allyDeck, param.enemyDeck, param.enemyDeck.Length);
		i = 0;
		param.enemyFormation = new int[param.enemyDeck.Length][];
		for (int j=0; j < param.allyFormation.Length; ++j){
			param.enemyFormation[j] = new int[]{param.enemyDeck[j].seqId, tutorialEnemyIndex[j][0], tutorialEnemyIndex[j][1]};
		}
		param.enemyUserId = -1;
		param.enemyDeckId = 1;
		param.enemyNickname = enemyUserData.nickname;
		param.enemyGrade = enemyUserData.gradeId;
		
		// Randim faces Ferarudo; Ferarudo, Gritennia and Murakumo all face Randim.
		switch (param.allyAffliation) {
		case TDAffiliationCode.Ferarudo  : param.enemyAffliation = TDAffiliationCode.Randim;   break;
		case TDAffiliationCode.Randim    : param.enemyAffliation = TDAffiliationCode.Ferarudo; break;
		case TDAffiliationCode.Gritennia : param.enemyAffliation = TDAffiliationCode.Randim;   break;
		case TDAffiliationCode.Murakumo    : param.enemyAffliation = TDAffiliationCode.Randim;      break;
		}
		TDSceneManager.instance.ChangeScene(TDSceneId.S4060_Tutorial_DominionBattle, param);
	}

	/// <summary>
	/// From the list, back leaves for the dominion menu; from the pre-battle view, it plays the
	/// reverse animations and returns to the list.
	/// </summary>
	void OnTapBack(){
		if (isBusy) return;
		switch (_viewState) {
		case ViewState.List:
			// 画面遷移
			TDSceneManager.instance.ChangeScene(TDSceneId.S107_Dominion_001_Menu);
			break;
		case ViewState.PreBattle:

			//タイトルスプライトを切り替える
			_titleConfirm.gameObject.SetActiveRecursively(false);
			_titleSelect.gameObject.SetActiveRecursively(true);

			_draggablePanel.GetComponent<Animation>().Play ("Anim_S107_005_ListIn");
			_view_PreBattle.GetComponent<Animation>().Play ("Anim_S107_005_PreBattleOut");
			_viewState = ViewState.List;
			break;
		}
	}

	/// <summary>
	/// True while the pre-battle view's Animation component is playing.
	/// </summary>
	bool isBusy { get { return _view_PreBattle.GetComponent<Animation>().isPlaying; } }

}
