/*
 * Runs the daily login-bonus stamp sheet. OnAwakeScene hides the header and footer, records the
 * consecutive-login count and raises _isEndLoadMap. OnStartScene waits for that flag, builds one
 * stamp icon per day of this month's map, and has the navigator character appear and speak. It
 * then stamps today's icon. OnEndStampAnimation starts a chain in which each of today's items
 * opens a detail dialog, and each close calls back for the next one until the OK button appears.
 * Tapping OK slides the panels away and removes the scene. OnRemoveScene then restores the
 * affiliation's navigator and changes to the next scene.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// ログイン
/// </summary>
public class UIRoot_S108_LoginBonus : MonoBehaviour
{
	#region SerializeField

	[SerializeField]
	private UIGrid _viewIcon;			// アイコンエリアのグリッド
	[SerializeField]
	private GameObject _prefabIcons;	// アイコンの表示用PrefabObject
	[SerializeField]
	private UIPanel _stampSheetPanel;	//スタンプ帳のパネル
	[SerializeField]
	private UIPanel _titlePanel;		// タイトルのパネル
	[SerializeField]
	private UIButton _okButton;			// OKボタン
	[SerializeField]
	private GameObject _prefabStampAnimation;	// スタンプアニメーションのPrefab

	#endregion /SerializeField

	private LoginRewardMap.Item[] _getItemsAtToday;	// 本日のボーナスリスト
	private S108_LoginBonusIcons _todayIcon;	// 本日のボーナスアイコン
	private int _currnetBonusIndex;		// 現在のログインボーナス詳細インデックス
	private int _chainLoginCount;		// 何連続でログインしたか

	private bool _isEndLoadMap = false; // 読み込み終了

	/// <summary>
	/// シーン初期化（読み込み中）
	/// </summary>
	private IEnumerator OnAwakeScene()
	{
		TDSceneManager.instance.HideFooter();
		TDSceneManager.instance.HideHeader();
		TDSceneManager.instance.ShowBackground();
		TDSceneManager.instance.HideCustomBackground(true);	// 外部から背景設定をするのを禁止させる

		// 今何連続でログインしたか保存しておく
		_chainLoginCount = TDDataManager.instance.userData.GetChainLoginCount();

		// If the map is missing, the alert's button calls ChangeToNextScene on this object.
		if (LoginRewardMap.thisMonthMap == null && LoginRewardMap.thisMonthMap == null)
		{
			TDSceneManager.instance.ShowAlertDialog(
				DialogStyle.AlertDialog,
				"ChangeToNextScene",
				this.gameObject,
				"登入獎勵資料取得失敗。",
				"錯誤",
				false
				);
		}

		// The flag is raised even on failure, so OnStartScene stops waiting and then exits because
		// thisMonthMap is null.
		_isEndLoadMap = true;

		yield return 0;
	}
	
	/// <summary>
	/// シーン初期化
	/// </summary>
	private IEnumerator OnStartScene(TDSceneEvent ev)
	{
		// 初期化
		_okButton.gameObject.SetActiveRecursively(false);
		_titlePanel.gameObject.SetActiveRecursively(false);
		_stampSheetPanel.gameObject.SetActiveRecursively(false);

		while (!_isEndLoadMap)
		{
			yield return 0;
		}

		LoginRewardMap map = LoginRewardMap.thisMonthMap;
		if (map == null)
		{
			yield break;
		}

		Dictionary<string, int> dict = ev.data as Dictionary<string, int>;
		// numBonuses is today's 1-based day on the sheet. Zero, or a day beyond the month's
		// entries, leaves the scene without showing anything.
		int numBonuses = dict["numBonuses"];
		if(numBonuses == 0 || numBonuses > map.loginCnt.Length){
			// 以前見た画面に戻る。
			ChangeToNextScene();
			yield break;
		}

		// タイトルと台帳を表示
		_titlePanel.gameObject.SetActiveRecursively(true);
		_stampSheetPanel.gameObject.SetActiveRecursively(true);
		
		for (int index = 0; index < map.loginCnt.Length; index++)
		{
			LoginRewardMap.Item[] items = map.loginCnt[index];

			// 台帳のアイコンを作る
			GameObject gameObj = TDGameObjectUtility.CreateObjectFromPrefab(_prefabIcons, _viewIcon.gameObject.transform);
			// アイコンの表示設定を行う
			S108_LoginBonusIcons icon = gameObj.GetComponent<S108_LoginBonusIcons>();
			// 今日より前のものはスタンプ済みとして表示する
			icon.data = new TDLoginBonusData(items[0], index < numBonuses - 1);

			// サイズと座標を初期化する
			icon.transform.localScale = Vector3.one;
			icon.transform.localPosition = Vector3.zero;

			// 今日のボーナス取得
			if (index + 1 == numBonuses)
			{
				// Today's full item array is kept, because every item in it gets its own detail
				// dialog.
				_getItemsAtToday = items;
				_todayIcon = icon;
			}
		}

		// アイコンを並べる
		_viewIcon.gameObject.SetActive(true);
		_viewIcon.repositionNow = true;
		_viewIcon.Reposition();
		
		// ナビキャラを9にする
		NaviCharacter.main.characterNo = (int)TDCharacterNo.Fairy;
		while (NaviCharacter.main.isLoadingImage)
		{
			yield return 0;
		}
		
		// ナビキャラを右から表示する
		NaviCharacter.main.ShowCharacter(NaviCharacter.Position.Right);
		while (NaviCharacter.main.isMoving)
		{
			yield return 0;
		}

		// 連続してログインしている場合
		if (_chainLoginCount > 0)
		{
			// 連続ログイン日数に応じてボイスを再生
			NaviCharacter.main.PlayVoice(_chainLoginCount < 7 ? 11500 + _chainLoginCount : 11506);
			while (NaviCharacter.main.isLoadingVoice || NaviCharacter.main.isTalking)
			{
				yield return 0;
			}
		}

		// 0.5秒待つ
		yield return new WaitForSeconds(0.5f);

		// 出る前に吹き出しを消す
		NaviCharacter.main.HideBalloon(true);

		// 0.5秒待つ
		yield return new WaitForSeconds(0.5f);
		
		// 今日のボーナスにスタンプアニメーションを表示する
		GameObject stampObj = TDGameObjectUtility.CreateObjectFromPrefab(_prefabStampAnimation, _todayIcon.transform);
		S108_StampAnimation animation = stampObj.GetComponent<S108_StampAnimation>();
		animation.transform.localScale = Vector3.one;
		// The stamp is placed on today's icon with z -100.
		animation.transform.localPosition = new Vector3(0.0f, 0.0f, -100.0f);
	}
	
	/// <summary>
	/// スタンプのアニメーション終了
	/// </summary>
	private void OnEndStampAnimation()
	{
		// スタンプが押されたアイコンに、押されたときのアイコンを表示する
		_todayIcon.data = new TDLoginBonusData(_getItemsAtToday[0], true);
		
		// ログインボーナスの詳細を表示
		ShowBonusDetail();
	}

	/// <summary>
	/// ボーナス詳細の表示処理
	/// </summary>
	private void ShowBonusDetail()
	{
		// GetLength(0) is the array's length. With two items today, the first two calls open
		// detail dialogs for indexes 0 and 1, and the third call shows OK.
		if (_currnetBonusIndex >= _getItemsAtToday.GetLength(0))
		{
			// 現在の全ボーナスの表示が終了したら、OKボタン表示処理を行う
			_okButton.gameObject.SetActiveRecursively(true);
			return;
		}
		
		// ログインボーナスを取得
		LoginRewardMap.Item item = _getItemsAtToday[_currnetBonusIndex++];

		// ダイアログのデータを作成
		Dictionary<string, LoginRewardMap.Item> dict = new Dictionary<string, LoginRewardMap.Item>();
		dict["bonus"] = item;

		TDSceneManager.instance.AddScene(TDSceneId.S108_BonusDetailDialog, dict);
	}

	/// <summary>
	/// ボーナス詳細ダイアログ終了時によばれるコールバック
	/// </summary>
	private void OnCloseBonusDetail()
	{
		ShowBonusDetail();
	}

	/// <summary>
	/// シーン終了ダイアログボタンが押された時に呼び出されるメソッド
	/// </summary>
	private void OnDialogButtonTap(Dialog result)
	{
		// OKボタンを非表示にする
		_okButton.gameObject.SetActiveRecursively(false);
		// ナビキャラ非表示
		NaviCharacter.main.HideBalloon(true);
		NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
		
		// 台帳のトゥイーン再生
		TweenPosition tp = _stampSheetPanel.GetComponent<TweenPosition>();
		
		Vector3 startPos = _stampSheetPanel.transform.localPosition;
		// The sheet slides 645 to the left while the title rises 250. Both tweens use a 0.2s delay
		// and last 0.5s, and only the title tween's completion triggers the scene change.
		Vector3 endPos = new Vector3(startPos.x - 645.0f, startPos.y, startPos.z);

		tp.from = startPos;
		tp.to = endPos;
		tp.delay = 0.2f;
		tp.duration = 0.5f;
		tp.method = UITweener.Method.EaseInOut;
				
		tp.Reset();
		tp.Play(true);
		
		// タイトルのトゥイーン再生
		tp = _titlePanel.GetComponent<TweenPosition>();
		
		// ダイアログの元の座標を取得
		startPos = _titlePanel.transform.localPosition;
		endPos = new Vector3(startPos.x, startPos.y + 250.0f, startPos.z);

		tp.from = startPos;
		tp.to = endPos;
		tp.delay = 0.2f;
		tp.duration = 0.5f;
		tp.method = UITweener.Method.EaseInOut;
				
		tp.Reset();
		tp.onFinished = OnFinishedHiding;
		tp.Play(true);
	}

	/// <summary>
	/// タイトルとヨウシを隠し終わったときのコールバック
	/// </summary>
	private void OnFinishedHiding(UITweener tween)
	{
		ChangeToNextScene();
	}

	private void ChangeToNextScene()
	{
		// Also serves as the alert callback when the map fails to load.
		TDSceneManager.instance.RemoveScene(TDSceneId.S108_LoginBonus);
	}
	
	/// <summary>
	/// シーン終了（フィールドをナビゲーターに戻す）
	/// </summary>
	private IEnumerator OnRemoveScene()
	{
		
		// Switches the navigator back to the user's affiliation character and waits for its image
		// to load before changing scene.
		AffiliationInfo info = AffiliationInfo.GetAffiliationInfo((TDAffiliationCode)TDDataManager.instance.userData.affiliation, true);
		NaviCharacter.main.characterNo = info.no;
		while (NaviCharacter.main.isLoadingImage)
		{
			yield return 0;
		}
		
		// Changes to S107_Dominion_003_Daily with a new DominionWarResultBootParam.
		TDSceneManager.instance.ChangeScene(TDSceneId.S107_Dominion_003_Daily, new DominionWarResultBootParam());
		enabled = true;
	}
	
	/// <summary>
	/// Update
	/// </summary>
	private void Update()
	{
	}
}
