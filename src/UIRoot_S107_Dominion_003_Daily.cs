/*
 * Shows the player's daily and weekly territory-war results and decides where Back leads. When
 * entered from the menu or with no boot parameter, OnStartScene compares the server date with a
 * date saved in PlayerPrefs. If no date is saved, seven or more days have passed, or the weekday
 * wrapped past Sunday, Back leads to last week's results and today's midnight is saved; otherwise
 * Back leads to My Page. The labels are then cleared and the daily result is requested. The reply
 * fills the labels and starts OnGradeUp, which plays the grade-up animation and a NaviCharacter
 * voice when the grade rose.
 */
using UnityEngine;
using System.Collections;

public class UIRoot_S107_Dominion_003_Daily : MonoBehaviour
{
	[SerializeField] private UILabel _label_DayBp;
	[SerializeField] private UILabel _label_WeekBattle;
	[SerializeField] private UILabel _label_WeekBp;
	[SerializeField] private UILabel _label_Record;
	[SerializeField] private UILabel _label_Rank;
	[SerializeField] private UILabel _label_Grade;
	[SerializeField] private UILabel _label_TotalBp;
	[SerializeField] private UILabel _word_WeekBattle;
	[SerializeField] private UILabel _word_WeekBp;
	[SerializeField] private SmoothMoves.BoneAnimation _gradeUpAnimation;

	//戦果画面から遷移して来た場合結果Bootパラメータが入る
	private DominionWarResultBootParam _bootParam;

	IEnumerator OnStartScene(TDSceneEvent ev)
	{
		yield return TDSceneManager.instance.ShowCustomBackground(2);
		TDSceneManager.instance.HideFooter();
		TDSceneManager.instance.HideHeader();

		if( NaviCharacter.main!=null )
		{
			NaviCharacter.main.ShowCharacter(NaviCharacter.Position.Right);
		}

		// The grade-up animation is parked at y -560 and hidden until OnGradeUp moves it to -260.
		_gradeUpAnimation.transform.localPosition = new Vector3(0,-560f,0);
		_gradeUpAnimation.gameObject.SetActiveRecursively(false);

		_bootParam = ev.data as DominionWarResultBootParam;
		if( _bootParam == null )
		{
			_bootParam = new DominionWarResultBootParam
			{
				viewType = DominionWarResultBootParam.ViewType.Menu ,
			};
		}

		_nextSceneId = TDSceneId.S107_Dominion_001_Menu;
		_lbl_NextScene.text = "返回";
		// Entering from any other view keeps Back pointed at the menu.
		if( _bootParam.viewType == DominionWarResultBootParam.ViewType.Menu )
		{
			//メニュー経由時は戦果シーンへの遷移を試みる
			CommonDebug.Log("週次戦果判定開始");
			var prefsKey = TDPlayerPrefKey.weeklyWarResultLastDate;
			System.DateTime nowDate = TDDataManager.instance.systemData.currentSystemDate;
			if( PlayerPrefs.HasKey(prefsKey) )
			{
				string saveData = PlayerPrefs.GetString(prefsKey);
				var prevDate = TDTimeUtil.ParseExact(saveData);
				var timeSpan = nowDate - prevDate;

				// Sunday is moved from 0 to 7 so weekdays run from Monday 1 to Sunday 7. Example:
				// saved Saturday (6) and now Monday (1), two days apart, counts as a new week;
				// saved Monday and now Sunday (7), six days apart, does not.
				int prevWeek = (int)prevDate.DayOfWeek;
				if(prevWeek==0) prevWeek = 7;
				int nowWeek = (int)nowDate.DayOfWeek;
				if(nowWeek==0) nowWeek = 7;

				CommonDebug.Log("週次戦果判定-前回時刻:"+prevDate.ToString()+"/ w="+prevWeek);
				CommonDebug.Log("週次戦果判定-現在時刻:"+nowDate.ToString()+"/ w="+nowWeek);

				if(timeSpan.Days >= 7 || prevWeek > nowWeek)
				{
					_lbl_NextScene.text = "上週戰爭結果";
					_nextSceneId = TDSceneId.S107_Dominion_004_Weekly;
				}
				else
				{
					_lbl_NextScene.text = "主頁";
					_nextSceneId = TDSceneId.S102_MyPage;
				}
			}
			else
			{
				_nextSceneId = TDSceneId.S107_Dominion_004_Weekly;
			}

			// The date is saved only when Back leads to the weekly results, as midnight of the
			// current day, so the next visit compares against that day.
			if(_nextSceneId == TDSceneId.S107_Dominion_004_Weekly)
			{
				System.DateTime lastDate = new System.DateTime(
					nowDate.Year,
					nowDate.Month,
					nowDate.Day,
					0,0,0,0);
				CommonDebug.Log("週次戦果時刻を保存します:"+lastDate);
				PlayerPrefs.SetString(prefsKey,TDTimeUtil.ParseExact(lastDate));
				PlayerPrefs.Save();
			}
		}

		//結果表示前に、初期化しておく
		_label_DayBp.text = string.Empty;
		_label_WeekBattle.text = string.Empty;
		_label_WeekBp.text = string.Empty;
		_label_Record.text = string.Empty;
		_label_Rank.text = string.Empty;
		_label_Grade.text = string.Empty;
		_label_TotalBp.text = string.Empty;
		_word_WeekBattle.text = string.Empty;
		_word_WeekBp.text = string.Empty;


		var service = new ProtocolService.DominionDailyResult();

		TDProtocolManager.AddProtocolListener(
			service.protocolId,
			gameObject,
			"OnReceiveDominionDailyResult" );
		TDProtocolManager.Request (service);
	}

