// Stand-in for the iTween tweening plug-in: the calls the game makes (Hash, MoveBy, MoveTo, MoveFrom,
// ScaleTo, ScaleFrom, ShakePosition, ShakeRotation, Stop). As the plug-in does, each call adds an
// iTween component to the target that changes the transform over time in the engine's frame loop,
// sends the "oncomplete" message when it ends, and then removes itself. Draws nothing.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	// The plug-in's defaults: one second, ease-out-expo.
	const float DefaultTime = 1.0f;
	const string DefaultEase = "easeOutExpo";

	enum Kind { MoveTo, MoveBy, ScaleTo, ShakePosition, ShakeRotation }

	Kind _kind;
	string _type;			// "move", "scale" or "shake": what Stop(target, type) matches
	string _name;			// the "name" argument, also matched by Stop
	float _time;
	float _elapsed;
	string _ease;
	bool _isLocal;
	Vector3 _from;
	Vector3 _to;			// MoveTo/ScaleTo: end value; MoveBy: the amount; shakes: the amplitude
	Vector3 _moved;			// MoveBy: the part of the amount applied so far
	Vector3 _shakeBase;
	string _onComplete;
	GameObject _onCompleteTarget;
	object _onCompleteParams;
	bool _running;

	/// Builds the argument table from name/value pairs.
	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable();
		if (args.Length % 2 != 0) {
			Debug.LogError("iTween.Hash: odd number of arguments");
			return table;
		}
		for (int i = 0; i < args.Length; i += 2) {
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	/// Moves by the amounts "x", "y", "z" along the object's own axes.
	public static void MoveBy(GameObject target, Hashtable args)
	{
		var t = Add(target, Kind.MoveBy, "move", args);
		if (t == null) return;
		t._to = new Vector3(GetFloat(args, "x", 0f), GetFloat(args, "y", 0f), GetFloat(args, "z", 0f));
	}

	/// Moves to a world position.
	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		var t = Add(target, Kind.MoveTo, "move", Hash("time", time));
		if (t == null) return;
		t._to = position;
	}

	/// Puts the object at a world position at once and moves it back to where it was.
	public static void MoveFrom(GameObject target, Vector3 position, float time)
	{
		var t = Add(target, Kind.MoveTo, "move", Hash("time", time));
		if (t == null) return;
		t._to = target.transform.position;
		target.transform.position = position;
	}

	/// Scales to a local scale.
	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		var t = Add(target, Kind.ScaleTo, "scale", Hash("time", time));
		if (t == null) return;
		t._to = scale;
	}

	/// Sets the local scale at once and scales back to the current one.
	public static void ScaleFrom(GameObject target, Vector3 scale, float time)
	{
		var t = Add(target, Kind.ScaleTo, "scale", Hash("time", time));
		if (t == null) return;
		t._to = target.transform.localScale;
		target.transform.localScale = scale;
	}

	/// Shakes the position by up to "x", "y", "z", less and less over "time", then puts it back.
	public static void ShakePosition(GameObject target, Hashtable args)
	{
		var t = Add(target, Kind.ShakePosition, "shake", args);
		if (t == null) return;
		t._to = new Vector3(GetFloat(args, "x", 0f), GetFloat(args, "y", 0f), GetFloat(args, "z", 0f));
	}

	/// Shakes the rotation by up to "x", "y", "z" degrees, less and less over "time", then puts it back.
	public static void ShakeRotation(GameObject target, Hashtable args)
	{
		var t = Add(target, Kind.ShakeRotation, "shake", args);
		if (t == null) return;
		t._to = new Vector3(GetFloat(args, "x", 0f), GetFloat(args, "y", 0f), GetFloat(args, "z", 0f));
	}

	/// Stops the target's tweens of that type ("move", "scale", "shake") or that name. A stopped
	/// tween stays where it is and sends no oncomplete.
	public static void Stop(GameObject target, string type)
	{
		if (target == null) return;
		foreach (var t in target.GetComponents<iTween>()) {
			if (t == null || !t._running) continue;
			if (string.Equals(t._type, type, System.StringComparison.OrdinalIgnoreCase) || (t._name != null && t._name == type)) {
				t._running = false;
				Destroy(t);
			}
		}
	}

	static iTween Add(GameObject target, Kind kind, string type, Hashtable args)
	{
		// A missing target (GameObject.Find found nothing) is skipped rather than thrown on.
		if (target == null) {
			Debug.LogWarning("iTween: no target for " + kind);
			return null;
		}
		var t = target.AddComponent<iTween>();
		t._kind = kind;
		t._type = type;
		t._name = args["name"] as string;
		t._time = GetFloat(args, "time", DefaultTime);
		t._ease = (args["easeType"] ?? args["easetype"]) as string ?? DefaultEase;
		t._isLocal = GetBool(args, "isLocal", false) || GetBool(args, "islocal", false);
		t._onComplete = args["oncomplete"] as string;
		t._onCompleteTarget = (args["oncompletetarget"] as GameObject) ?? target;
		t._onCompleteParams = args["oncompleteparams"];
		t._from = kind == Kind.ScaleTo ? target.transform.localScale
			: kind == Kind.MoveTo ? target.transform.position : Vector3.zero;
		t._shakeBase = kind == Kind.ShakeRotation
			? (t._isLocal ? target.transform.localEulerAngles : target.transform.eulerAngles)
			: (t._isLocal ? target.transform.localPosition : target.transform.position);
		t._running = true;
		return t;
	}

	void Start()
	{
		// MoveFrom/ScaleFrom set the start pose after Add, so the start values are read here.
		if (_kind == Kind.ScaleTo) _from = transform.localScale;
		if (_kind == Kind.MoveTo) _from = transform.position;
	}

	void Update()
	{
		if (!_running) return;
		_elapsed += Time.deltaTime;
		float p = _time <= 0f ? 1f : Mathf.Clamp01(_elapsed / _time);
		Apply(p);
		if (p >= 1f) {
			_running = false;
			if (!string.IsNullOrEmpty(_onComplete) && _onCompleteTarget != null) {
				if (_onCompleteParams != null) {
					_onCompleteTarget.SendMessage(_onComplete, _onCompleteParams, SendMessageOptions.DontRequireReceiver);
				} else {
					_onCompleteTarget.SendMessage(_onComplete, SendMessageOptions.DontRequireReceiver);
				}
			}
			Destroy(this);
		}
	}

	void Apply(float p)
	{
		float e = Ease(_ease, p);
		switch (_kind) {
			case Kind.MoveTo:
				transform.position = Vector3.Lerp(_from, _to, e);
				break;
			case Kind.ScaleTo:
				transform.localScale = Vector3.Lerp(_from, _to, e);
				break;
			case Kind.MoveBy: {
				Vector3 target = _to * e;
				transform.Translate(target - _moved);
				_moved = target;
				break;
			}
			case Kind.ShakePosition: {
				Vector3 offset = p >= 1f ? Vector3.zero : Shake(_to * (1f - p));
				if (_isLocal) transform.localPosition = _shakeBase + offset;
				else transform.position = _shakeBase + offset;
				break;
			}
			case Kind.ShakeRotation: {
				Vector3 offset = p >= 1f ? Vector3.zero : Shake(_to * (1f - p));
				if (_isLocal) transform.localEulerAngles = _shakeBase + offset;
				else transform.eulerAngles = _shakeBase + offset;
				break;
			}
		}
	}

	static Vector3 Shake(Vector3 amount)
	{
		return new Vector3(Random.Range(-amount.x, amount.x), Random.Range(-amount.y, amount.y), Random.Range(-amount.z, amount.z));
	}

	// The two curves the game names (by default or by "easeType"); any other name runs linear.
	static float Ease(string name, float p)
	{
		switch (name) {
			case "easeOutExpo":
				return p >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * p);
			case "easeInOutExpo":
				if (p <= 0f) return 0f;
				if (p >= 1f) return 1f;
				return p < 0.5f ? Mathf.Pow(2f, 20f * p - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * p + 10f)) / 2f;
			default:
				return p;
		}
	}

	static float GetFloat(Hashtable args, string key, float fallback)
	{
		object v = args[key];
		if (v == null) return fallback;
		return System.Convert.ToSingle(v);
	}

	static bool GetBool(Hashtable args, string key, bool fallback)
	{
		object v = args[key];
		return v is bool ? (bool)v : fallback;
	}
}
