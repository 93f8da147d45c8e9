/*
 * The first CommonClearCamera to wake becomes instance; later copies destroy their GameObject, and
 * destroying the holder clears the slot.
 */
using UnityEngine;

public class CommonClearCamera : MonoBehaviour
{
	static CommonClearCamera _instance;
	
	public static CommonClearCamera instance { get { return _instance; } }
	
	void Awake()
	{
		if ( _instance == null ) {
			_instance = this;
		} else {
			Destroy( gameObject );
		}
	}

	void OnDestroy()
	{
		if ( _instance == this ) {
			_instance = null;
		}
	}
}
