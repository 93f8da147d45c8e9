using System.Collections.Generic;

/// <summary>
/// レイドシーンのデータ: what the raid battle hands on to the screens after it. It keeps the
/// drop shown at the end of the last battle: for each kind of dropped item, the number shown.
/// </summary>
public class TDRaidSceneModel
{
	private static TDRaidSceneModel _instance;
	public static TDRaidSceneModel instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new TDRaidSceneModel();
			}
			return _instance;
		}
	}

	private Dictionary<string, int> _lastDropItems = new Dictionary<string, int>();

	/// <summary>
	/// Records the count shown for one kind of dropped item; a kind set again is overwritten.
	/// </summary>
	public void SetLastDropItems(string itemKind, int count)
	{
		_lastDropItems[itemKind] = count;
	}
}
