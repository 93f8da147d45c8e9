// Stand-in for NGUI 2.x's buttons: UIButtonColor and UIButton (enabled state through the collider,
// colours set at once on the target widget), UIButtonMessage (sends its function to its target on the
// chosen trigger), UIImageButton, and UICheckbox (a click toggles it and it tells its receiver).
// Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	/// <summary>
	/// Object whose widget takes the colours (this object when empty).
	/// </summary>
	// Not serialized here: with no scene data, an empty reference means what NGUI makes of it, not a blank placeholder.
	[System.NonSerialized] public GameObject tweenTarget;
	public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
	public Color pressed = new Color(0.5f, 0.5f, 0.5f, 1f);

	protected Color mColor = Color.white;
	protected bool mStarted;

	/// <summary>
	/// The target widget's colour when the button is at rest.
	/// </summary>
	public Color defaultColor
	{
		get { Init(); return mColor; }
		set { Init(); mColor = value; }
	}

	protected void Init()
	{
		if (mStarted) return;
		mStarted = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		if (w != null) mColor = w.color;
	}

	protected void SetTargetColor(Color c)
	{
		Init();
		if (tweenTarget == null) return;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		if (w != null) w.color = c;
	}

	void Awake() { Init(); }

	protected virtual void Start() { Init(); }

	protected virtual void OnPress(bool isPressed)
	{
		if (enabled) SetTargetColor(isPressed ? pressed : mColor);
	}

	protected virtual void OnDisable()
	{
		if (mStarted && tweenTarget != null) SetTargetColor(mColor);
	}
}

public class UIButton : UIButtonColor
{
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	public UILabel label;
	public UISlicedSprite background;

	/// <summary>
	/// A button takes taps while its collider is on.
	/// </summary>
	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return (col != null) ? col.enabled : enabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col == null) { enabled = value; return; }
			if (col.enabled == value) return;
			col.enabled = value;
			UpdateColor(value, false);
		}
	}

	/// <summary>
	/// Gives the target the default colour, or the disabled colour.
	/// </summary>
	public void UpdateColor(bool shouldBeEnabled, bool immediate = false)
	{
		Init();
		SetTargetColor(shouldBeEnabled ? mColor : disabledColor);
	}

	protected override void Start()
	{
		base.Start();
		if (!isEnabled) UpdateColor(false, true);
	}

	protected override void OnPress(bool isPressed)
	{
		if (isEnabled) base.OnPress(isPressed);
	}
}

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	/// <summary>
	/// Object that gets the message (this object when empty).
	/// </summary>
	// No blank placeholder: with no scene data, an empty reference means what NGUI makes of it. Serialized as in
	// NGUI, so that a prefab's button keeps its target (inside the copy) when the prefab is instantiated.
	[UnityEngine.NoPlaceholder] public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	protected virtual void OnHover(bool isOver)
	{
		if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))) Send();
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}

	protected virtual void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) Send();
	}

	protected virtual void OnDoubleClick()
	{
		if (enabled && trigger == Trigger.OnDoubleClick) Send();
	}

	/// <summary>
	/// Sends functionName, with this button's GameObject as argument, to target (or to this object).
	/// </summary>
	protected virtual void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		if (target == null) target = gameObject;
		target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>
/// Stand-in for NGUI's UIImageButton: the game only keeps a field of this type.
/// </summary>
public class UIImageButton : MonoBehaviour
{
}

public class UICheckbox : MonoBehaviour
{
	/// <summary>
	/// State before Start (and the state Start keeps).
	/// </summary>
	public bool startsChecked = true;

	/// <summary>
	/// Checkboxes under the same root form an option group: checking one unchecks the others.
	/// </summary>
	// Not serialized here: with no scene data, an empty reference means what NGUI makes of it, not a blank placeholder.
	[System.NonSerialized] public Transform radioButtonRoot;

	/// <summary>
	/// Whether a group may be left with none checked.
	/// </summary>
	public bool optionCanBeNone = false;

	/// <summary>
	/// Gets functionName with the new state when the state changes.
	/// </summary>
	// Not serialized here: with no scene data, an empty reference means what NGUI makes of it, not a blank placeholder.
	[System.NonSerialized] public GameObject eventReceiver;
	public string functionName = "OnActivate";

	bool mChecked = true;
	bool mStarted;

	public bool isChecked
	{
		get { return mStarted ? mChecked : startsChecked; }
		set
		{
			// In a group a checked box is unchecked only by checking another (unless optionCanBeNone).
			if (radioButtonRoot == null || value || optionCanBeNone || !mStarted) Set(value);
		}
	}

	protected virtual void Start()
	{
		mChecked = startsChecked;
		mStarted = true;
	}

	protected virtual void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}

	void Set(bool state)
	{
		if (!mStarted)
		{
			startsChecked = state;
			mChecked = state;
			return;
		}
		if (mChecked == state) return;

		if (radioButtonRoot != null && state)
		{
			UICheckbox[] group = radioButtonRoot.GetComponentsInChildren<UICheckbox>(true);
			for (int i = 0; i < group.Length; ++i)
			{
				UICheckbox cb = group[i];
				if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Set(false);
			}
		}

		mChecked = state;

		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
		{
			eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
		}
	}
}
