/*
 * Shows an integer as a row of digit sprites laid out by the alignment table it extends. Setting
 * value splits the number into one digit per sprite in _n and calls UpdateNumbers. UpdateNumbers
 * renames each sprite to its digit and toggles the caption, unit and counter-stop sprites. A value
 * at or above max switches to the counter-stop state. OnEnable repeats the refresh so the display
 * matches the stored digits when the object is enabled again.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ビットマップの画像から数字を生成／表示.
/// </summary>
public class BitmapNumbers : AlignmentUITable {
	/// <summary>
	/// 見た目.
	/// </summary>
	public UISprite _caption;
	public UISprite _unit;
	
	/// <summary>
	/// ストップ用.
	/// </summary>
	public UISprite _counterStop;

	/// <summary>
	/// パディング（0表示）を表示するかどうか.
	/// </summary>
	public bool _isZeroPadding = true;
	
	/// <summary>
	/// 数字のスプライトリスト.
	/// </summary>
	public List<UISprite> _numbers = new List<UISprite>();
	
	/// <summary>
	/// 各桁（1、10、100、1000）.
	/// </summary>
	public List<int> _n = new List<int>();
	
	/// <summary>
	/// 最大値.
	/// </summary>
	public int max;

    void OnEnable()
    {
        UpdateNumbers();
    }
	
#region set & get
	private int _value;
	public int value
	{
		get
		{
			return _value;
		}
		set
		{
			// When max was left at 0, it is derived from the digit count as 10 to the power of
			// _numbers.Count (3 sprites give 1000), and _n is rebuilt with one zero per sprite.
			// With no sprites, max falls back to 1.
			if (max == 0)
			{
				if (_numbers.Count > 0)
				{
					max = (int)Mathf.Pow(10, _numbers.Count);
					_n.Clear();
					foreach(var t in _numbers)
					{
						_n.Add(0);
					}
				}
				
				if (max <= 0)
				{
					max = 1;
				}
			}
			
			// The flag is cleared and the display refreshes only when the value changes.
			if (_value != value)
			{
				_value = value;
				_isCounterStop = false;
				
				if (_value >= max)
				{
					_isCounterStop = true;
					
					// Overflow shows nines in every digit.
					for (int index = 0; index < _n.Count; index++)
					{
						_n[index] = 9;
					}
				}
				else if (_value > 0)
				{
					int n_index = 1;
					int num_index = 0;
					for ( ; n_index < max; n_index *= 10)
					{
						  if (num_index >= _n.Count || num_index < 0)
						     break;
						
						// Digits come out most significant first: with max 1000 and value 472, st
						// runs 1000, 100, 10, giving 472%1000/100 = 4, 72/10 = 7 and 2/1 = 2, so
						// _n becomes [4, 7, 2].
						int st = max / n_index;
						_n[num_index] = _value % st / (st / 10);
						num_index++;
					}
				}
				else
				{
					// Zero and negative values both show all zeros.
					for (int index = 0; index < _n.Count; index++)
					{
						_n[index] = 0;
					}
				}
				
				UpdateNumbers();
			}
		}
	}
#endregion
	public void ChangeUnit(string name, string spriteName)
	{
		if (_unit != null)
		{
			_unit.gameObject.name = name;
			_unit.spriteName = spriteName;
			_unit.MakePixelPerfect();
		}
		// Setting repositionNow makes the table lay itself out again, because the new unit sprite
		// may have a different size.
		repositionNow = true;
	}

	private bool _isCounterStop;
	private void UpdateNumbers()
	{
		if (_counterStop != null)
			_counterStop.gameObject.SetActiveRecursively(_isCounterStop);
		
		// The hidden state applies only when a counter-stop sprite exists; without one, the digits
		// stay visible and show the nines.
		if (_isCounterStop && _counterStop != null)
		{
			if (_caption != null)
				_caption.gameObject.SetActiveRecursively(false);
			
			if (_unit != null)
				_unit.gameObject.SetActiveRecursively(false);
			
			foreach(var n in _numbers)
			{
				n.gameObject.SetActiveRecursively(false);
			}
		} 
		else 
		{
			if (_caption != null)
				_caption.gameObject.SetActiveRecursively(true);
			
			if (_unit != null)
				_unit.gameObject.SetActiveRecursively(true);
			
		    // Digit sprites are updated only after the table has started.
		    if(!mStarted) 
				return;

		    bool isLeading = true;
		    for (int index = 0; index < _numbers.Count; index++)
		    {
			    if (index >= _n.Count || index < 0)
			        break;
		        UISprite number = _numbers[index];
		        int integer = _n[index];
		        
		        TDGameObjectUtility.ChangeSpriteName(number, integer.ToString());
		        if (integer != 0)
		            isLeading = false;
				// Without zero padding, leading zero digits are hidden except the last, so a zero value
				// still shows one digit.
				if (!_isZeroPadding && isLeading && integer == 0 && index != _numbers.Count - 1)
		    	{
		    		number.gameObject.SetActiveRecursively(false);
		    	}
		    	else
		        {
		            number.gameObject.SetActiveRecursively(true);
		        }
		    }
		}
	}
}
