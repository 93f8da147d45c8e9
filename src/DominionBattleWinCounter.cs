using UnityEngine;

/// <summary>
/// A side's count of lines won in the dominion battle, shown on its summoner. ShowCounter brings
/// it up at zero when the battle starts; WinCount adds one each time a unit of this side wins its
/// line (screenPoint, where that unit stands on the screen, is where the art's count-up starts;
/// nothing is drawn here).
/// </summary>
public class DominionBattleWinCounter : MonoBehaviour
{
	[SerializeField] private UILabel _label_Count;

	private int _count;

	public void ShowCounter()
	{
		_count = 0;
		gameObject.SetActiveRecursively(true);
		UpdateLabel();
	}

	public void WinCount(Vector2 screenPoint)
	{
		_count++;
		UpdateLabel();
	}

	private void UpdateLabel()
	{
		if (_label_Count != null) _label_Count.text = _count.ToString();
	}
}
