/*
 * Moves this object by minus half the summed width and plus half the tallest height of its active
 * child widgets, measured with their scale. Reposition before Start only sets repositionNow, and
 * LateUpdate then runs it once.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Centers this object on the combined bounds of its child widgets.
/// </summary>

[ExecuteInEditMode]
public class UICenterByChild : MonoBehaviour
{
	bool mStarted = false;
	public delegate bool IsChildActive(GameObject child);

	public bool repositionNow = false;

	public IsChildActive isChildActive = NGUITools.GetActive;

	public bool hideInactive = true;
	
	private List<Transform>	mChildren = new List<Transform>();

	//--------------------------------------------------------------//
	public List<Transform> children {
		// The list is rebuilt only when empty, which is why Reposition clears it first; with
		// hideInactive, children failing isChildActive are left out.
		get {
			if (mChildren.Count == 0) {
				Transform myTrans = transform;
				mChildren.Clear();
				for (int i = 0; i < myTrans.childCount; ++i){
					Transform t = myTrans.GetChild(i);
					if(t) {
						if(!hideInactive || isChildActive(t.gameObject)) {
							mChildren.Add(t);
						}
					}
				}
			}
			return mChildren;
		}
	}
	
	void Start(){
		mStarted = true;
		Reposition();
	}
	
	void Update () {
	}

	/// <summary>
	/// Automatically reposition the children on LateUpdate.
	/// </summary>

	void LateUpdate ()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}
	
	/// <summary>
	/// Immediately reposition all child objects
	/// </summary>
	
	public void Reposition ()
	{
		if(mStarted){
			Transform myTrans = transform;
			mChildren.Clear();
			List<Transform> ls = children;
			
			if (ls.Count > 0) RepositionVariableSize(ls);
		} else {
			repositionNow = true;
		}
	}

	/// <summary>
	/// Repostion all children, taking their scale into consideration.
	/// </summary>
	//--------------------------------------------------------------//
	protected void RepositionVariableSize(List<Transform> children)
	{
		float width	= 0.0f;
		float height= 0.0f;
		int count = children.Count;

		for (int i = 0, imax = count ; i < imax; ++i)
		{
			Transform t = children[i];


			if (t.gameObject.active == true) {
				Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);			
				Vector3 scale = t.localScale;
				// Children are treated as side by side: two 100x40 children at scale 1 give width
				// 200, height 40 and position (-100, 20).
				width  += (b.size.x * scale.x);
				if (height < (b.size.y * scale.y))
				{
					height = (b.size.y * scale.y);
				}
			}

		}

		Vector3 vPos = gameObject.transform.localPosition;
		vPos.x = width  * 0.5f * -1;
		vPos.y = height * 0.5f;
		gameObject.transform.localPosition = vPos;
	}
}
