/*
 * The first awakened copy survives scene loads through DontDestroyOnLoad; any later copy destroys
 * its own GameObject.
 */
using UnityEngine;

/// <summary>
/// カメラMonoクラス
/// </summary>
[RequireComponent(typeof(Camera))]
public class CommonMainCamera : MonoBehaviour
{
    static CommonMainCamera _instance = null;

	void Awake()
	{
		if ( _instance == null ) {
			_instance = this;
            DontDestroyOnLoad(gameObject);
		} else {
			Destroy( gameObject );
		}
	}
}
