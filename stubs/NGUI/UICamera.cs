// Stand-in for NGUI 2.x's UICamera: knows the UI cameras and the last hit. There is no screen; the
// console Player taps an object through SimulateClick, which sends what NGUI's UICamera sends for a
// tap, drags a finger over the screen through SimulateTouch (ray-cast from the UI cameras), and types
// through SimulateType.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static readonly List<UICamera> _list = new List<UICamera>();

	/// <summary>
	/// What the last touch hit.
	/// </summary>
	public static RaycastHit lastHit;

	/// <summary>
	/// Where the last touch was, in screen pixels.
	/// </summary>
	public static Vector2 lastTouchPosition;

	/// <summary>
	/// The camera that sees the touch being sent (none between touches).
	/// </summary>
	public static Camera currentCamera;

	static GameObject _pressed;

	/// <summary>
	/// The camera of the first UI camera, else the main camera.
	/// </summary>
	public static Camera mainCamera
	{
		get
		{
			for (int i = 0; i < _list.Count; ++i)
			{
				if (_list[i] != null)
				{
					Camera cam = _list[i].GetComponent<Camera>();
					if (cam != null) return cam;
				}
			}
			return Camera.mainCamera;
		}
	}

	void Awake()
	{
		if (!_list.Contains(this)) _list.Add(this);
	}

	void OnDestroy()
	{
		_list.Remove(this);
	}

	/// <summary>
	/// Not NGUI API: the console Player's tap on go. As NGUI's UICamera does for a tap, sends go
	/// OnPress(true), OnPress(false) and OnClick. A tap cannot reach go when it is inactive, when its
	/// collider is switched off (a disabled button), or when every UI camera is switched off (input
	/// blocked); then nothing is sent and the answer is false.
	/// </summary>
	public static bool SimulateClick(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		bool anyCamera = false, anyEnabled = false;
		for (int i = 0; i < _list.Count; ++i)
		{
			if (_list[i] == null) continue;
			anyCamera = true;
			if (_list[i].enabled && _list[i].gameObject.activeInHierarchy) anyEnabled = true;
		}
		if (anyCamera && !anyEnabled) return false;
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled) return false;

		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		if (go == null || !go.activeInHierarchy) return true;
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		if (go == null || !go.activeInHierarchy) return true;
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return true;
	}

	/// <summary>
	/// Not NGUI API: the console Player's finger at a screen point, put down (pressed true), moved (null)
	/// or lifted (false). As NGUI's UICamera does, each ray-casts from the UI cameras that are on
	/// (lastHit); the press goes to the object hit (OnPress(true)), which gets OnDrag with each move, in
	/// pixels, and OnPress(false) on the lift.
	/// </summary>
	public static void SimulateTouch(Vector2 position, bool? pressed)
	{
		Vector2 delta = position - lastTouchPosition;
		lastTouchPosition = position;
		GameObject hit = null;
		for (int i = 0; i < _list.Count && hit == null; ++i)
		{
			if (_list[i] == null || !_list[i].enabled || !_list[i].gameObject.activeInHierarchy) continue;
			currentCamera = _list[i].GetComponent<Camera>();
			if (currentCamera != null && Physics.Raycast(currentCamera.ScreenPointToRay(position), out lastHit)) hit = lastHit.collider.gameObject;
		}
		if (pressed == true) _pressed = hit;
		if (_pressed != null)
		{
			if (pressed == null) _pressed.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
			else _pressed.SendMessage("OnPress", pressed.Value, SendMessageOptions.DontRequireReceiver);
		}
		if (pressed == false) _pressed = null;
		currentCamera = null;
	}

	/// <summary>
	/// Not NGUI API: the console Player's typing into go's UIInput. The text is cleared, the characters
	/// go in as typed (through the validator and maxChars), then it is submitted as on Enter. False when
	/// go is inactive or has no UIInput.
	/// </summary>
	public static bool SimulateType(GameObject go, string text)
	{
		if (go == null || !go.activeInHierarchy) return false;
		UIInput input = go.GetComponent<UIInput>();
		if (input == null) return false;
		input.text = "";
		input.Append(text ?? "");
		input.Submit();
		return true;
	}
}
