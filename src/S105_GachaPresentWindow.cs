/*
 * Presents a list of rewards in a scrollable table. SetParam stores the title and the list. Show
 * adds one content entry per reward, springs the panel to its default spot and then enables the
 * button. WaitForButtonTap polls a flag that OnTapButton sets, and Hide waits for the position
 * tween before destroying the entries. The public methods return coroutines, so a caller can yield
 * on each step in turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S105_GachaPresentWindow : MonoBehaviour
{
	[SerializeField]
	TweenPositionX tween;
	[SerializeField]
	UILabel titleName;
	[SerializeField]
	UITable table;
	[SerializeField]
	UIButton rewardButton;
	[SerializeField]
	UIDraggablePanel draggablePanel;
	[SerializeField]
	S105_GachaPresentContent presentContentPrefab;
	
	private List<TDRewardData> presentsList;
	private bool isButtonTap = false;
	private Vector3 _defaultDraggablePanelPositon = new Vector3(0f,150f,0f);
	
	private bool isSkip{
		get;
		set;
	}
	
	public Coroutine Show ()
	{
		return StartCoroutine (CoShow ());
		
	}
	
	IEnumerator CoShow ()
	{
		isSkip = false;
		
		table.gameObject.SetActiveRecursively (false);
		
		float duration = 0.5f;
		rewardButton.isEnabled = false;
		
		draggablePanel.showScrollBars = UIDraggablePanel.ShowCondition.WhenDragging;
		
		table.gameObject.SetActiveRecursively(true);
		float time = 0;
		int index = 0;
		int lowIndex = 0;

		foreach(TDRewardData pl in presentsList){
			lowIndex++;
			isButtonTap = false;
			S105_GachaPresentContent content = TDGameObjectUtility.CreateObjectFromPrefab<S105_GachaPresentContent> (presentContentPrefab, table.transform);
			content.SetItemContent (pl);
			// Zero-padded names keep entries in creation order when sorted by name, e.g. 000, 001,
			// 002.
			content.gameObject.name = string.Format ("{0:D3}", index++);
			table.repositionNow = true;
			yield return 0;
			// After one frame, once the table has repositioned, the entry refreshes again.
			content.UpdateObject();
			if (!isSkip) {
				yield return new WaitForSeconds (0.0f);
			}
		}

		yield return 0;
		SpringPanel sp = SetDefaultPosition(10);

		// The spring turns itself off when it reaches its target, which ends this wait.
		while (sp.enabled) {
			yield return 0;
		}
		if (!isSkip) {
		}
		rewardButton.isEnabled = true;
		isButtonTap = false;
	}

	
	public void SetParam (string titleName, List<TDRewardData> presents)
	{
		this.titleName.text = titleName;
		presentsList = presents;
	}
	
	SpringPanel SetPanelPosition ()
	{
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds (table.transform);
		Vector3 tableSize = new Vector3 (0, bounds.size.y, 0);
		
		SpringPanel spring = draggablePanel.GetComponent<SpringPanel> ();
		
		if (spring == null) {
			spring = draggablePanel.gameObject.AddComponent<SpringPanel> ();
		}
		
		// Targets the default position shifted up by the table height; a table 300 units tall
		// gives (0, 450, 0).
		spring.target = _defaultDraggablePanelPositon + tableSize;
		spring.enabled = true;
		return spring;
	}
	
	SpringPanel SetDefaultPosition (float strength = 10)
	{
		SpringPanel spring = draggablePanel.GetComponent<SpringPanel> ();

		if (spring == null) {
			spring = draggablePanel.gameObject.AddComponent<SpringPanel> ();
		}

		spring.target = _defaultDraggablePanelPositon;
		spring.strength = strength;
		spring.enabled = true;
		return spring;
	}
	
	void OnTapButton ()
	{
		isButtonTap = true;
	}

	public Coroutine WaitForButtonTap (bool ignoreSkipButton)
	{
		// Cleared before waiting so a tap made earlier does not end the wait at once.
		isButtonTap = false;
		return StartCoroutine (CoWaitForButtonTap (ignoreSkipButton));
	}
	
	IEnumerator CoWaitForButtonTap (bool ignoreSkipButton)
	{
		// Exits on a tap, or, when ignoreSkipButton is false, once isSkip is set.
		while (!isButtonTap && (ignoreSkipButton || !isSkip)) {
			yield return 0;
		}
		isButtonTap = false;
	}
	
	public Coroutine Hide ()
	{
		return StartCoroutine(CoHide ());
	}
		
	IEnumerator CoHide ()
	{
		rewardButton.isEnabled = false;
		float duration = 0.5f;
		while (tween.enabled) {
			yield return 0;
		}
		rewardButton.isEnabled = true;
		isButtonTap = false;

		List<Transform> children = table.children;
		// Destroy takes effect at frame end, so each entry is also removed from the table's list
		// right away.
		while(children.Count > 0){
			if(children[0] != null){
				Destroy(children[0].gameObject);
			}
			children.RemoveAt(0);
		}
		yield break;
	}
}
