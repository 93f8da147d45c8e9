// Stand-in for NGUI 2.x's UIInput (keeps the text, shows it on its label, takes typed characters
// through its validator and submits as NGUI does), UISlider and UIScrollBar (keep their values and tell
// their receivers; a slider takes the value under a finger's press or drag). Nothing is drawn; there
// is no keyboard: the console Player types through UICamera.SimulateType.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public delegate char Validator(string currentText, char nextChar);

	public UILabel label;
	public int maxChars = 0;
	public Validator validator;

	/// <summary>
	/// Gets functionName with the text on submit (this object when empty).
	/// </summary>
	// Not serialized here: with no scene data, an empty reference means what NGUI makes of it, not a blank placeholder.
	[System.NonSerialized] public GameObject eventReceiver;
	public string functionName = "OnSubmit";

	string _text = "";
	string _defaultText = "";
	bool _doInit = true;

	void Init()
	{
		if (!_doInit) return;
		_doInit = false;
		if (label != null) _defaultText = label.text;
	}

	/// <summary>
	/// The typed text; the label shows it, or the label's first text while it is empty.
	/// </summary>
	public string text
	{
		get { Init(); return _text; }
		set
		{
			Init();
			_text = value ?? "";
			if (label != null) label.text = string.IsNullOrEmpty(_text) ? _defaultText : _text;
		}
	}

	void Awake() { Init(); }

	/// <summary>
	/// Characters typed on the keyboard: each goes through the validator ('\0' refuses it) and maxChars;
	/// a new line submits.
	/// </summary>
	internal void Append(string input)
	{
		Init();
		string s = _text;
		foreach (char ch in input)
		{
			char c = ch;
			if (c == '\n' || c == '\r') { text = s; Submit(); return; }
			if (c < ' ') continue;
			if (validator != null) c = validator(s, c);
			if (c == '\0') continue;
			if (maxChars > 0 && s.Length >= maxChars) continue;
			s += c;
		}
		text = s;
	}

	/// <summary>
	/// What NGUI does on Enter: sends functionName with the text to eventReceiver (or to this object).
	/// </summary>
	internal void Submit()
	{
		if (eventReceiver == null) eventReceiver = gameObject;
		if (!string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, _text, SendMessageOptions.DontRequireReceiver);
	}
}

public class UISlider : MonoBehaviour
{
	public delegate void OnValueChange(float val);

	/// <summary>
	/// Called with the new value when it changes.
	/// </summary>
	public OnValueChange onValueChange;

	/// <summary>
	/// Gets functionName with the new value when it changes.
	/// </summary>
	// Not serialized here: with no scene data, an empty reference means what NGUI makes of it, not a blank placeholder.
	[System.NonSerialized] public GameObject eventReceiver;
	public string functionName = "OnSliderChange";

	[SerializeField] float rawValue = 1f;

	public float sliderValue
	{
		get { return rawValue; }
		set { Set(value); }
	}

	protected virtual void Start()
	{
		Set(rawValue, true);
	}

	/// <summary>
	/// Takes the value (0 to 1); a change (or force) is reported through _onValueChange.
	/// </summary>
	protected void Set(float input, bool force = false)
	{
		float val = Mathf.Clamp01(input);
		if (val < 0.001f) val = 0f;
		if (!force && val == rawValue) return;
		rawValue = val;
		_onValueChange();
	}

	protected virtual void _onValueChange()
	{
		if (onValueChange != null) onValueChange(rawValue);
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
		{
			eventReceiver.SendMessage(functionName, rawValue, SendMessageOptions.DontRequireReceiver);
		}
	}

	protected virtual void OnPress(bool pressed)
	{
		if (enabled && pressed) UpdateDrag();
	}

	protected virtual void OnPressThumb(GameObject go, bool pressed)
	{
		if (enabled && pressed) UpdateDrag();
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled) UpdateDrag();
	}

	/// <summary>
	/// Takes the value under the touch being sent: where the UI camera's ray meets the slider's plane,
	/// across its box from the left edge (0) to the right (1). Nothing between touches.
	/// </summary>
	protected void UpdateDrag()
	{
		BoxCollider box = collider as BoxCollider;
		if (box == null || UICamera.currentCamera == null) return;
		Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.lastTouchPosition);
		Vector3 normal = transform.rotation * Vector3.back;
		float along = Vector3.Dot(ray.direction, normal);
		if (along == 0f) return;
		Vector3 cursor = transform.InverseTransformPoint(ray.GetPoint(Vector3.Dot(transform.position - ray.origin, normal) / along));
		Set((cursor.x - box.center.x + box.extents.x) / box.size.x);
	}
}

public class UIScrollBar : MonoBehaviour
{
	public UISprite background;

	[SerializeField] float mScroll = 0f;
	[SerializeField] float mSize = 1f;
	float _alpha = 1f;

	public float scrollValue
	{
		get { return mScroll; }
		set { mScroll = Mathf.Clamp01(value); }
	}

	public float barSize
	{
		get { return mSize; }
		set { mSize = Mathf.Clamp01(value); }
	}

	public float alpha
	{
		get { return _alpha; }
		set
		{
			_alpha = Mathf.Clamp01(value);
			if (background != null) background.alpha = _alpha;
		}
	}
}
