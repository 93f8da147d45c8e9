/*
 * Holds inspector references to a clear dialog and a filter object.
 */
using UnityEngine;

public class S501_PresentResult : MonoBehaviour
{
	[SerializeField]
	private S501_ClearDialog PresentWindow;
	
	[SerializeField]
	private GameObject _filter;
}
