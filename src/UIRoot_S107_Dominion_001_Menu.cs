/*
 * Drives the territory-war menu screen. OnStartScene hides the dialogs and crown icons, marks the
 * player's own faction and starts the BGM and background. It then requests the top info, with
 * footer buttons locked until that request returns. OnReceiveDominionTopInfo fills the four
 * faction BP counters, crowns the faction with the highest weekly BP, shows the earned BP and may
 * open the first-time dialog. While a battle cooldown remains, the Battle button goes through a
 * Yes/No alert to OnCloseAlertDialog and OnShowBattlePurchase, which opens the clear-time purchase
 * dialog. Lists indexed 0 to 3 follow the faction order Randim, Ferarudo, Gritennia, Murakumo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>TDシーン 「シーン107_01: 領土戦_メニュー画面」のUIの制御を行います。</summary>
public class UIRoot_S107_Dominion_001_Menu : MonoBehaviour {

	[SerializeField] private UILabel _ranklabel;

	#region 戦果画面内の変数
	/// <summary>
	/// Crown icons indexed in the same 0 to 3 faction order as _team_icon and _countryBP;
	/// OnStartScene hides all four and OnReceiveDominionTopInfo shows at most one of them.
	/// </summary>
	[SerializeField] private List<UISlicedSprite> _first_icon = new List<UISlicedSprite>();
	[SerializeField] private List<UISlicedSprite> _team_icon = new List<UISlicedSprite>();
	[SerializeField] private List<BitmapNumbers> _countryBP = new List<BitmapNumbers>();
	[SerializeField] private BitmapNumbers _getBP;
	[SerializeField] private BitmapNumbers _totalBP;
	[SerializeField] private UILabel	_nextRankBP;
	[SerializeField] private BitmapNumbers _myRanking;
	[SerializeField] private BitmapNumbers _todayBP;
	[SerializeField] private BitmapNumbers _weeklyBP;
	[SerializeField] private MonitoringBattleTime _monitoring;
	[SerializeField] private RewardIcons	_nextTotalReward;
	[SerializeField] private UILabel	_nextTotalRewardName;
	[SerializeField] private UILabel	_nextTotalRewardRemain;
	[SerializeField] private RewardIcons	_nextWeeklyReward;
	[SerializeField] private UILabel	_nextWeeklyRewardName;
	[SerializeField] private UILabel	_nextWeeklyRewardRemain;
	#endregion

	#region Dialog内の変数
	[SerializeField] private S105_PurchaseDialog	_purchaseDialog;
	[SerializeField] private S105_PurchaseDialog	_purchaseDialogSub;
	[SerializeField] private GameObject	_dialogMask;
	#endregion
	
	[SerializeField] private UIButton _btnBattle;

	[SerializeField] private Animation _firstDominionDialog;


	//ランキング圏内
	bool randFirstOn = false;
	bool feFirstOn = false;
	bool griFirstOn = false;
	bool muraFirstOn = false;


	/// <summary>シーンを開始します</summary>
	private IEnumerator OnStartScene ()
	{
		_firstDominionDialog.gameObject.SetActiveRecursively (false);
		// Footer buttons stay disabled until the top-info request below has completed; the last
		// line of this coroutine re-enables them.
		TDSceneManager.instance.rootFooter.SetEnableFooterButton (false);
		_purchaseDialog.gameObject.SetActiveRecursively (false);
		_purchaseDialogSub.gameObject.SetActiveRecursively (false);
		_dialogMask.SetActiveRecursively (false);

		_first_icon [0].gameObject.SetActiveRecursively (false);
		_first_icon [1].gameObject.SetActiveRecursively (false);
		_first_icon [2].gameObject.SetActiveRecursively (false);
		_first_icon [3].gameObject.SetActiveRecursively (false);

		//自陣営のみ表示チーム名
		int myAffiliation = TDDataManager.instance.userData.affiliation;
		// Only the icon of the player's own faction is shown; an affiliation outside these four
		// cases leaves every icon as the scene set it.
		switch ((TDAffiliationCode)myAffiliation)
		{
		case TDAffiliationCode.Randim:
			_team_icon [0].gameObject.SetActiveRecursively (true);
			_team_icon [1].gameObject.SetActiveRecursively (false);
			_team_icon [2].gameObject.SetActiveRecursively (false);
			_team_icon [3].gameObject.SetActiveRecursively (false);
				break;
		case TDAffiliationCode.Ferarudo:
			_team_icon [0].gameObject.SetActiveRecursively (false);
			_team_icon [1].gameObject.SetActiveRecursively (true);
			_team_icon [2].gameObject.SetActiveRecursively (false);
			_team_icon [3].gameObject.SetActiveRecursively (false);
			break;
		case TDAffiliationCode.Gritennia:
			_team_icon [0].gameObject.SetActiveRecursively (false);
			_team_icon [1].gameObject.SetActiveRecursively (false);
			_team_icon [2].gameObject.SetActiveRecursively (true);
			_team_icon [3].gameObject.SetActiveRecursively (false);
			break;
		case TDAffiliationCode.Murakumo:
			_team_icon [0].gameObject.SetActiveRecursively (false);
			_team_icon [1].gameObject.SetActiveRecursively (false);
			_team_icon [2].gameObject.SetActiveRecursively (false);
			_team_icon [3].gameObject.SetActiveRecursively (true);
			break;
		}


		// A failure to start the BGM is logged, and shown as an alert only in debug builds, so the
		// scene still goes on to load its data.
		try 
		{
			TDSoundManager.Instance.PlayBGM (TDSoundManager.BGM_Main);
		}
		catch (System.Exception exception)
		{
			Debug.LogError( exception.Message );
			
			if ( Debug.isDebugBuild )
			{
				TDSceneManager.instance.ShowAlertDialog (
					style: DialogStyle.AlertDialog ,
					closeHandlerMethodName: null ,
					reciever: null ,
					message: "[デバッグビルド時メッセージ]\n"+"予期せぬエラー\n"+exception.Message ,
					title: "錯誤" ,
					closeButtonEnable: false );
			}
		}

		yield return TDSceneManager.instance.ShowCustomBackground (2);
		TDSceneManager.instance.ShowHeader ();
		TDSceneManager.instance.ShowFooter ();
		if (NaviCharacter.main != null) 
		{
			NaviCharacter.main.HideCharacter (NaviCharacter.Position.None, isAnimation: false);
		}

		// The battle-time monitor stays hidden until OnReceiveDominionTopInfo has a successful
		// response to show.
		if( _monitoring != null )
			_monitoring.gameObject.SetActiveRecursively (false);


		var req1 = new ProtocolService.DominionTopInfo();
		// The listener is registered before the request so the reply reaches
		// OnReceiveDominionTopInfo by method name; the coroutine waits on the request before
		// unlocking the footer.
		TDProtocolManager.AddProtocolListener( 
			ProtocolId.DominionTopInfo ,
			gameObject , 
			"OnReceiveDominionTopInfo" );
		yield return  TDProtocolManager.Request (req1);

		TDSceneManager.instance.rootFooter.SetEnableFooterButton (true);
	}
	
	/// <summary>サーバから受け取った情報を表示させる</summary>
	void OnReceiveDominionTopInfo(CommonProtocolEvent prt_event)
	{
		Debug.Log ("OnReceiveUpdateNotifySetting");
		// The listener is removed first so a later reply cannot run this again; on an error
		// message the scene falls back to My Page without showing any results.
		TDProtocolManager.RemoveProtocolListener (this.gameObject);
		var service = prt_event.protocolService as ProtocolService.DominionTopInfo;
		var response = service.response;

		if( service.errorMessage != null )
		{
			//エラー
			TDSceneManager.instance.ChangeScene (TDSceneId.S102_MyPage);
			return;
		}

		if( _monitoring != null )
			_monitoring.gameObject.SetActiveRecursively(true);

		_ranklabel.text = TDWording.GetGrade (TDDataManager.instance.userData.gradeId);

		int firstCheck = 0;
		// Picks the faction with the highest weekly BP by a strict greater-than, so a tie keeps
		// the faction that came first in the response. Example: Randim 120, Ferarudo 300,
		// Gritennia 300, Murakumo 50 crowns only Ferarudo; if every value is 0 no faction is
		// crowned.
		foreach (var battleResult in response.battleResults) 
		{
			switch (battleResult.affiliation) 
			{
			case (int)TDAffiliationCode.Randim:
				_countryBP[0].value = battleResult.weeklyBp;

				//ランキング圏内
				if(firstCheck < battleResult.weeklyBp)
				{
					firstCheck = battleResult.weeklyBp;
					randFirstOn = true;
					feFirstOn = false;
					griFirstOn = false;
					muraFirstOn = false;
				}
				break;
			case (int)TDAffiliationCode.Ferarudo:
				_countryBP[1].value = battleResult.weeklyBp;

				//ランキング圏内
				if(firstCheck < battleResult.weeklyBp)
				{
					firstCheck = battleResult.weeklyBp;
					randFirstOn = false;
					feFirstOn = true;
					griFirstOn = false;
					muraFirstOn = false;
				}
				break;
			case (int)TDAffiliationCode.Gritennia:
				_countryBP[2].value = battleResult.weeklyBp;

				//ランキング圏内
				if(firstCheck < battleResult.weeklyBp)
				{
					firstCheck = battleResult.weeklyBp;
					randFirstOn = false;
					feFirstOn = false;
					griFirstOn = true;
					muraFirstOn = false;
				}
				break;
			case (int)TDAffiliationCode.Murakumo:
				_countryBP[3].value = battleResult.weeklyBp;

				//ランキング圏内
				if(firstCheck < battleResult.weeklyBp)
				{
					firstCheck = battleResult.weeklyBp;
					randFirstOn = false;
					feFirstOn = false;
					griFirstOn = false;
					muraFirstOn = true;
				}
				break;
			}
		}
		_first_icon [0].gameObject.SetActiveRecursively (randFirstOn);
		_first_icon [1].gameObject.SetActiveRecursively (feFirstOn);
		_first_icon [2].gameObject.SetActiveRecursively (griFirstOn);
		_first_icon [3].gameObject.SetActiveRecursively (muraFirstOn);

		_getBP.value = response.getBp;

		//初回
		if(response.firstDominion == 0)
		{
			// When firstDominion is 0 the first-time dialog plays in reverse and stays enabled
			// afterwards; OnFrstDialogReturn plays the same clip forward.
			TDGameObjectUtility.PlayAnimation (_firstDominionDialog, "FirstDialog", true, AnimationOrTween.Direction.Reverse, AnimationOrTween.DisableCondition.DoNotDisable);
		}
	}

	/// <summary>日次戦果画面へボタンのタップ時に呼ばれます</summary>
	private void OnClickButton_01_Daily ()
	{
		TDSceneManager.instance.ChangeScene(TDSceneId.S107_Dominion_003_Daily);
	}
	/// <summary>週次戦果画面へボタンのタップ時に呼ばれます</summary>
	private void OnClickButton_02_Weekly ()
	{
		TDSceneManager.instance.ChangeScene(TDSceneId.S107_Dominion_004_Weekly);
	}

	/// <summary>ランキング画面のタブボタンのタップ時に呼ばれます</summary>
	private void OnClickButton_03_Ranking ()
	{
		var bootParam = new DominionRankingBootParam();
		bootParam.weekType = DominionRankingBootParam.WeekType.ThisWeek;
		
		TDSceneManager.instance.ChangeScene(TDSceneId.S107_Dominion_002_Ranking);
	}
	/// <summary>出撃のタップ時に呼ばれます</summary>
	private void OnClickButton_04_Battle () 
	{
		// While battle time remains, a Yes/No alert is shown whose result reaches
		// OnCloseAlertDialog by name; otherwise the scene moves straight to enemy selection.
		if (_monitoring.restBattleTime > 0) 
		{
			var clear_massage = Localization.instance.Get("Alert_Protocol_Status_2504") + "\n\n" + Localization.instance.Get("S107_Dominion_Text_Confirm_BattleTimeClear");
			TDSceneManager.instance.ShowAlertDialog (
				DialogStyle.YesNoDialog, 
				"OnCloseAlertDialog", 
				this.gameObject,
				clear_massage,
				Localization.instance.Get("S107_Dominion_Text_DialogTitle")
				);
		} 
		else 
		{
			TDSceneManager.instance.ChangeScene(TDSceneId.S107_Dominion_005_SelectEnemy);
		}
	}
	void OnCloseAlertDialog(Dialog dialog)
	{
		// Only a Yes answer opens the purchase dialog; any other answer just closes the alert.
		if (dialog == Dialog.YES) 
		{
			//purchaseDialogを表示
			OnShowBattlePurchase ();
		}
	}

	//クリア用のダイアログを表示する
	void OnShowBattlePurchase()
	{
		// The remaining time is checked again on Yes, so nothing opens if it reached 0 while the
		// alert was up. The dialog is enabled, played in reverse and disabled after a forward
		// play.
		if (_monitoring.restBattleTime > 0) 
		{
			_purchaseDialog.type = PurchaseType.BATTLE_TIME_CLEAR;
			var ac = _purchaseDialog.GetComponent<Animation> ();
			TDActiveAnimation.Play (ac, "S104_Card_Slide", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
		}
	}

	/// <summary>戻るのタップ時に呼ばれます</summary>
	private void OnClickButton_06_Return ()
	{
		TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage);
	}

	/// <summary>初回包囲戦報酬_受け取りボタン</summary>
	private void OnFrstDialogReturn() 
	{
		var ac = TDGameObjectUtility.PlayAnimation (_firstDominionDialog, "FirstDialog", forward: true, playDirection: AnimationOrTween.Direction.Forward);
	}
}
