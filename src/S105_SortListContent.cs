/*
 * Shows a sort type's name and, when tapped, sends SelectSort with that type to its owner object.
 */
using UnityEngine;

public class S105_SortListContent : MonoBehaviour {

	[SerializeField]
	public UILabel label;

	public GameObject owner;

	public SortType sort;

	private void Start()
	{
		label.text = TDCardUtility.GetSortTypeString(sort);
	}

	private void OnTap()
	{
		if(owner != null)
		{
			owner.SendMessage("SelectSort", sort);
		}
	}
}
