// Stand-in for NGUI 2.x's tweens: UITweener (advances each frame in game time while enabled, honours
// delay, method and style, and on the end of a one-shot run switches itself off, then calls onFinished
// and sends callWhenFinished to eventReceiver) and TweenPosition, TweenScale, TweenRotation, TweenColor,
// TweenAlpha, TweenVolume, which apply the value for real. Nothing is drawn.
using System;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		BounceIn,
		BounceOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;

	/// <summary>
	/// Lets a group of tweens on one object be told apart.
	/// </summary>
	public int tweenGroup = 0;

	// Not serialized here: with no scene data, an empty reference means what NGUI makes of it, not a blank placeholder.
	[System.NonSerialized] public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	bool mStarted = false;
	float mStartTime = 0f;
	float mDuration = 0f;
	float mAmountPerDelta = 1f;
	float mFactor = 0f;

	/// <summary>
	/// Progress per second, its sign the direction of play.
	/// </summary>
	float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs((duration > 0f) ? 1f / duration : 1000f) * ((mAmountPerDelta < 0f) ? -1f : 1f);
			}
			return mAmountPerDelta;
		}
	}

	static readonly System.Collections.Generic.HashSet<UITweener> _running = new System.Collections.Generic.HashSet<UITweener>();

	/// <summary>
	/// Not NGUI API: true while a one-shot tween that calls back at its end is still running (the
	/// console Player waits for it, as for a coroutine).
	/// </summary>
	public static bool anyCallbackPending
	{
		get
		{
			_running.RemoveWhere(t => t == null || !t.enabled || !t.gameObject.activeInHierarchy || t.style != Style.Once
				|| (t.onFinished == null && (t.eventReceiver == null || string.IsNullOrEmpty(t.callWhenFinished))));
			return _running.Count > 0;
		}
	}

	void Update()
	{
		_running.Add(this);
		float delta = Time.deltaTime;
		float time = Time.time;

		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime) return;

		mFactor += amountPerDelta * delta;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);

			// Off first, so a callback may play the tween again.
			enabled = false;

			if (onFinished != null) onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			}
		}
		else Sample(mFactor, false);
	}

	/// <summary>
	/// Applies the value at factor (0 to 1) after the easing method.
	/// </summary>
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn:
				val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
				break;
			case Method.EaseOut:
				val = Mathf.Sin(0.5f * Mathf.PI * val);
				break;
			case Method.EaseInOut:
				val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
				break;
			case Method.BounceIn:
				val = 1f - Bounce(1f - val);
				break;
			case Method.BounceOut:
				val = Bounce(val);
				break;
		}
		OnUpdate(val, isFinished);
	}

	/// <summary>
	/// A ball dropped from 1 bouncing three times, landing on 1 at the end.
	/// </summary>
	static float Bounce(float t)
	{
		const float n = 7.5625f, d = 2.75f;
		if (t < 1f / d) return n * t * t;
		if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
		if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
		t -= 2.625f / d;
		return n * t * t + 0.984375f;
	}

	/// <summary>
	/// Applies a factor given from outside (already eased) as this tween's value.
	/// </summary>
	public void CallUpdate(float factor, bool isFinished)
	{
		OnUpdate(factor, isFinished);
	}

	/// <summary>
	/// Plays forward (towards to) or in reverse (towards from), from where the tween is now.
	/// </summary>
	public void Play(bool forward = true)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
	}

	/// <summary>
	/// Back to the start of the current direction (the delay counts again), value applied.
	/// </summary>
	public void Reset()
	{
		mStarted = false;
		mFactor = (mAmountPerDelta < 0f) ? 1f : 0f;
		Sample(mFactor, false);
	}

	abstract protected void OnUpdate(float factor, bool isFinished);

	/// <summary>
	/// The tween of type T on go (added when missing), set to run once forward over duration from now;
	/// its receivers are cleared.
	/// </summary>
	static public T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
		comp.style = Style.Once;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.onFinished = null;
		comp.enabled = true;
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	Transform mTrans;

	public Vector3 position
	{
		get { if (mTrans == null) mTrans = transform; return mTrans.localPosition; }
		set { if (mTrans == null) mTrans = transform; mTrans.localPosition = value; }
	}

	override protected void OnUpdate(float factor, bool isFinished) { position = from * (1f - factor) + to * factor; }

	static public TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
		comp.from = comp.position;
		comp.to = pos;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	Transform mTrans;

	public Vector3 scale
	{
		get { if (mTrans == null) mTrans = transform; return mTrans.localScale; }
		set { if (mTrans == null) mTrans = transform; mTrans.localScale = value; }
	}

	override protected void OnUpdate(float factor, bool isFinished) { scale = from * (1f - factor) + to * factor; }

	static public TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = UITweener.Begin<TweenScale>(go, duration);
		comp.from = comp.scale;
		comp.to = scale;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenRotation : UITweener
{
	/// <summary>
	/// Euler angles, blended component by component.
	/// </summary>
	public Vector3 from;
	public Vector3 to;

	Transform mTrans;

	public Quaternion rotation
	{
		get { if (mTrans == null) mTrans = transform; return mTrans.localRotation; }
		set { if (mTrans == null) mTrans = transform; mTrans.localRotation = value; }
	}

	override protected void OnUpdate(float factor, bool isFinished)
	{
		rotation = Quaternion.Euler(Vector3.Lerp(from, to, factor));
	}

	static public TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation comp = UITweener.Begin<TweenRotation>(go, duration);
		comp.from = comp.rotation.eulerAngles;
		comp.to = rot.eulerAngles;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;
	Color _color = Color.white;

	/// <summary>
	/// Colour of the widget on this object (kept here when there is none).
	/// </summary>
	public Color color
	{
		get
		{
			if (mWidget == null) mWidget = GetComponentInChildren<UIWidget>();
			return (mWidget != null) ? mWidget.color : _color;
		}
		set
		{
			if (mWidget == null) mWidget = GetComponentInChildren<UIWidget>();
			if (mWidget != null) mWidget.color = value;
			_color = value;
		}
	}

	override protected void OnUpdate(float factor, bool isFinished) { color = Color.Lerp(from, to, factor); }
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIWidget mWidget;

	/// <summary>
	/// Alpha of the widget on this object, else of the first one under it.
	/// </summary>
	public float alpha
	{
		get
		{
			UIWidget w = widget;
			return (w != null) ? w.alpha : 1f;
		}
		set
		{
			UIWidget w = widget;
			if (w != null) w.alpha = value;
		}
	}

	UIWidget widget
	{
		get
		{
			if (mWidget == null)
			{
				mWidget = GetComponent<UIWidget>();
				if (mWidget == null) mWidget = GetComponentInChildren<UIWidget>();
			}
			return mWidget;
		}
	}

	override protected void OnUpdate(float factor, bool isFinished) { alpha = Mathf.Lerp(from, to, factor); }

	static public TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenVolume : UITweener
{
	public float from = 0f;
	public float to = 1f;

	AudioSource mSource;

	AudioSource audioSource
	{
		get
		{
			if (mSource == null)
			{
				mSource = GetComponent<AudioSource>();
				if (mSource == null) mSource = GetComponentInChildren<AudioSource>();
			}
			return mSource;
		}
	}

	/// <summary>
	/// Volume of the AudioSource on this object.
	/// </summary>
	public float volume
	{
		get { AudioSource src = audioSource; return (src != null) ? src.volume : 0f; }
		set { AudioSource src = audioSource; if (src != null) src.volume = value; }
	}

	override protected void OnUpdate(float factor, bool isFinished) { volume = from * (1f - factor) + to * factor; }

	static public TweenVolume Begin(GameObject go, float duration, float targetVolume)
	{
		TweenVolume comp = UITweener.Begin<TweenVolume>(go, duration);
		comp.from = comp.volume;
		comp.to = targetVolume;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
