/*
 * Lets the player pick a guest for a quest stage by requesting a random guest list and filling the
 * serialized guest panels from it. Tapping a panel either opens the detail panel or, if there is
 * none, hands the guest straight to the parent. Results reach the parent quest-stage root through
 * the SendMessage names SelectGuest, NoGuest and BackFromSelectGuest, after this scene removes
 * itself, so _owner must be resolved before any tap or response is handled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIRoot_S103_QuestStage_003_SelectGuest : MonoBehaviour {
	[SerializeField]
	private List<S103_GuestPanel> _guestList;			// ゲストパネルリスト
	[SerializeField]
	private UIPanel _guestDetailPanel;					// ゲスト詳細パネル
	[SerializeField]
	private UIButton _backButton;						// 戻るボタン
	
	private S103_GuestCardDetail _guestDetail;			// ゲスト詳細

	private UIRoot_S103_QuestStage _owner = null;
	
	/// <summary>
	/// シーン開始
	/// </summary>
	private IEnumerator OnStartScene() {
		//アプリケーション初期化待ち
		if (!TDApplication.isInitialized) {
			yield return 0;
		}
		
		//ゲスト詳細パネルを非活性
		if (_guestDetailPanel != null) {
			_guestDetailPanel.gameObject.SetActiveRecursively(false);
		}
		//親を設定
		GameObject owner = GameObject.Find("UIRoot_S103_QuestStage");
		// If the parent root or its component is missing, an error dialog is shown, the game
		// returns to the title scene and the coroutine stops before any request is sent.
		if (owner != null) {
			UIRoot_S103_QuestStage dialog = owner.GetComponent<UIRoot_S103_QuestStage>();
			if (dialog != null) {
				_owner = dialog;
			} else {
				TDSceneManager.instance.ShowErrorDialog("UIRoot_S103_QuestStage" + "未發現", "錯誤");
				TDSceneManager.instance.ChangeScene(TDSceneId.S100_Title);
				yield break;
			}
		} else {
			TDSceneManager.instance.ShowErrorDialog("UIRoot_S103_QuestStage" + "未發現", "錯誤");
			TDSceneManager.instance.ChangeScene(TDSceneId.S100_Title);
			yield break;
		}
		
		// The back button stays disabled until CreateGuestList runs, so the player cannot leave
		// while the guest request is in flight.
		_backButton.isEnabled = false;
		
		//ゲストリストを取得
		TDProtocolManager.AddProtocolListener(ProtocolId.GetGuestUser, gameObject, "OnReceiveStageListProtocol");
		ProtocolService.GetGuestUserService service = new ProtocolService.GetGuestUserService();
		service.request.type = ProtocolService.GetGuestUserService.Type_Random;
		yield return TDProtocolManager.Request(service, IndicatorPosition.Center);
	}
	
	/// <summary>
	/// シーン終了
	/// </summary>
	public IEnumerator OnRemoveScene() {
		// Scene changes stay locked while each loaded card texture is unloaded in turn; the empty
		// catch lets the loop go on to the unlock if Reset or deactivation throws.
		TDSceneManager.instance.LockSceneChange();
		
		foreach(S103_GuestPanel guestPanel in _guestList) {
			if (guestPanel != null) {
				//非表示にした際にテクスチャを開放
				if (guestPanel.card.isLoadComplete) {
					yield return guestPanel.card.UnloadTexture();
				}
				//アクティブを非アクティブに
				try {
					guestPanel.Reset();
					guestPanel.gameObject.SetActiveRecursively(false);
				} catch {
				}
			}
		}
		
		TDSceneManager.instance.UnlockSceneChange();
	}
	

	
	/// <summary>
	/// ゲストユーザー取得プロトコルのレスポンス
	/// </summary>
	/// <param name="prt_event">プロトコルイベント</param>
	public void OnReceiveStageListProtocol(CommonProtocolEvent prt_event) {
		//リスナー解除
		TDProtocolManager.RemoveProtocolListener(gameObject);
		
		//データを設定
		ProtocolService.GetGuestUserService service = prt_event.protocolService as ProtocolService.GetGuestUserService;

		CreateGuestList(service);

	}
	
	private void CreateGuestList(ProtocolService.GetGuestUserService service) {
		Debug.Log(service.response);
		// On a non-success status no panel is touched, but the back button is still re-enabled
		// below so the player can leave.
		if (service.response.status == (int)CommonTransportResponse.ResponseStatus.SUCCEED) {
			//ゲストリスト
			List<ProtocolStruct.OtherPlayerInfo> guestList = new List<ProtocolStruct.OtherPlayerInfo>();
			foreach (ProtocolStruct.OtherPlayerInfo info in service.response.guests) {
				guestList.Add(info);
			}
			
			//設定不足があったら補填
			for (int i = 0; i < _guestList.Count; i++) {
				S103_GuestPanel panel = _guestList[i];
				if (guestList.Count > i) {
					panel.gameObject.SetActiveRecursively(true);
					panel.info = guestList[i];
					panel.root = this.gameObject.GetComponent<UIRoot>();
				} else {
					panel.gameObject.SetActiveRecursively(false);
				}
			}
			
			//ゲストいない場合はこのパネルを削除
			if (guestList.Count == 0) {
				// With zero guests this scene removes itself and the parent is told through
				// NoGuest.
				TDSceneManager.instance.RemoveScene(TDSceneId.S103_QuestStage_003_SelectGuest);
				_owner.SendMessage("NoGuest");
			}
		}
		//ボタンを有効化
		_backButton.isEnabled = true;
	}
	
	private void OnTapDetailButton(Dialog result) {
		_guestDetailPanel.gameObject.SetActiveRecursively(false);
		// The detail panel is hidden either way; OK removes this scene and passes the shown guest
		// to the parent, while any other result just clears the selection.
		if (result == Dialog.OK) {
			//アイテムを設定して前画面へ
			TDSceneManager.instance.RemoveScene(TDSceneId.S103_QuestStage_003_SelectGuest);
			_owner.SendMessage("SelectGuest", _guestDetail.guestData);
		} else {
			_guestDetail.guestData = null;
		}
	}
	
	public void OnTapItem(object obj) {
		//ボタンを無効化
		_backButton.isEnabled = false;
		
		if(_guestDetailPanel != null) {
			_guestDetailPanel.gameObject.SetActiveRecursively(true);
			//パネル上のゲスト詳細が未設定だったら探す
			if (_guestDetail == null) {
				_guestDetail = _guestDetailPanel.GetComponentInChildren<S103_GuestCardDetail>();
				if (_guestDetail) {
					_guestDetail.onTapButton = OnTapDetailButton;
				}
			}
		}
		
		//ゲスト詳細が未設定の場合あったら今まで通りの処理
		if (_guestDetail != null) {
			_backButton.isEnabled = true;
			//ゲスト詳細パネルを設定
			_guestDetail.guestData = (ProtocolStruct.OtherPlayerInfo)obj;
			
			int isEndless = _owner.isEndlessQuest ? 1 : 0;
			// Endless quests use the current endless quest id as the stage id with isEndless 1;
			// other quests use the owner's stage id with isEndless 0.
			int stageId = _owner.isEndlessQuest ? TDDataManager.instance.currentEndlessData.questId : _owner.stageInfo.stageId;
			
			CardMap baseCard = CardMap.GetCard(_guestDetail.guestData.leaderCard.cardId);
			
			_guestDetail.favorable = null;
			if (baseCard != null) {
				// The favorable entry is looked up for this exact stage first, then with stage id
				// 0 as a fallback; if neither exists, favorable stays null.
				FavorableQuestMap favorableQuest = FavorableQuestMap.GetFavorableQuest(baseCard.baseCardId, isEndless, stageId);
				if (favorableQuest != null) {
					_guestDetail.favorable = favorableQuest;
				} else {
					FavorableQuestMap favorableDefault = FavorableQuestMap.GetFavorableQuest(baseCard.baseCardId, isEndless, 0);
					if (favorableDefault != null) {
						_guestDetail.favorable = favorableDefault;
					}
				}
			}
		} else {
			TDSceneManager.instance.RemoveScene(TDSceneId.S103_QuestStage_003_SelectGuest);
			//アイテムを設定して前画面へ
			_owner.SendMessage("SelectGuest", obj);		
		}
	}
	
	/// <summary>
	/// 戻るボタンを押した際の動作
	/// </summary>
	public void OnTapBack() {
		//ボタンを無効化
		_backButton.isEnabled = false;
		
		TDSceneManager.instance.RemoveScene(TDSceneId.S103_QuestStage_003_SelectGuest);
		_owner.SendMessage("BackFromSelectGuest");
	}
}
