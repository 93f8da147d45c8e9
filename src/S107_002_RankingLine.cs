using UnityEngine;

/// <summary>
/// One page of the dominion ranking: the ranking cells laid out under this object.
/// </summary>
public class S107_002_RankingLine : MonoBehaviour
{
	public S107_002_RankingCell[] cells
	{
		get { return GetComponentsInChildren<S107_002_RankingCell>(true); }
	}
}
