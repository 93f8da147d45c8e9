/*
 * Applies a serialized colour to a UIWidget and provides Animation Event handlers that change the
 * speed or time of every clip on this object's Animation, destroy this object or its parent,
 * toggle activation, or set the widget colour. Update checks _color every frame and pushes it to
 * the widget only when it differs from the last value pushed.
 */
using UnityEngine;

/// <summary>
/// Animationのイベント補助クラス
/// </summary>
	
[AddComponentMenu("TD/Animation/AdvancedAnimationHandler")]
public class AdvancedAnimationHandler : MonoBehaviour
{ 
	/// <summary>
	/// Chooses which widget channels SetColor writes: None turns polling off, Color writes all four
	/// channels, Color24 writes RGB and keeps the widget's alpha, and Alpha writes alpha and keeps
	/// RGB.
	/// </summary>
	public enum ColorDetectMode
	{
		None,
		Color,
		Color24,
		Alpha,
	}
	
	[SerializeField]
	private ColorDetectMode _colorDetectMode;
	[SerializeField]
	private UIWidget        _widget;
	[SerializeField]
	private Color           _color = Color.white;

	/// <summary>
	/// Starts at (-1,-1,-1), outside the 0..1 colour range, so the first Update with a mode other
	/// than None sees a change and applies _color.
	/// </summary>
	private Color           _currentColor = new Color(-1.0f, -1.0f, -1.0f);
	
	void Awake() {
		// 特に設定されていないときは、みずから取得
		if (_widget == null) {
			_widget = GetComponent<UIWidget> ();
		}
	}
	
	void Update() {
		if (_colorDetectMode != ColorDetectMode.None) {
			if (_color != _currentColor) {
				_currentColor = _color;
				SetColor(_color, _colorDetectMode);
			}
		}
	}
	
	private void SetColor(Color value, ColorDetectMode mode) {
		switch (mode) {
		case ColorDetectMode.Color:
			if (_widget != null) {
				_widget.color = value;
			}
			break;
			
		case ColorDetectMode.Color24:
			if (_widget != null) {
				_widget.color = new Color(value.r, value.g, value.b, _widget.color.a);
			}
			break;
			
		case ColorDetectMode.Alpha:
			if (_widget != null) {
				_widget.color = new Color(_widget.color.r, _widget.color.g, _widget.color.b, value.a);
			}
			break;
		}
	}
	
	// Animation Event呼び出しにて、このオブジェクトのAnimation全体の再生速度を変更する
	void OnAnimation_ChangeAnimationSpeed(float speed){
		// Handlers that check enabled do nothing while this component is disabled; the activation
		// handlers and OnAnimation_SetWidgetColor skip this check.
		if (! this.enabled) {
			return;
		}
		
		foreach (AnimationState state in this.GetComponent<Animation>()) {
			state.speed = speed;
		}
	}

	// Animation Event呼び出しにて、このGameObjectを削除する
	void OnAnimation_DestroyGameObject() {
		if (! this.enabled) {
			return;
		}
		
		Destroy (this.gameObject);
	}

	// Animation Event呼び出しにて、このGameObjectの親を削除する
	void OnAnimation_DestroyParent() {
		if (! this.enabled) {
			return;
		}
		
		if (this.transform.parent != null) {
			Destroy (this.transform.parent.gameObject);
		}
	}
	
	// Animation Event呼び出しにて、このオブジェクトのAnimation全体の再生時間を変更する
	void OnAnimation_GotoTime(float time){
		if (! this.enabled) {
			return;
		}
		
		foreach (AnimationState clip in this.GetComponent<Animation>()) {
			clip.time = time;
		}
	}
	
	// Animation Event呼び出しにて、このオブジェクトのAnimation全体の再生時間を変更する（割合指定）
	void OnAnimation_GotoTimeRate(float rate){
		if (! this.enabled) {
			return;
		}
		
		// Rate is clamped to 0..1 before it scales each clip length, so 1.5 becomes 1.0, and with
		// a 2 s clip a rate of 0.5 sets time to 1 s.
		if (rate > 1.0f) {
			rate = 1.0f;
		} else if (rate < 0.0f) {
			rate = 0.0f;
		}
		
		foreach (AnimationState clip in this.GetComponent<Animation>()) {
			clip.time = clip.length * rate;
		}
	}

	// Animation Event呼び出しにて、このGameObjectをActiveにする
	void OnAnimation_ActiveGameObject() {
		this.gameObject.SetActive(true);
	}

	// Animation Event呼び出しにて、このGameObjectを再帰的にActiveにする
	void OnAnimation_ActivateRecursivery() {
		this.gameObject.SetActiveRecursively(true);
	}
	
	// Animation Event呼び出しにて、このGameObjectをDeactiveにする
	void OnAnimation_DisactiveGameObject() {
		this.gameObject.SetActive(false);
	}
	
	// Animation Event呼び出しにて、このオブジェクトのUIWidgetのColorを変更する
	void OnAnimation_SetWidgetColor(Color color) {
		if (_widget != null) {
			_widget.color = color;
		}
	}
}