	[SerializeField] private UILabel _lbl_NextScene;
	TDSceneId _nextSceneId = TDSceneId.S107_Dominion_001_Menu;

	public void OnReceiveDominionDailyResult(CommonProtocolEvent protocolEvent)
	{
		var service = protocolEvent.protocolService as ProtocolService.DominionDailyResult;

		_label_DayBp .text = service.response.dayBp.ToString();
		_label_WeekBattle.text = service.response.battleCnt.ToString();
		_label_WeekBp.text = service.response.weekBp.ToString();
		_label_Record.text = string.Format("{0}勝{1}敗", service.response.winCnt, service.response.loseCnt);
		// A rank of 0 or less is shown as not counted.
		if( service.response.rank > 0 )
		{
			_label_Rank.text = service.response.rank.ToString()+"位";
		}
		else
		{
			_label_Rank.text = "未統計";
		}
		_label_Grade.text = TDWording.GetGrade(service.response.currentGradeId);
		_label_TotalBp.text = service.response.totalBp.ToString();
		// weekFlag 1 labels the counts as this week and 2 as last week; any other value leaves
		// those two labels empty.
		switch( service.response.weekFlag )
		{
		case 1:
			_word_WeekBattle.text = "本週的出撃次數";
			_word_WeekBp.text = "本週獲得BP";
			break;
		case 2:
			_word_WeekBattle.text = "上週的出撃次數";
			_word_WeekBp.text = "上週獲得BP";
			break;
		}

		_label_DayBp.gameObject.SetActive(true);
		_label_WeekBattle.gameObject.SetActive(true);
		_label_WeekBp.gameObject.SetActive(true);
		_label_Record.gameObject.SetActive(true);
		_label_Rank.gameObject.SetActive(true);
		_label_Grade.gameObject.SetActive(true);
		_label_TotalBp.gameObject.SetActive(true);

		StartCoroutine(OnGradeUp(service));
	}
	
	public IEnumerator OnGradeUp(ProtocolService.DominionDailyResult service)
	{
		// The animation and voice run only when entered from the menu and the grade rose; Start is
		// polled each frame until it ends, then Loop plays.
		if( _bootParam.viewType == DominionWarResultBootParam.ViewType.Menu
		   && service.response.currentGradeId > service.response.prevGradeId )
		{
			_gradeUpAnimation.transform.localPosition = new Vector3(0,-260f,0);
			_gradeUpAnimation.gameObject.SetActiveRecursively(true);
			_gradeUpAnimation.Play("Start");
			while(_gradeUpAnimation.IsPlaying("Start"))
			{
				yield return 0;
			}
			_gradeUpAnimation.Play("Loop");

			if (service.response.prevGradeId < service.response.currentGradeId && NaviCharacter.main != null)
			{
				// Random.Range with ints excludes its upper bound, so each range picks one of two
				// ids, e.g. grade 15 plays 11004 or 11005. Grades 17 to 19 share 11002, and grades
				// below 6 get 11010 or 11011.
				var gradeId = service.response.currentGradeId;
				if(gradeId == 20)
				{
					NaviCharacter.main.PlayVoice(11001);	// 任意の魏の攻略おめでとうのセリフ
				}
				else if(gradeId == 19)
				{
					NaviCharacter.main.PlayVoice(11002);	// 若葉ちゃんの攻略おめでとうのセリフ
				}
				else if(17 <= gradeId && gradeId <=18)
				{
					NaviCharacter.main.PlayVoice(11002);	// 若葉ちゃんの攻略おめでとうのセリフ
				}
				else if(14 <= gradeId && gradeId <= 16)
				{
					NaviCharacter.main.PlayVoice(UnityEngine.Random.Range(11004,11006));	// 任意の青の中尉~少将のセリフ
				}
				else if(11 <= gradeId && gradeId <= 13)
				{
					NaviCharacter.main.PlayVoice(UnityEngine.Random.Range(11006,11008));	// 任意の青少尉~少佐のセリフ
				}
				else if(6 <= gradeId && gradeId <= 10)
				{
					NaviCharacter.main.PlayVoice(UnityEngine.Random.Range(11008,11010));	// 任意の白の曹長~大将のセリフ
				}
				else
				{
					NaviCharacter.main.PlayVoice(UnityEngine.Random.Range(11010,11012));	// 任意の白の上等兵~伍長のセリフ
				}
			}
		}
	}




	/// <summary>ステータスエラー時にコールバックされます。</summary>
	void OnStatusError()
	{
		TDSceneManager.instance.ChangeScene (TDSceneId.S107_Dominion_001_Menu);
	}

	void OnRemoveScene()
	{
		base.StopCoroutine("OnStartScene");
		if (NaviCharacter.main != null)
		{
			NaviCharacter.main.HideBalloon(true);
		}
	}

	void OnTapBack()
	{
		object param = null;
		// Only the weekly result scene receives the boot parameter; every other destination gets
		// null.
		if(_nextSceneId == TDSceneId.S107_Dominion_004_Weekly)
		{
			param = _bootParam;
		}
		TDSceneManager.instance.ChangeScene(_nextSceneId,param);
	}
}
