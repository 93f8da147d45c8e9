// Stand-in for Unity's Input and the IMGUI Event: no device. Nothing is pressed unless the Player
// presses the mouse button through SetMouseButton (a tap); Down and Up are true in the frame of
// the change only.
namespace UnityEngine
{
	public sealed class Input
	{
		static bool[] _pressed = new bool[3];
		static int[] _changedFrame = { -1, -1, -1 };
		static Vector3 _mousePosition;
		static bool _multiTouchEnabled = true;

		public static bool multiTouchEnabled
		{
			get { return _multiTouchEnabled; }
			set { _multiTouchEnabled = value; }
		}

		public static Vector3 mousePosition { get { return _mousePosition; } }

		public static string inputString { get { return string.Empty; } }

		public static bool GetMouseButton(int button)
		{
			return IsValid(button) && _pressed[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return IsValid(button) && _pressed[button] && _changedFrame[button] == Time.frameCount;
		}

		/// <summary>
		/// For the Player, between frames: presses or releases a mouse button at a screen position,
		/// from the next frame on (the frame that sees the change).
		/// </summary>
		public static void SetMouseButton(int button, bool pressed, Vector3 position)
		{
			_mousePosition = position;
			if (!IsValid(button) || _pressed[button] == pressed) return;
			_pressed[button] = pressed;
			_changedFrame[button] = Time.frameCount + 1;
		}

		internal static void ResetStatics()
		{
			for (int i = 0; i < _pressed.Length; i++) {
				_pressed[i] = false;
				_changedFrame[i] = -1;
			}
			_mousePosition = Vector3.zero;
			_multiTouchEnabled = true;
		}

		static bool IsValid(int button)
		{
			return button >= 0 && button < _pressed.Length;
		}
	}

	public sealed class Event
	{
		static readonly Event _current = new Event();

		public static Event current { get { return _current; } }

		// A mouse event is under way while any button is held.
		public bool isMouse { get { return Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2); } }
	}
}
