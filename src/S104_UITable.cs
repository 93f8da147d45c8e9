using UnityEngine;

/// <summary>
/// UITable that keeps a serialized reference to the card selector.
/// </summary>
public class S104_UITable : UITable
{
	#region Mono

	/// <summary>
	/// セレクタ.
	/// </summary>
	[SerializeField]
	private S104_CardSelector selector;

	#endregion
}
