/*
 * Shows an animated list of rewards in a scrollable dialog. SetParam stores a title and the reward
 * list, and it must run before Show, whose coroutine walks that list. For each reward the
 * coroutine creates an entry under the table and slides it in, then springs the draggable panel
 * down by the table's height so the newest entry stays in view. When all entries are placed, the
 * panel springs back to its base position and the reward button is enabled. WaitForButtonTap then
 * polls the flag that OnTapButton sets, and Hide waits for the tween before destroying the table's
 * children.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クエストクリアダイアログのコンポーネントクラス.
/// </summary>
public class S501_ClearDialog : MonoBehaviour
{
	/// <summary>モーション再生用の</summary>
	[SerializeField]
	private TweenPositionX  tween;
	
	[SerializeField]
	private UILabel titleName;
	
	[SerializeField]
	private UITable table;
	
	[SerializeField]
	private UILabel shopRankUp;

	[SerializeField]
	private UIButton rewardButton;

	[SerializeField]
	private UIDraggablePanel draggablePanel;

	[SerializeField]
	private S105_GachaPresentContent presentContentPrefab;

	/// <summary>
	/// Set only by SetParam and walked by CoShow; if Show runs first, the foreach meets a null
	/// list.
	/// </summary>
	private List<TDRewardData> presentsList;

	private List<TDMissionData> missionList;

	/// <summary>
	/// Shared by OnTapButton and CoWaitForButtonTap; CoShow clears it per entry and again at the
	/// end, so taps made during the animation are discarded.
	/// </summary>
	bool isButtonTap = false;

	/// <summary>
	/// Base scroll target: SetPanelPosition adds the table's height to it, and SetDefaultPosition
	/// returns the panel to it.
	/// </summary>
	private Vector3 _defaultDraggablePanelPositon = new Vector3(0.0f, 150.0f, 0.0f);


	/// <summary>
	/// While false, each entry slides in and the panel scrolls after it; when true, entries are
	/// placed at their final x at once.
	/// </summary>
	private bool isSkip
	{
		get; set;
	}

	public Coroutine Show()
	{
		return StartCoroutine(CoShow());
	}

	private IEnumerator CoShow()
	{
		shopRankUp.text = string.Format("ミッションクリアおめでとうございます！");
		isSkip = false;

		table.gameObject.SetActiveRecursively(false);
		float duration = 0.5f;
				
		rewardButton.isEnabled = false;		
		draggablePanel.showScrollBars = UIDraggablePanel.ShowCondition.WhenDragging;

		table.gameObject.SetActiveRecursively(true);
		float time = 0.0f;
		int index = 0;
		int lowIndex = 0;
		///コンテントをリストに記載してずれて表示＆モーションを付ける
		foreach (TDRewardData pl in presentsList) {
			// Counts entries created so far, starting at 1, so the scroll step can tell when the
			// last entry has been placed.
			lowIndex ++;
			// プレゼントのアイコンを生成し、更新する
			isButtonTap = false;
			var content = TDGameObjectUtility.CreateObjectFromPrefab<S105_GachaPresentContent>(presentContentPrefab, table.transform);
			content.SetItemContent(pl);
			// Names are zero-padded so string order matches creation order: entry 0 becomes "000"
			// and entry 12 becomes "012".
			content.gameObject.name = string.Format("{0:D3}",index++);
			table.repositionNow = true;

			// Waits one frame so the table can reposition before the entry updates and its
			// position is read.
			yield return 0;

			content.UpdateObject();

			// 移動モーション再生
			if (!isSkip) {
				
				duration = 0.2f;
				time = 0.0f;  
				while (time < duration) {
					time += Time.deltaTime;
		                        
					// The clamp makes the final frame use t = 1 exactly, so the slide ends on its
					// target.
					if (time > duration) { time = duration; }
		                        
					float t = time / duration;
					var pos = content.gameObject.transform.localPosition;
					// The entry moves from x = -20 at t = 0, to 125 at t = 0.5, to 270 at t = 1,
					// over 0.2 seconds.
					pos.x = -290.0f * (1.0f - t) + 270.0f;
					content.gameObject.transform.localPosition = pos;
		
					yield return 0;
				}
			}
				
			// Forced to 270 whether or not the slide ran, so skipped entries land in the same
			// column.
			var objPos = content.gameObject.transform.localPosition;
			objPos.x = 270.0f;
			content.gameObject.transform.localPosition = objPos;
			
			//ドラッグパネル
			if (!isSkip) {
				yield return new WaitForSeconds(0.3f);
				// Scrolls only when more entries follow; with 3 rewards it scrolls after the 1st
				// and 2nd but not the 3rd.
				if(lowIndex < presentsList.Count){
					var sp = SetPanelPosition();
					// Polls until the spring switches itself off on reaching its target.
					while (sp.enabled) {
						yield return 0;
					}
				}
			}

			// 待機
			if (!isSkip) {
				yield return new WaitForSeconds(0.0f);
			}
		}
		
		yield return 0;
		// 元の位置に戻す
		var sp2 = SetDefaultPosition();
		while (sp2.enabled) {
			yield return 0;
		}
		
		// The button is enabled only once the list has settled.
		rewardButton.isEnabled = true;
		isButtonTap = false;
		yield break;
	}

	public void SetParam(string titleName, List<TDRewardData> presents)
	{
		this.titleName.text = titleName;
		presentsList = presents;
	}

	/// <summary>
	/// ドラッグ可能範囲の設定
	/// </summary>
	private SpringPanel SetPanelPosition()
	{
		// The bounds cover every widget under the table, so the scroll target grows with each
		// entry; a table 300 high gives a target of (0, 450, 0).
		var given = NGUIMath.CalculateRelativeWidgetBounds(table.transform);
		
		var target = new Vector3(0.0f, given.size.y, 0.0f);
		
		// Reuses the panel's SpringPanel or adds one; setting the target and enabling it starts
		// the motion on the following frames.
		var springPanel = draggablePanel.GetComponent<SpringPanel>();
		if (springPanel == null) {
			springPanel = draggablePanel.gameObject.AddComponent<SpringPanel>();
		}
		springPanel.target = _defaultDraggablePanelPositon + target;
		springPanel.enabled = true;
		return springPanel;
	}


	/// <summary>
	/// ドラッグ可能範囲の位置を初期化する
	/// </summary>
	private SpringPanel SetDefaultPosition(float strength = 10.0f)
	{
		var springPanel = draggablePanel.GetComponent<SpringPanel>();
		if (springPanel == null) {
			springPanel = draggablePanel.gameObject.AddComponent<SpringPanel>();
		}
		springPanel.target = _defaultDraggablePanelPositon;
		springPanel.strength = strength;
		springPanel.enabled = true;
		return springPanel;
	}
	
	private void OnTapButton()
	{
		isButtonTap = true;
	}
	
	/// <summary>
	/// The flag is cleared before the wait starts, so an earlier tap cannot end it at once.
	/// </summary>
	public Coroutine WaitForButtonTap(bool ignoreSkipButton)
	{
		isButtonTap = false;
		return StartCoroutine(CoWaitForButtonTap(ignoreSkipButton));
	}
	
	private IEnumerator CoWaitForButtonTap(bool ignoreSkipButton)
	{
		// Ends on a tap, or on isSkip when ignoreSkipButton is false; with ignoreSkipButton true,
		// only a tap ends it.
		while (!isButtonTap && (ignoreSkipButton || !isSkip)) {
			yield return 0;
		}
	
		// Consumes the tap so the next wait starts fresh.
		isButtonTap = false;
	}

	public Coroutine Hide()
	{
		return StartCoroutine(CoHide());
	}

	private IEnumerator CoHide()
	{
		rewardButton.isEnabled = false;
		
		// モーション再生
		while (tween.enabled) {
			yield return 0;
		}
		
		//タップできるようにする
		rewardButton.isEnabled = true;
		isButtonTap = false;
		// メンバにあるオブジェクトを消す
		var children = table.children;
		while (children.Count > 0) {
			if (children[0] != null) {
				Destroy(children[0].gameObject);
			}
			children.RemoveAt(0);
		}
	}

	private void Start()
	{

	}

	private void Update ()
	{

	}
}
