/*
 * Shows a scrolling list of reward entries. SetParam must come before Show, because CoShow walks
 * the stored list. Show creates one entry per reward under the table, slides each entry in from
 * the left and scrolls the panel down to the newest one. It then springs the panel back to rest
 * and enables the reward button. WaitForButtonTap polls the flag that OnTapButton sets. Hide waits
 * for the tween to stop and destroys the created entries, so the table starts empty for the next
 * Show. While isSkip is set, the per-entry slide, waits and scrolls are left out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// プレゼントウィンドウ.
/// </summary>
public class TutorialFinish_Present_Window : MonoBehaviour {
	
	[SerializeField] TweenPositionX tween;
	
	// タイトル
	[SerializeField] UILabel titleName;
	[SerializeField] UITable table;
	[SerializeField] UILabel shopRankUp;		// 役職の昇進確認
	
	[SerializeField] UIButton rewardButton;
	[SerializeField] UIDraggablePanel draggablePanel;
	
	// プレゼント
	[SerializeField] S105_GachaPresentContent presentContentPrefab;
	
	private List<TDRewardData> presentsList;
	
	private bool isSkip        { get; set; }
	/// <summary>
	/// Cleared at several points, so a tap only counts if it arrives after the latest reset.
	/// </summary>
	private bool isButtonTap   = false;
	/// <summary>
	/// Resting position of the draggable panel. SetPanelPosition adds the table height to it, and
	/// SetDefaultPosition returns the panel to it.
	/// </summary>
	private Vector3 _defaultDraggablePanelPositon = new Vector3(0f, 150f, 0f);
	
	public Coroutine Show() {
		return StartCoroutine(CoShow());
	}
	
	private IEnumerator CoShow() {
		isSkip = false;
		
		// 表示されているゲーム上のカードを全て消しておく.
		table.gameObject.SetActiveRecursively(false);
		
		float duration = 0.5f;
		
		// The button stays disabled until every entry has been added, so the list cannot be
		// dismissed halfway through.
		rewardButton.isEnabled = false;
		draggablePanel.showScrollBars = UIDraggablePanel.ShowCondition.WhenDragging;
		
		table.gameObject.SetActiveRecursively(true);
		float time = 0f;
		
		// 外見を整える.
		// リストを作る.
		int index = 0;
		int lowIndex = 0;
		foreach (TDRewardData pl in presentsList) {
			
			lowIndex++;
			isButtonTap = false;
			
			var prefab         = TDGameObjectUtility.CreateObjectFromPrefab(this.presentContentPrefab, table.transform);
			
			prefab.SetItemContent(pl);
			// Names are padded to three digits ("000", "001", … "012"), so sorting the entries by
			// name keeps their creation order.
			prefab.gameObject.name = string.Format("{0:D3}", index++);
			table.repositionNow    = true;
			
			yield return 0; // アニメション更新を行うために１フレーム待つ。
			
			prefab.UpdateObject();
			
			if (! isSkip) {
				// 移動.
				duration = 0.2f;
				time = 0f;
				while (time < duration) {
					time += Time.deltaTime;
					// Clamped so that t never goes past 1 on the last frame.
					if (time > duration) {
						time = duration;
					}
					float t = time / duration;
					Vector3 pos = prefab.gameObject.transform.localPosition;
					// A linear slide from x = -20 at t = 0, through 125 at t = 0.5, to 270 at t =
					// 1.
					pos.x = -290 * (1 - t) + 270;
					prefab.gameObject.transform.localPosition = pos;
					yield return 0 ;
				}
			}
			// 端数の為の調整.
			Vector3 wk_pos = prefab.gameObject.transform.localPosition;
			// This also places the entry when the slide was skipped.
			wk_pos.x = 270;
			prefab.gameObject.transform.localPosition = wk_pos;
			
			if (! isSkip) {
				yield return new WaitForSeconds(0.3f);
				// No scroll after the last entry. With three rewards, lowIndex is 1 and 2 for the
				// scrolled entries, and the spring back after the loop covers the third.
				if (lowIndex < presentsList.Count) {
					var wkPanel1  = SetPanelPosition();
					// SpringPanel disables itself once it reaches its target, and that ends this
					// wait.
					while (wkPanel1.enabled) {
						yield return 0;
					}
				}
			}
			if (! isSkip) {
				yield return new WaitForSeconds(0f);
			}
		}
		
		//すぐに次の画面が出る為待機.
		yield return 0;
		var wkPanel  = SetDefaultPosition(10.0f);
		while (wkPanel.enabled) {
			yield return 0;
		}
		
		rewardButton.isEnabled = true;
		isButtonTap = false;
	}
	
	public void SetParam(string titleName,List<TDRewardData> presents) {
		this.titleName.text = titleName;
		this.presentsList = presents;
	}
	
	private SpringPanel SetPanelPosition()
	{
		// The target is the rest position plus the table's current height. For example, a table
		// 200 high gives a target y of 350.
		Bounds boundsNow = NGUIMath.CalculateRelativeWidgetBounds( table.transform );
		Vector3 moveSize = new Vector3( 0 , boundsNow.size.y , 0 );
		
		SpringPanel springPanel = draggablePanel.GetComponent<SpringPanel>();
		// The component is added on first use and reused afterwards. Its strength is not changed
		// here.
		if (springPanel == null) {
			springPanel = draggablePanel.gameObject.AddComponent<SpringPanel>();
		}
		
		springPanel.target = _defaultDraggablePanelPositon + moveSize;
		
		springPanel.enabled = true;
		return springPanel;
	}
	
	private SpringPanel SetDefaultPosition(float strength = 10.0f)
	{
		SpringPanel springPanel = draggablePanel.GetComponent<SpringPanel>();
		if (springPanel == null) {
			springPanel = draggablePanel.gameObject.AddComponent<SpringPanel>();
		}
		
		springPanel.target   = _defaultDraggablePanelPositon;
		springPanel.strength = strength;
		
		springPanel.enabled  = true;
		return springPanel;
	}
	
	private void OnTapButton() {
		isButtonTap = true;
	}
	
	public Coroutine WaitForButtonTap(bool ignoreSkipButton) {
		// The flag is cleared before waiting, so a tap made before this call is not counted.
		isButtonTap = false;
		return StartCoroutine(CoWaitForButtonTap(ignoreSkipButton));
	}
	
	private IEnumerator CoWaitForButtonTap(bool ignoreSkipButton) {
		// Ends on a tap, or, when ignoreSkipButton is false, as soon as isSkip becomes set.
		while (! isButtonTap && (ignoreSkipButton || ! isSkip)) {
			yield return 0;
		}
		// The tap is consumed so that the next wait starts fresh.
		isButtonTap = false;
	}
	
	public Coroutine Hide() {
		return StartCoroutine(CoHide());
	}
	private IEnumerator CoHide() {
		rewardButton.isEnabled = false;
		
		while (tween.enabled) {
			yield return 0;
		}
		
		rewardButton.isEnabled = true;
		isButtonTap = false;
		
		
		// カードの削除処理.."
		List<Transform> items = table.children;
		// ゲーム上のカードが残っていたら削除.
		while (items.Count > 0) {
			if (items[0] != null) {
				Destroy(items[0].gameObject);
			}
			// The first element is removed whether or not it was null, so every pass shrinks the
			// list by one and the loop ends.
			items.RemoveAt(0);
		}
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
