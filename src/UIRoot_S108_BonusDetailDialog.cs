/*
 * Shows the detail of one login bonus as a scene that slides in from 750 units above and slides
 * back up when its button is tapped. OnStartScene finds the UIRoot_S108_LoginBonus object, gives
 * the bonus item from the scene data to the detail view, and keeps that object as the receiver.
 * When the hide tween finishes, the scene removes itself and sends OnCloseBonusDetail to the
 * receiver. The component's enabled flag serves as a one-shot guard against repeated button taps.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// ボーナス詳細画面
/// </summary>
public class UIRoot_S108_BonusDetailDialog : MonoBehaviour
{
		#region SerializeField
	
	[SerializeField]
	private GameObject _rewardDetail;	// ボーナス画像
	[SerializeField]
	private UIPanel _dialogPanel;		// ダイアログパネル

	#endregion /SerializeField
	
	/// <summary>
	/// ダイアログ及びシーンイベント受信用オブジェクト
	/// </summary>
	public GameObject dialogEventReciever { get; set; }

	/// <summary>
	/// シーン初期化
	/// </summary>
	private void OnAwakeScene()
	{
		// ダイアログのトゥイーン再生
		TweenPosition tp = _dialogPanel.GetComponent<TweenPosition>();

		// The panel starts 750 above its resting position and eases to zero over one second.
		tp.from = new Vector3(0.0f, 750.0f, 0);
		tp.to = Vector3.zero;
		tp.delay = 0.0f;
		tp.duration = 1.0f;
		tp.method = UITweener.Method.EaseInOut;

		tp.Reset();
		tp.gameObject.SetActiveRecursively(true);
		tp.Play(true);
	}

	/// <summary>
	/// シーン開始
	/// </summary>
	public IEnumerator OnStartScene(TDSceneEvent ev)
	{
		// 送信先のダイアログがいるか？
		GameObject parent = GameObject.Find("UIRoot_S108_LoginBonus");
		if (parent == null)
		{
			// Without the login-bonus root there is nowhere to report back, so the scene stops
			// here. enabled is not set and the receiver stays null.
			TDSceneManager.instance.ShowErrorDialog("UIRoot_S108_LoginBonus找不到", "錯誤");
			yield break;
		}
		// Arms the tap handler below.
		enabled = true;

		Debug.Log(ev.data.ToString());

		// ログインボーナスを取得
		LoginRewardMap.Item item = (ev.data as Dictionary<string, LoginRewardMap.Item>)["bonus"];

		// ログインボーナス
		S108_LoginBonusDetail detail = _rewardDetail.GetComponent<S108_LoginBonusDetail>();
		detail.data = item;

		// 送信先ダイアログを保存
		dialogEventReciever = parent;
	}

	/// <summary>
	/// ダイアログボタンが押された
	/// </summary>
	private void OnDialogButtonTap(Dialog result)
	{
		if (enabled)
		{
			// Disabling on the first tap makes any further taps during the hide tween do nothing.
			enabled = false;

			// ダイアログのトゥイーン再生
			TweenPosition tp = _dialogPanel.GetComponent<TweenPosition>();

			// ダイアログの元の座標を取得
			Vector3 startPos = _dialogPanel.transform.localPosition;
			// Slides back up 750 from wherever the panel is now, mirroring the opening tween.
			Vector3 endPos = new Vector3(startPos.x, startPos.y + 750.0f, startPos.z);

			tp.from = startPos;
			tp.to = endPos;
			tp.delay = 0.0f;
			tp.duration = 1.0f;
			tp.method = UITweener.Method.EaseInOut;

			tp.Reset();
			tp.onFinished = OnFinishedHiding;
			tp.Play(true);
		}
	}

	/// <summary>
	/// ダイアログを隠し終わったときのコールバック
	/// </summary>
	private void OnFinishedHiding(UITweener tween)
	{
		TDSceneManager.instance.RemoveScene(TDSceneId.S108_BonusDetailDialog);

		if (dialogEventReciever != null)
		{
			// This makes the login-bonus root call ShowBonusDetail, which either opens a detail
			// scene for its next bonus or shows its OK button.
			dialogEventReciever.SendMessage("OnCloseBonusDetail");
		}
	}
}
