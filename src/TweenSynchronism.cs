using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// 複数Tweenerの同期
/// </summary>
[AddComponentMenu("TD/Tweener/TweenSynchonism")]
public class TweenSynchronism : UITweener
{
	/// <summary>
	/// 動機させるTweener配列
	/// </summary>
	[SerializeField]
	public List<UITweener> synchroTweeners;

	/// <summary>
	/// 時間計測
	/// </summary>
	/// <param name="factor"></param>
	/// <param name="isFinished"></param>
	protected override void OnUpdate(float factor, bool isFinished)
	{
		// Drives every listed tweener with this tweener's factor so they advance in lockstep; the
		// list must not be null or hold null entries.
		synchroTweeners.ForEach( t => {
			t.CallUpdate(factor, isFinished);
		} );
	}
}
