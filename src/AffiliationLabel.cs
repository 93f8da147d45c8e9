/*
 * Keeps a label's layout current: setting text raises repositionNow, LateUpdate consumes it, and
 * Reposition asks the centering and table components to lay out again once Start has run, or
 * re-raises the flag before that.
 */
using UnityEngine;

public class AffiliationLabel : MonoBehaviour {
	[SerializeField] private UILabel label;
	public string text {
		get { 
			return label.text;
		} set {
			label.text = value;
			repositionNow = true;
		}
	}
	[SerializeField] private UICenterByChild center;
	[SerializeField] private UITable table;
	
	
	private bool mStarted = false;
	public bool repositionNow = false;
	void Update() {
	}
	// Use this for initialization
	void Start () {
		mStarted = true;
		Reposition();
	}
	
	public void Reposition() {
		if (mStarted) {
			center.repositionNow = true;
			table.repositionNow = true;
		} else {
			repositionNow = true;
		}
	}

	// Update is called once per frame
	void LateUpdate () {
		if (repositionNow) {
			repositionNow = false;
			Reposition();
		}
	}
}
