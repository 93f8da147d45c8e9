/*
 * Counts nested locks, raising onLocked on the first Lock and onUnlocked when the count returns to
 * zero.
 */
using System;

public class LockCounter
{
	public event Action onLocked;
	public event Action onUnlocked;
	
	// Private
	private int _ref;
	// -----

	public bool isLocked { get { return _ref > 0; } }
	public bool isUnlocked { get { return _ref == 0; } }

	public void Lock()
	{
		_ref++;

		if (_ref == 1)
		{
			if (onLocked != null)
				onLocked.Invoke();
		}
	}

	public void Unlock()
	{
		// Extra Unlock calls are ignored.
		if (_ref > 0)
		{
			_ref--;
			
			if (_ref == 0)
			{
				if (onUnlocked != null)
					onUnlocked.Invoke();
			}
		}
	}
}
