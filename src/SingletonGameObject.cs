/*
 * Registers each GameObject in a static map under its key, or its name when the key is empty, and
 * destroys any later object that claims a key already taken.
 */
using UnityEngine;
using System.Collections.Generic;

//-----------
// シーン中でユニーク性のある（同シーン上に２体存在することがない）オブジェクトに対してこのクラスを使用すると
// ゲームオブジェクトのポインタ探しから解放される
// ただしGameObjectのポインタを使用するだけなので、MonoBehaviorにキャストする方式だとシーン遷移時に死に筋になるので注意
public class SingletonGameObject : MonoBehaviour
{
	// 登録名。任意で登録することができる（例えばクラス名で登録をしておくなど）
	[SerializeField] private string _keyName = string.Empty;
	
	static private Dictionary<string, GameObject> _keys = new Dictionary<string, GameObject>();

	void Awake(){
		if(_keyName == string.Empty){
			_keyName = gameObject.name;
		}
		
		if(_keys.ContainsKey(_keyName)){
			Destroy(gameObject);
		}else{
			_keys.Add(_keyName, gameObject);
		}
	}

	void OnDestroy(){
		GameObject registered;
		// Only the registered object removes its key, so a destroyed duplicate leaves the original
		// in place.
		if(_keys.TryGetValue(_keyName, out registered) && object.ReferenceEquals(registered, gameObject)){
			_keys.Remove(_keyName);
		}
	}
}
