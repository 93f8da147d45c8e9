using UnityEngine;

//
// This script centers a child widget within the draggable panel when dragging stops.
// Attach it to the container where you will be dragging the children around.
//

public class S105_GachaUICenterOnChild : MonoBehaviour
{
	[SerializeField] S105_GachaDraggablePanel _draggablePanel_GachaMenu;
	UIDraggablePanel mDrag;
	GameObject mCenteredObject;

	/// <summary>
	/// Game object that's currently being centered on.
	/// </summary>
	
	public GameObject centeredObject { get { return mCenteredObject; } }

	void OnEnable()
	{
		Recenter();
	}
	
	/// <summary>
	/// After dragging has finished, center the tabs.
	/// </summary>
	
	void OnDragFinished()
	{
		if (enabled) Recenter();
	}

	/// <summary>
	/// Recenter the draggable list on the center-most child.
	/// </summary>

	public void Recenter()
	{
		// Looks up the draggable panel once, and hooks drag-finish so every drag ends in a
		// recenter.
		if (mDrag == null)
		{
			mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);

			if (mDrag == null)
			{
				Debug.LogWarning(GetType() + " requires " + typeof(UIDraggablePanel) + " on a parent object in order to work", this);
				enabled = false;
				return;
			}
			mDrag.onDragFinished = OnDragFinished;
		}
		if (mDrag.panel == null) return;
		
		Vector4 clip = mDrag.panel.clipRange;
		Transform dt = mDrag.panel.cachedTransform;
		
		// Panel's center in world coordinates
		Vector3 localCenter = dt.localPosition;
		localCenter.x += clip.x;
		localCenter.y += clip.y;
		localCenter = dt.parent.TransformPoint(localCenter);
		
		// Offset this value by the momentum
		Vector3 worldCenter = localCenter - mDrag.currentMomentum * (mDrag.momentumAmount * 0.1f);
		mDrag.currentMomentum = Vector3.zero;

		float min = float.MaxValue;
		
		// Determine the closest child
		Transform closest = null;
		Transform trans = transform;
		
		for (int i = 0, imax = trans.childCount; i < imax; ++i)
		{
			Transform t = trans.GetChild(i);
			float sqrDist = Vector3.SqrMagnitude(t.position - worldCenter);

			if (sqrDist < min)
			{
				min = sqrDist;
				closest = t;
			}
		}

		// With no children nothing is centred and the panel is not moved.
		if (closest == null)
		{
			mCenteredObject = null;
			return;
		}

		// Child names must be integers; the name is taken as the gacha index and int.Parse throws
		// on any other name.
		int closestGachaID  = int.Parse(closest.gameObject.name);
		_draggablePanel_GachaMenu.RecenterIndex (closestGachaID);
		
		S105_GachaFooter.sCenterCardPackIndex = closestGachaID;


		for (int i = 0, imax = trans.childCount; i < imax; ++i)
		{

			Transform t = trans.GetChild(i);

			// Distance in index from the centred child: 0 gives full alpha and scale 120, 1 gives
			// 0.75, 2 gives 0.5, farther gives 0.25, all at scale 100.
			int tIndex = Mathf.Abs(closestGachaID - int.Parse(t.gameObject.name));
		    
			UITexture tex = t.gameObject.GetComponentInChildren<UITexture>();


			if (tex != null)
			{
				if (tIndex == 0) {
					tex.alpha = 1;
					tex.transform.localScale = new Vector3 (120, 120, 1);
				} else if (tIndex == 1) {
					tex.alpha = 0.75f;
					tex.transform.localScale = new Vector3 (100, 100, 1);
				} else if (tIndex == 2) {
					tex.alpha = 0.50f;
					tex.transform.localScale = new Vector3 (100, 100, 1);
				} else {
					tex.alpha = 0.25f;
					tex.transform.localScale = new Vector3 (100, 100, 1);
				}
			
				
			}
		}
		


		// Center the panel on the active tab
		if (closest != null)
		{
			mCenteredObject = closest.gameObject;
			
			Vector3 relative = dt.InverseTransformPoint(closest.position);
			Vector3 relativeCenter = dt.InverseTransformPoint(localCenter);

			Vector3 offset = relative - relativeCenter;
			
			// Axes the panel cannot drag along get no offset, so the spring only moves along
			// scrollable axes.
			if (mDrag.scale.x == 0f) offset.x = 0f;
			if (mDrag.scale.y == 0f) offset.y = 0f;
			if (mDrag.scale.z == 0f) offset.z = 0f;
			
			SpringPanel.Begin(mDrag.gameObject, dt.localPosition - offset, 8f);
		}
		else mCenteredObject = null;
	}
}
