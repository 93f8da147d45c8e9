/*
 * Base class for one tutorial battle phase. A subclass implements OnStartMainPhase and
 * OnUpdateMainPhase. StartPhase marks the phase as running and calls the start hook, and Update
 * then calls the update hook each frame while the phase runs and updateLocker is unlocked.
 * FinishPhase stops this component's coroutines and ends the per-frame updates.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// プレハーぷの基本クラス.
/// </summary>
public abstract class Tutorial_QuestBattle_P000_Base : MonoBehaviour
{
	/// <summary>
	/// アンロックカウンター.
	/// </summary>
	public LockCounter updateLocker { get; private set; }
	
	/// <summary>
	/// クエスト画面.
	/// </summary>
	protected UIRoot_S4030_Tutorial_QuestBattle _s201_Quest = null;
	
	/// <summary>
	/// プレハーぷ中？
	/// </summary>
	private bool					_isPlayingPhase	= false;
	
	
	//---------------------------------------------------------------------------
	/// <summary>
	/// プレハーぷ継承先での初期化処理.
	/// </summary>
	//---------------------------------------------------------------------------
	protected abstract void OnStartMainPhase();
	
	
	//---------------------------------------------------------------------------
	/// <summary>
	/// プレハーぷ継承先での更新処理.
	/// </summary>
	//---------------------------------------------------------------------------
	protected abstract void OnUpdateMainPhase();
	
	
	//---------------------------------------------------------------------------
	/// <summary>
	/// ゲームオブジェクトが生成された時に呼ばれる.
	/// </summary>
	//---------------------------------------------------------------------------
	protected virtual void Awake(){
		// Subclasses that override Awake must call this base version; otherwise updateLocker stays
		// null and Update throws once the phase starts.
		updateLocker = new LockCounter();
		// The quest UI root is taken from the same GameObject and is null if no such component is
		// attached.
		_s201_Quest = gameObject.GetComponent<UIRoot_S4030_Tutorial_QuestBattle>();
		
	}
	
	
	//---------------------------------------------------------------------------
	/// <summary>
	/// プレハーぷ開始.
	/// </summary>
	//---------------------------------------------------------------------------
	#region Public Methods
	public void StartPhase(){
		
		_isPlayingPhase	= true;
		
		OnStartMainPhase();
	}
	
	//---------------------------------------------------------------------------
	/// <summary>
	/// プレハーぷ終了.
	/// </summary>
	//---------------------------------------------------------------------------
	public void FinishPhase(){
		
		//終了しそうなコルーチンは止めとく
		StopAllCoroutines();
		
		_isPlayingPhase	= false;
	}

	#endregion/* Public Methods */
	
	//---------------------------------------------------------------------------
	/// <summary>
	/// 更新.
	/// </summary>
	//---------------------------------------------------------------------------
	#region Private Methods
	private void Update(){
		
		// While the locker is locked, the phase stays active but its update hook is skipped;
		// nothing runs before StartPhase.
		if(_isPlayingPhase
			&& !updateLocker.isLocked){
			OnUpdateMainPhase();
		}
	}
	
	//---------------------------------------------------------------------------
	/// <summary>
	/// クリック待ち.
	/// </summary>
	/// <returns>The wait for key.</returns>
	//---------------------------------------------------------------------------
	protected IEnumerator CoWaitForKey(){
		// GetMouseButtonDown(0) is true only in the frame the primary button goes down, so a
		// button already held when the wait begins does not end it.
		while (!Input.GetMouseButtonDown(0)) {
			yield return 0;
		}
	}

	#endregion/* Private Methods */
}
