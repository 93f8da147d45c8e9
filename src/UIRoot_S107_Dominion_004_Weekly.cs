/*
 * Shows last week's dominion result: each faction's battle points with a first-place marker, the
 * player's own points and faction, and a scrolling list of reward cells. OnStartScene sets up the
 * static parts and sends a DominionWeeklyResult request. The response arrives in
 * OnReceiveProtocol, which fills in the numbers and builds the cells. _bootParam, read at start,
 * decides both the back button label and where OnTapBack goes, and it is passed on to the ranking
 * scene. OnRemoveScene locks scene changes while it destroys the reward cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIRoot_S107_Dominion_004_Weekly : MonoBehaviour
{
	// ================================================================================
	// variable (SerializeField)

	[SerializeField]
	private DominionBattleRewardCell _prefab_rewardCell;

	[SerializeField]
	private UIDraggablePanel _panel_rewards;

	[SerializeField]
	private UIGrid _grid_rewards;

	[SerializeField]
	private UILabel _label_GetBP;
	
	[SerializeField]
	private S107_001_AffliationPanel[] _affliations;

	[SerializeField]
	private UILabel _btnlabelChangeScene;
	
	[SerializeField]
	private List<UISlicedSprite> _first_icon;
	
	[SerializeField]
	private List<UISlicedSprite> _team_icon;
	
	[SerializeField]
	private List<BitmapNumbers> _countryBP;
	
	[SerializeField]
	private BitmapNumbers _getBP;
	
	// ================================================================================
	// variable (private)

	private DominionWarResultBootParam _bootParam;
	
	/// <summary>
	/// The four flags mark which faction currently leads. They are fields, so they start false and
	/// keep their values between responses.
	/// </summary>
	private bool randFirstOn;
	private bool feFirstOn;
	private bool griFirstOn;
	private bool muraFirstOn;

	// ================================================================================
	// function

	private IEnumerator OnStartScene(TDSceneEvent ev)
	{
		yield return TDSceneManager.instance.ShowCustomBackground(2);
		
		_bootParam = ev.data as DominionWarResultBootParam;

		// The label choice mirrors OnTapBack. A missing boot param or the Menu view type goes back
		// to the dominion menu; any other view type goes to the new-arrival scene.
		if (_bootParam == null || _bootParam.viewType == DominionWarResultBootParam.ViewType.Menu)
		{
			_btnlabelChangeScene.text = "返回";
		}
		else
		{
			_btnlabelChangeScene.text = "主頁";
		}
		
		// First-place markers stay hidden until the response names a leader.
		_first_icon[0].gameObject.SetActiveRecursively(false);
		_first_icon[1].gameObject.SetActiveRecursively(false);
		_first_icon[2].gameObject.SetActiveRecursively(false);
		_first_icon[3].gameObject.SetActiveRecursively(false);
		
		int myAffiliation = TDDataManager.instance.userData.affiliation;
		// Indexes 0 to 3 of _team_icon and the other per-faction lists follow the order Randim,
		// Ferarudo, Gritennia, Murakumo. An affiliation outside these four leaves the team icons
		// untouched.
		switch ((TDAffiliationCode)myAffiliation)
		{
		case TDAffiliationCode.Randim:

			_team_icon[0].gameObject.SetActiveRecursively(true);
			_team_icon[1].gameObject.SetActiveRecursively(false);
			_team_icon[2].gameObject.SetActiveRecursively(false);
			_team_icon[3].gameObject.SetActiveRecursively(false);

			break;
		case TDAffiliationCode.Ferarudo:
			
			_team_icon[0].gameObject.SetActiveRecursively(false);
			_team_icon[1].gameObject.SetActiveRecursively(true);
			_team_icon[2].gameObject.SetActiveRecursively(false);
			_team_icon[3].gameObject.SetActiveRecursively(false);

			break;
		case TDAffiliationCode.Gritennia:

			_team_icon[0].gameObject.SetActiveRecursively(false);
			_team_icon[1].gameObject.SetActiveRecursively(false);
			_team_icon[2].gameObject.SetActiveRecursively(true);
			_team_icon[3].gameObject.SetActiveRecursively(false);

			break;
		case TDAffiliationCode.Murakumo:

			_team_icon[0].gameObject.SetActiveRecursively(false);
			_team_icon[1].gameObject.SetActiveRecursively(false);
			_team_icon[2].gameObject.SetActiveRecursively(false);
			_team_icon[3].gameObject.SetActiveRecursively(true);

			break;
		}
		
		// ヘッダー・フッター非表示
		TDSceneManager.instance.HideHeader();
		TDSceneManager.instance.HideFooter();

		// ナビはいつでも右
		if( NaviCharacter.main != null )
		{
			NaviCharacter.main.ShowCharacter( NaviCharacter.Position.Right );
		}

		// プロトコルを投げる。
		var service = new ProtocolService.DominionWeeklyResult();

		// 通信前にプロトコルイベントの送信先を変更しておく
		service.messageReceiver = gameObject;

		// エラー時は、プロトコルイベントを送らず、何もしない
		service.onClosedStatusErrorDialog = "OnStatusError";

		// リスナー登録しておく
		TDProtocolManager.AddProtocolListener( service.protocolId , gameObject , "OnReceiveProtocol" );

		// 送信
		yield return TDProtocolManager.Request( service ,IndicatorPosition.Center );
	}

	private void OnReceiveProtocol( CommonProtocolEvent prt_event )
	{
		Debug.Log("OnReceiveProtocol");

		// リスナー削除
		TDProtocolManager.RemoveProtocolListener( prt_event.protocolService.protocolId , gameObject , "OnReceiveProtocol" );

		var prt = prt_event.protocolService as ProtocolService.DominionWeeklyResult;

		if (prt.response.status != 0)
		{
			//報酬未受取・週間結果未保有・週間エントリーしていない場合、マイページに戻す
			
			TDSceneManager.instance.ChangeScene( TDSceneId.S102_MyPage );
		}

		
		foreach (var tmp in _affliations)
		{
			// The leading bp restarts at zero for each pass over the battle results.
			var _fistBP = 0;
			
			foreach (var _item in prt.response.battleResults)
			{
				switch ((TDAffiliationCode)_item.affiliation)
				{
				case TDAffiliationCode.Randim:
					_countryBP[0].value = _item.bp;

					// The comparison is strict, so the first entry with the highest bp wins. For
					// bp values 100, 300, 300, 50 in response order, the first 300 takes the lead
					// and the second 300 does not replace it.
					if (_fistBP < _item.bp)
					{
						_fistBP = _item.bp;
						randFirstOn = true;
						feFirstOn = false;
						griFirstOn = false;
						muraFirstOn = false;
					}
					break;
				case TDAffiliationCode.Ferarudo:
					_countryBP[1].value = _item.bp;
					
					if (_fistBP < _item.bp)
					{
						_fistBP = _item.bp;
						randFirstOn = false;
						feFirstOn = true;
						griFirstOn = false;
						muraFirstOn = false;
					}
					break;
				case TDAffiliationCode.Gritennia:
					_countryBP[2].value = _item.bp;
					
					if (_fistBP < _item.bp)
					{
						_fistBP = _item.bp;
						randFirstOn = false;
						feFirstOn = false;
						griFirstOn = true;
						muraFirstOn = false;
					}
					break;
				case TDAffiliationCode.Murakumo:
					_countryBP[3].value = _item.bp;
					
					if (_fistBP < _item.bp)
					{
						_fistBP = _item.bp;
						randFirstOn = false;
						feFirstOn = false;
						griFirstOn = false;
						muraFirstOn = true;
					}
					break;
				}

			}
			
			// At most one marker comes on, since each branch sets one flag and clears the others.
			// If no entry had bp above zero, the flags keep their earlier values.
			_first_icon[0].gameObject.SetActiveRecursively(randFirstOn);
			_first_icon[1].gameObject.SetActiveRecursively(feFirstOn);
			_first_icon[2].gameObject.SetActiveRecursively(griFirstOn);
			_first_icon[3].gameObject.SetActiveRecursively(muraFirstOn);
			
			_getBP.value = prt.response.getBp;
		}

		// 報酬を表示する
		if (prt.response.getVm > 0)
		{
			// Each positive amount gets its own cell, and so does each card or item entry.
			var cell = AddRewardCell();
			cell.SetVM(prt.response.getVm);
		}

		if (prt.response.FriendPt > 0)
		{
			var cell = AddRewardCell();
			cell.SetFriendPoint(prt.response.FriendPt);
		}
		
		if (prt.response.LivePt > 0)
		{
			var cell = AddRewardCell();
			cell.SetVM(prt.response.LivePt);
		}

		// A null card or item list adds no cells; otherwise every entry becomes a cell with its id
		// and count.
		if (prt.response.getCards != null)
		{
			foreach (var getCard in prt.response.getCards)
			{
				var cell = AddRewardCell();
				cell.SetCard(getCard.cardId, getCard.num);
			}
		}
		if (prt.response.getItems != null)
		{
			foreach (var getItem in prt.response.getItems)
			{
				var cell = AddRewardCell();
				cell.SetItem(getItem.itemId, getItem.num);
			}
		}

		// The cells are laid out once, after all of them have been parented to the grid.
		_grid_rewards.Reposition();
	}

	/// <summary>
	/// This method is named as a string on the service in OnStartScene. When the status error
	/// dialog closes, the scene leaves by the same route as the back button.
	/// </summary>
	private void OnStatusError()
	{
		OnTapBack();
	}

	/// <summary>
	/// Scene changes stay locked while the cells are torn down, one per frame, and are unlocked
	/// once the grid is empty. Here each removal waits a frame before detaching.
	/// </summary>
	private IEnumerator OnRemoveScene()
	{
		_bootParam = null;

		TDSceneManager.instance.LockSceneChange();

		var trans = _grid_rewards.gameObject.transform;
		while (trans.childCount > 0)
		{
			yield return 0;
			
			// 親から剥がさないとこのフレームの再描画でオブジェクトが残るのでここで親から剥がす
			var child = trans.GetChild(0);
			child.transform.parent = null;
			UnityEngine.Object.Destroy(child.gameObject);
		}

		TDSceneManager.instance.UnlockSceneChange(false);
	}
	
	// 報酬セルを生成します
	private DominionBattleRewardCell AddRewardCell()
	{
		// Position and scale are reset because changing the parent keeps the instance's world
		// transform; the grid's Reposition sets the final layout. Linking the draggable panel lets
		// a drag on a cell scroll the reward list.
		var cell = UnityEngine.Object.Instantiate(_prefab_rewardCell) as DominionBattleRewardCell;
		cell.transform.parent = _grid_rewards.transform;
		cell.transform.localPosition = Vector3.zero;
		cell.transform.localScale = Vector3.one;
		cell.GetComponent<UIDragPanelContents>().draggablePanel = _panel_rewards;
		return cell;
	}
	
	private void OnTapBack()
	{
		if( _bootParam == null || _bootParam.viewType == DominionWarResultBootParam.ViewType.Menu )
		{
			TDSceneManager.instance.ChangeScene(TDSceneId.S107_Dominion_001_Menu);
		}
		else
		{
			TDSceneManager.instance.ChangeScene(TDSceneId.S102_NewArrival);
		}
	}
	
	/// <summary>
	/// Requests last week's ranking and carries the current boot param inside the new one.
	/// </summary>
	private void OnTapRanking()
	{
		var bootParam = new DominionRankingBootParam();
		bootParam.weekType = DominionRankingBootParam.WeekType.LastWeek;
		bootParam.resultBootParam = _bootParam;
		
		TDSceneManager.instance.ChangeScene(TDSceneId.S107_Dominion_002_Ranking, bootParam);
	}
}
