using UnityEngine;

/// <summary>
/// The total attack and HP of one formation row, shown beside the grid while the formation is
/// edited.
/// </summary>
public class DominionLineStatus : MonoBehaviour
{
	[SerializeField] private UILabel _label_Atk;
	[SerializeField] private UILabel _label_HP;

	private int _currentAtk;
	private int _currentHP;

	public int currentAtk
	{
		get { return _currentAtk; }
		set
		{
			_currentAtk = value;
			if (_label_Atk != null) _label_Atk.text = value.ToString();
		}
	}

	public int currentHP
	{
		get { return _currentHP; }
		set
		{
			_currentHP = value;
			if (_label_HP != null) _label_HP.text = value.ToString();
		}
	}
}
