/*
 * Keeps the UIButton on this object disabled: it is switched off in Awake and Start and again in
 * any frame where something re-enables it.
 */
using UnityEngine;

public class UIButtonLocker : MonoBehaviour
{

	UIButton _target = null;

	void Awake() {
		_target = GetComponent<UIButton>();
		if (_target) {
			_target.isEnabled = false;
		}
	}

	void Start() {
		if (_target) {
			_target.isEnabled = false;
		}
	}
	
	void Update() {
		if (_target) {
			if (_target.isEnabled == true) {
				_target.isEnabled = false;
			}
		}
	}
}
