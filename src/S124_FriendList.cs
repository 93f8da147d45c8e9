/*
 * Drives a friend screen that shows either the player's friend list or their pending friend
 * requests in one table, switching between the two through tab callbacks. Each refresh blanks the
 * labels, disables the buttons and clears the table, then sends a protocol request. The reply
 * handler refills otherUserInfo, the labels and the table, and re-enables the buttons. The reply
 * handlers also join the players' bushiIds into one comma-separated string for an avatar request,
 * and OnReceiveAvatarURL splits each returned result into an id and a URL. A shared dialog serves
 * the release, request-cancel and search actions, and its close callback reloads the current tab
 * when the dialog reports a result.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class S124_FriendList : MonoBehaviour {

	public TDUITableContainer container;
	public S124_Friend_Dialog dialog;
	public UIWidget tabWindow;
	public UICheckbox tabFriend;
	public UICheckbox tabRequestFriend;
	
	public UILabel friendTitle;
	public UILabel friendNum;
	public UILabel nextAssistTitle;
	public UILabel nextAssistTime;

	public UIButton assistButton;
	public UIButton searchButton;
	public UIButton commentButton;
	public UIButton returnButton;
	
	/// <summary>
	/// Players shown in the table for whichever tab loaded last; both reply handlers clear and
	/// refill this same list, so switching tabs replaces its entries and any avatar URLs stored on
	/// them.
	/// </summary>
	List<TDOtherPlayerInfo> otherUserInfo = new List<TDOtherPlayerInfo>();
	/// <summary>
	/// Searched by OnReceiveAvatarURL only when a bushiId is not found in otherUserInfo.
	/// </summary>
	List<TDOtherPlayerInfo> requestOtherUserInfo = new List<TDOtherPlayerInfo>();

	int _prevFriendsCount;

	/// <summary>
	/// Becomes true when the first friend list reply arrives; until then both tab callbacks ignore
	/// clicks, so toggling a tab during startup sends no extra request.
	/// </summary>
	bool	_isInitialized;
	bool	_isReservedUpdate;
	
	
	
	/// <summary>
	/// タブの種類
	/// </summary>
	enum TabKind{
		Friend,
		RequestFriend,
	}
	/// <summary>
	/// Names the list the table currently holds. It is set only in the reply handlers, so it
	/// reflects the last list actually received, and it drives both tab guards and the reload
	/// choice in OnCloseDialog.
	/// </summary>
	TabKind _tabKind;
	

	/// <summary>
	/// mixi側から更新がかかることがあるため、
	/// 強制的に１回初期化
	/// </summary>
	void OnAwakeScene()
	{
		friendTitle.text = string.Empty;
		friendNum.text = string.Empty;
		nextAssistTitle.text = string.Empty;
		nextAssistTime.text = string.Empty;
	}

	/// <summary>
	/// 遷移していたらちゃんと表示し直す
	/// </summary>
	IEnumerator OnStartScene(TDSceneEvent ev)
	{
		// Boot data may carry a FriendFuncType; when it does, the dialog is opened in that mode
		// before any list is loaded.
		var bootParam = ev.data as Dictionary<string, object>;
		if(bootParam != null)
		{
			CommonDebug.Log(bootParam);
			object param;
			if(bootParam != null && bootParam.TryGetValue("FriendFuncType", out param) &&
			   param is S124_Friend_FuncType)
			{
				var fType = (S124_Friend_FuncType)((int)param);
				dialog.type = fType;
				TDActiveAnimation.Play(dialog.GetComponent<Animation>(),
				                       "S124_Dialog_Anim",
				                       AnimationOrTween.Direction.Forward,
				                       AnimationOrTween.EnableCondition.EnableThenPlay,
				                       AnimationOrTween.DisableCondition.DisableAfterReverse);
			}
		}
		// Waits one frame at a time while the dialog's GameObject is active, so the list request
		// is sent only after a dialog opened at boot has closed, or at once if none is open.
		while(dialog.gameObject.active)
		{
			yield return 0;
		}

		if(TDSceneManager.instance != null)
		{
			TDSceneManager.instance.HideFooter();
			TDSceneManager.instance.HideHeader();
		}
		if(NaviCharacter.main != null)
		{
			NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
		}
		RequestFriendList();
	}

	void Update () {
	}
	
	public void RequestFriendList()
	{
		//表示の初期化
		friendTitle.text = string.Empty;
		friendNum.text = string.Empty;
		nextAssistTitle.text = string.Empty;
		nextAssistTime.text = string.Empty;

		// The buttons stay disabled until a reply handler runs, so no action can be taken against
		// a half-loaded list.
		assistButton.isEnabled = false;
		searchButton.isEnabled = false;
		commentButton.isEnabled = false;
		returnButton.isEnabled = false;
		container.Clear();//一度クリア

		var getFriendListRequest = new ProtocolService.GetFriendList();
		// The listener names its handler by string, so OnFriendListReceive must keep exactly this
		// name.
		TDProtocolManager.AddProtocolListener(getFriendListRequest.protocolId,this.gameObject, "OnFriendListReceive", 0);
		TDProtocolManager.Request(getFriendListRequest);
	}


	public void OnFriendListReceive(CommonProtocolEvent protocolEvent)
	{
		Debug.Log("OnFriendListReceive" );
		ProtocolService.GetFriendList service = protocolEvent.protocolService as ProtocolService.GetFriendList;


		// Each protocol entry is wrapped in a TDOtherPlayerInfo so that an avatarUrl can be stored
		// on it later.
		otherUserInfo.Clear();
		foreach (ProtocolStruct.OtherPlayerInfo info in service.response.otherUserInfo)
		{	
			var otherInfo =  new TDOtherPlayerInfo(info);
			otherUserInfo.Add(otherInfo);
		}
		
		// Stored before updateFriendNum, which reads it for the "count/max" text; for example, 12
		// friends with maxFriends 50 shows "12/50".
		TDDataManager.instance.userData.friends = service.response.friends;

		//友人数の表示
		updateFriendNum(TabKind.Friend);
		//次回協力可能時間の表示
		updateAssistTime();
		//協力申請ボタンの制御
		updateAssistButton();
		searchButton.isEnabled = true;
		commentButton.isEnabled = true;
		returnButton.isEnabled = true;
		// Set only after the reply, so a tab click made while the request is still pending sees
		// the previous tab.
		_tabKind = TabKind.Friend;
		_isInitialized = true;

		List<string> bushiIdList = new List<string>();
		//武士アバターリクエスト
		foreach (TDOtherPlayerInfo info in otherUserInfo)
		{
			// Entries with a null or empty bushiId are left out of the avatar request.
			if(info.bushiId != null && !info.bushiId.Equals(string.Empty))
			{
				bushiIdList.Add(info.bushiId);
			}
		}
		Debug.Log("Bushi Cnt:" + bushiIdList.Count);
		if(bushiIdList.Count > 0)
		{
			// Commas go only between ids; for example, ids b1, b2 and b3 give "b1,b2,b3", and a
			// single id gives just "b1".
			string bushiIds = string.Empty;
			foreach(var item in bushiIdList)
			{
				if(!bushiIds.Equals(string.Empty))
				{
					bushiIds = bushiIds+",";
				}
				bushiIds = bushiIds + item;
			}	

			Debug.Log("Bushi GetAvatar");
			TDNativePlugin.GetAvatar(bushiIds, TDNativePlugin.GetAvatarType.bustup, TDNativePlugin.GetAvatarSize.small , this.gameObject.name );
		}

		//ユーザデータの表示
		container.SetContents(otherUserInfo.ToArray());
	}

	public void OnReceiveAvatarURL(string result)
	{
		Debug.Log("OnReceiveAvatarURL" + result);
		if(result != null && !result.Equals(string.Empty))
		{
			// Splits at the first comma only; for example, "b1,u1,u2" gives the bushiId "b1" and
			// the URL "u1,u2".
			int splitPos = result.IndexOf(",");
			string bushiId =  result.Substring(0, splitPos);
			string avatarUrl = result.Substring(splitPos+1);

			// Searches the current list first and then requestOtherUserInfo, and only the first
			// matching entry receives the URL.
			bool findUser = false;
			foreach(var userInfo in otherUserInfo)
			{
				if(bushiId.Equals(userInfo.bushiId))
				{
					userInfo.avatarUrl = avatarUrl;
					findUser = true;
					break;
				}
			}
			if(!findUser)
			{
				foreach(var userInfo in requestOtherUserInfo)
				{
					if(userInfo.bushiId.CompareTo(bushiId) == 0)
					{
						userInfo.avatarUrl = avatarUrl;
						findUser = true;
						break;
					}
				}
			}

			if(!findUser)
			{
				Debug.Log("User is Not Find");
			}
		}
	}

	public void OnReceiveGetAvatar(string result)
	{
	}


	public void RequestMyFriendRequestList()
	{
		//表示の初期化
		friendTitle.text = string.Empty;
		friendNum.text = string.Empty;
		nextAssistTitle.text = string.Empty;
		nextAssistTime.text = string.Empty;
		
		assistButton.isEnabled = false;
		searchButton.isEnabled = false;
		commentButton.isEnabled = false;
		returnButton.isEnabled = false;
		container.Clear();//一度クリア
		
		// Same reset sequence as RequestFriendList, but sends GetMyFriendRequestList and routes
		// the reply to OnMyFriendRequestListReceive.
		var getFriendRequestListRequest = new ProtocolService.GetMyFriendRequestList();
		TDProtocolManager.AddProtocolListener(getFriendRequestListRequest.protocolId,this.gameObject, "OnMyFriendRequestListReceive", 0);
		TDProtocolManager.Request(getFriendRequestListRequest);
	}


	public void OnMyFriendRequestListReceive(CommonProtocolEvent protocolEvent)
	{
		ProtocolService.GetMyFriendRequestList service = protocolEvent.protocolService as ProtocolService.GetMyFriendRequestList;


		// Reuses otherUserInfo, so the friend entries loaded earlier are dropped when this tab
		// loads; the stored friend count is not changed here.
		otherUserInfo.Clear();
		foreach (ProtocolStruct.OtherPlayerInfo info in service.response.otherUserInfo)
		{	
			var otherInfo =  new TDOtherPlayerInfo(info);
			otherUserInfo.Add(otherInfo);
		}

		// Called after the list is filled, because the request tab's count is otherUserInfo.Count.
		updateFriendNum(TabKind.RequestFriend);
		//次回協力可能時間の表示
		updateAssistTime();
		//協力申請ボタンの制御
		updateAssistButton();
		searchButton.isEnabled = true;
		commentButton.isEnabled = true;
		returnButton.isEnabled = true;
		_tabKind = TabKind.RequestFriend;

		List<string> bushiIdList = new List<string>();
		//武士アバターリクエスト
		foreach (TDOtherPlayerInfo info in otherUserInfo)
		{
			if(info.bushiId != null && !info.bushiId.Equals(string.Empty) && info.avatarUrl != null && !info.avatarUrl.Equals(string.Empty))
			{
				bushiIdList.Add(info.bushiId);
			}
		}
		
		if(bushiIdList.Count > 0)
		{
			string bushiIds = string.Empty;
			foreach(var item in bushiIdList)
			{
				if(!bushiIds.Equals(string.Empty))
				{
					bushiIds = bushiIds+",";
				}
				bushiIds = bushiIds + item;
			}	
			TDNativePlugin.GetAvatar(bushiIds, TDNativePlugin.GetAvatarType.bustup, TDNativePlugin.GetAvatarSize.small , this.gameObject.name );
		}
		
		//申請中ユーザデータの表示
		container.SetContents(otherUserInfo.ToArray());
	}


	/// <summary>
	/// 友人数の更新
	/// </summary>
	/// <param name="kind">Kind.</param>
	private void updateFriendNum(TabKind kind)
	{
		// The friend tab shows the stored friends over maxFriends, while the request tab shows
		// only the entry count; for example, 3 requests shows "3". Any other kind leaves both
		// labels empty.
		string friendtitle = string.Empty;
		string friendnum = string.Empty;
		
		switch(kind)
		{
		case TabKind.Friend:
			friendtitle = "好友";
			friendnum = string.Format("{0}/{1}",TDDataManager.instance.userData.friends, TDDataManager.instance.userData.maxFriends);
			break;
		case TabKind.RequestFriend:
			friendtitle = "申請中好友";
			friendnum = string.Format("{0}",otherUserInfo.Count);
			break;
		default:
			break;
		}
		friendTitle.text = friendtitle;
		friendNum.text = friendnum;
	}

	/// <summary>
	/// 次回協力可能時間の更新
	/// </summary>
	public void updateAssistTime()
	{
		nextAssistTitle.text = "下回可協助時間";
		string time = TDDataManager.instance.GetNextAssistTimeString();

		// An empty string from the data manager is shown as a dashed placeholder instead of a
		// blank label.
		time = time == string.Empty ? "-- : -- : --" : time;
		
		nextAssistTime.text = time;
	}

	/// <summary>
	/// 協力申請ボタンの更新
	/// </summary>
	public void updateAssistButton()
	{
		// The enabled state comes entirely from the data manager and is recomputed on every list
		// reply.
		assistButton.isEnabled = TDDataManager.instance.CheckAssistEnabled();
	}

	void OnShowFriend()
	{
		// Requests a reload only when the other list is loaded, so clicking the tab that is
		// already showing, or clicking before the first reply, does nothing.
		if(_isInitialized && _tabKind != TabKind.Friend)
		{
			RequestFriendList();
		}
	}
	void OnShowRequestFriend()
	{
		if(_isInitialized && _tabKind != TabKind.RequestFriend)
		{
			RequestMyFriendRequestList();
		}
	}




	void OnReturn()
	{
		TDSceneManager.instance.ChangeScene(TDSceneId.S120_Menu);
	}

	private void OnFriendSelect(UnityEngine.Object obj)
	{
		S124_TableItemWidget item = obj as S124_TableItemWidget;
		
		// The close callback, mode and target user are all set before the dialog animation starts.
		dialog.onFinishedClose = OnCloseDialog;
		dialog.type = S124_Friend_FuncType.RELEASE;
		dialog.targetUser = item.userInfo;
		
		// Opens the dialog by playing its animation in reverse; the object is disabled after it
		// later plays forward.
		TDActiveAnimation.Play(dialog.GetComponent<Animation>(),
		                       string.Empty,
		                       AnimationOrTween.Direction.Reverse,
		                       AnimationOrTween.EnableCondition.EnableThenPlay,
		                       AnimationOrTween.DisableCondition.DisableAfterForward);
	}

	private void OnReleaseFriend (UnityEngine.Object obj)
    {
        S124_TableItemWidget item = obj as S124_TableItemWidget;

        // Same setup as OnFriendSelect, in release mode, for the tapped item's user.
        dialog.onFinishedClose = OnCloseDialog;
        dialog.type = S124_Friend_FuncType.RELEASE;
        dialog.targetUser = item.userInfo;

        TDActiveAnimation.Play(dialog.GetComponent<Animation>(),
                               string.Empty,
                               AnimationOrTween.Direction.Reverse,
                               AnimationOrTween.EnableCondition.EnableThenPlay,
                               AnimationOrTween.DisableCondition.DisableAfterForward);
    }

	private void OnReleaseRequest(UnityEngine.Object obj)
	{
		S124_TableItemWidget item = obj as S124_TableItemWidget;
		if(obj == null)
		{
			return;
		}
		dialog.onFinishedClose = OnCloseDialog;
		// Uses the RELEASE_REQUEST mode for the tapped request entry.
		dialog.type = S124_Friend_FuncType.RELEASE_REQUEST;
		dialog.targetUser = item.userInfo;
		
		TDActiveAnimation.Play(dialog.GetComponent<Animation>(),
		                       string.Empty,
		                       AnimationOrTween.Direction.Reverse,
		                       AnimationOrTween.EnableCondition.EnableThenPlay,
		                       AnimationOrTween.DisableCondition.DisableAfterForward);
	}
	/// <summary>
	/// チャット
	/// </summary>
	/// <param name="obj">Object.</param>
	private void OnChatFriend(UnityEngine.Object obj)
	{
		var myUserData = TDDataManager.instance.userData;
        // The native launch runs before the chain checks below, whatever their outcome.
        TDNativePlugin.LaunchLobi();
        //ここはダブルチェック
        if (myUserData.nakamapId.chain == 1)
        {
            S124_TableItemWidget item = obj as S124_TableItemWidget;
            if (item.userInfo.nakamapId.chain == 1)
            {
                List<string> acntHashList = new List<string>();
                acntHashList.Add(item.userInfo.userId.ToString());
            }
        }
	}

	void OnClickSearch()
	{
		// Search mode sets no target user, so targetUser keeps whatever value it had before.
		dialog.type = S124_Friend_FuncType.SEARCH;
		dialog.onFinishedClose = OnCloseDialog;
		TDActiveAnimation.Play(dialog.GetComponent<Animation>(),
		                       string.Empty,
		                       AnimationOrTween.Direction.Reverse,
		                       AnimationOrTween.EnableCondition.EnableThenPlay,
		                       AnimationOrTween.DisableCondition.DisableAfterForward);
	}

	/// <summary>
	/// ダイアログを閉じた後
	/// </summary>
	void OnCloseDialog()
	{
		// Unregisters itself first, so a later close of the dialog that was not opened from this
		// class does not trigger a reload.
		dialog.onFinishedClose = null;
		// Reloads only when the dialog reports a result, and chooses the list by _tabKind so that
		// the tab on screen is the one refreshed.
		if(dialog.result)
		{	
			//リロード
			if(_tabKind == TabKind.Friend)
			{
				RequestFriendList();
			}
			else
			{
				RequestMyFriendRequestList();
			}
		}
	}
}
