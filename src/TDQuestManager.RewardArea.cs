using UnityEngine;

/// <summary>
/// クエストマネージャ: the place on screen where collected rewards fly to.
/// </summary>
public partial class TDQuestManager
{
	[SerializeField]
	private GameObject _rewardArea;

	/// <summary>
	/// The reward counter of the battle screen; dropped items are gathered to its position.
	/// </summary>
	public GameObject rewardArea { get { return _rewardArea; } }
}
