/*
 * Tutorial card menu. On awake it replays the slide-in of both panels. At start it hides the
 * header, footer and guide balloon, and shows deck cost, vm and card count. It enables only the
 * menu button whose scene id matches the next tutorial scene and points the arrow at it. The back
 * button starts disabled. OnTapReturn brings back the header and footer and goes to my page.
 */
using UnityEngine;
using System.Collections;

public class UIRoot_S4040_Tutorial_Card_Menu : MonoBehaviour
{
	#region 変数

	// UIパネル
	public UIPanel mainPanel;
	public UIPanel rightPanel;

	//UIラベル
	public UILabel costLabel;
	public UILabel vmLabel;
	public UILabel cardCountLabel;

	[SerializeField]
	private S104_Button[] _buttons;
	[SerializeField]
	private UIButton _btnBack;
	[SerializeField]
	private NaviArrow _naviArrow;
	#endregion
	
	#region メソッド

	#region 初期化

	private void OnAwakeScene()
	{
		// パネルのスライドのアニメーション
		TweenPosition tweenMainPanelPosition = mainPanel.GetComponent<TweenPosition>();
		// Reset before Play, so the slide starts from the beginning each time the scene wakes.
		tweenMainPanelPosition.Reset();
		tweenMainPanelPosition.gameObject.SetActiveRecursively(true);
		tweenMainPanelPosition.Play(true);

		TweenPosition tweenRightPanelPosition = rightPanel.GetComponent<TweenPosition>();
		tweenRightPanelPosition.Reset();
		tweenRightPanelPosition.gameObject.SetActiveRecursively(true);
		tweenRightPanelPosition.Play(true);
	}

	private IEnumerator OnStartScene()
	{
		yield return TDSceneManager.instance.HideCustomBackground();
		_btnBack.isEnabled = false;
		//ヘッダ、フッター非表示
		TDSceneManager.instance.HideHeader();
		TDSceneManager.instance.HideFooter();
		if (NaviCharacter.main != null) NaviCharacter.main.HideBalloon(true);

		//バックグラウンド表示
		TDSceneManager.instance.ShowBackground();
		//ナビ
		if (NaviCharacter.main != null)
		{
			NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
			NaviCharacter.main.HideBalloon(true);
		}
		
		TDUserData user = TDDataManager.instance.userData;

		//コスト計算
		int currentCost = 0;
		foreach (TDCardData card in user.deckData)
		{
			currentCost += card.deckCost;
		}
		if (user.leaderCard != null)
		{
			currentCost += user.leaderCard.deckCost;
		}
		costLabel.text = string.Format("{0}/{1}", currentCost, user.deckCost);
		vmLabel.text = string.Format("{0}", user.vm);
		cardCountLabel.text = string.Format("{0}/{1}", user.cardData.Count, user.storageCnt);

		//現在どこに遷移するか探す。
		TDSceneId nextSceneId = TDSceneId.None;
		TDTutorialStep step = TDDataManager.instance.userData.tutorialStep;
		// Only the synthesis step maps to a scene. Any other step leaves None, so every button
		// stays disabled and no arrow appears.
		if (step == TDTutorialStep.T06_CardSynthesis)
		{
			nextSceneId = TDSceneId.S4041_Tutorial_CardSynthesis;

		}

		foreach (S104_Button btn in _buttons)
		{
			// The None check keeps buttons whose own scene id is None from matching.
			bool btnEnabled = ( btn._sceneId == nextSceneId && nextSceneId != TDSceneId.None );
			btn.collider.enabled = btnEnabled;
			btn.GetComponent<UIButton>().UpdateColor(btnEnabled,true);
			if (btnEnabled)
			{
				_naviArrow.chaseTarget = btn.transform;
				_naviArrow.far = 30f;
				_naviArrow.rotZ = 180f;
				_naviArrow.ShowArrow();
			}
		}
	}

	private void OnRemoveScene()
	{}
	#endregion

	#region
	#region UI
	#endregion

	#region インベントリ等へのメニュー遷移ボタン実装
	/// <summary>
	/// 戻る押下時
	/// </summary>
	private void OnTapReturn()
	{
		// Restores the footer and header hidden at scene start before leaving.
		TDSceneManager.instance.ShowFooter();

		//ヘッダ表示
		TDSceneManager.instance.ShowHeader();

		//我が家に戻る
		TDSceneManager.instance.ChangeScene(TDSceneId. S102_MyPage);
	}
	#endregion
	#endregion

	#endregion

}
