// Stand-in for Unity's legacy Animation (Animation, AnimationState, AnimationClip, AnimationEvent,
// PlayMode): moves nothing. It keeps its clips by name and each clip's play state; time runs with
// Time.time, a clip plays once and stops at its end, and the clip's events are sent to the
// GameObject as they are passed. The curves of the scenes are not here, so a clip the
// Animation does not hold is a blank placeholder clip of length 0: played, it stops next frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4,
	}

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public sealed class AnimationClip : Object
	{
		readonly List<AnimationEvent> _events = new List<AnimationEvent>();

		public AnimationClip()
		{
		}

		public float length { get; internal set; }

		public void AddEvent(AnimationEvent evt)
		{
			_events.Add(evt);
		}

		internal List<AnimationEvent> events { get { return _events; } }
	}

	public sealed class AnimationState
	{
		readonly Animation _animation;
		readonly AnimationClip _clip;
		readonly string _name;
		bool _enabled;
		float _time;
		float _speed = 1f;
		float _lastTime;

		internal AnimationState(Animation animation, AnimationClip clip, string name)
		{
			_animation = animation;
			_clip = clip;
			_name = name;
		}

		public string name { get { return _name; } }

		public AnimationClip clip { get { return _clip; } }

		public float length { get { return _clip.length; } }

		public bool enabled
		{
			get { Advance(); return _enabled; }
			set { Advance(); _enabled = value; }
		}

		public float time
		{
			get { Advance(); return _time; }
			set { Advance(); _time = value; }
		}

		public float speed
		{
			get { return _speed; }
			set { Advance(); _speed = value; }
		}

		internal void Start()
		{
			_lastTime = Time.time;
			_enabled = true;
			if (_speed >= 0f) {
				_time = 0f;
			}
		}

		internal void Stop()
		{
			_lastTime = Time.time;
			_enabled = false;
			_time = 0f;
		}

		// Moves the time on to Time.time, sends the events passed, and stops a clip that ran out
		// (clips play once).
		internal void Advance()
		{
			float now = Time.time;
			float delta = now - _lastTime;
			_lastTime = now;
			if (!_enabled || delta <= 0f) return;

			float from = _time;
			_time += delta * _speed;
			float len = _clip.length;
			if (_speed >= 0f) {
				if (_time >= len) {
					SendEvents(from, len, true);
					_enabled = false;
					_time = 0f;
				} else {
					SendEvents(from, _time, false);
				}
			} else if (_time <= 0f) {
				_enabled = false;
				_time = 0f;
			}
		}

		void SendEvents(float from, float to, bool includeEnd)
		{
			if (_clip.events.Count == 0) return;
			foreach (AnimationEvent evt in _clip.events.ToArray()) {
				if (evt.time >= from && (evt.time < to || (includeEnd && evt.time <= to))) {
					_animation.SendAnimationEvent(evt);
				}
			}
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		static readonly List<Animation> _animations = new List<Animation>();

		readonly List<AnimationState> _states = new List<AnimationState>();
		AnimationClip _clip;

		public Animation()
		{
			_animations.Add(this);
		}

		// The default clip; a placeholder Animation gets a blank one named after its GameObject.
		public AnimationClip clip
		{
			get
			{
				if (_clip == null) {
					_clip = new AnimationClip();
					_clip.name = gameObject != null ? gameObject.name : string.Empty;
				}
				return _clip;
			}
			set { _clip = value; }
		}

		public AnimationState this[string name]
		{
			get { return GetState(name); }
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in _states) {
					if (state.enabled) return true;
				}
				return false;
			}
		}

		public bool Play()
		{
			return Play(clip.name);
		}

		// Plays the clip from its start and stops the others.
		public bool Play(string animation)
		{
			AnimationState state = GetState(animation);
			foreach (AnimationState other in _states) {
				if (other != state) other.Stop();
			}
			state.Start();
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState state in _states) {
				state.Stop();
			}
		}

		public void Stop(string name)
		{
			AnimationState state = FindState(name);
			if (state != null) state.Stop();
		}

		public IEnumerator GetEnumerator()
		{
			return _states.ToArray().GetEnumerator();
		}

		/// <summary>
		/// For the frame loop, once a frame: moves every active Animation on, so clip events are sent
		/// even when no script looks at the clip.
		/// </summary>
		internal static void AdvanceAll()
		{
			_animations.RemoveAll(a => a == null);
			foreach (Animation a in _animations.ToArray()) {
				if (a == null || !a.enabled || a.gameObject == null || !a.gameObject.activeInHierarchy) continue;
				foreach (AnimationState state in a._states.ToArray()) {
					state.Advance();
				}
			}
		}

		/// <summary>
		/// For the frame loop: whether an active Animation still plays a clip (its end is still to come).
		/// </summary>
		internal static bool anyPlaying
		{
			get
			{
				_animations.RemoveAll(a => a == null);
				foreach (Animation a in _animations) {
					if (a.enabled && a.gameObject != null && a.gameObject.activeInHierarchy && a.isPlaying) return true;
				}
				return false;
			}
		}

		internal static void ResetStatics()
		{
			_animations.Clear();
		}

		internal void SendAnimationEvent(AnimationEvent evt)
		{
			if (string.IsNullOrEmpty(evt.functionName) || gameObject == null) return;
			gameObject.SendMessage(evt.functionName, SendMessageOptions.DontRequireReceiver);
		}

		AnimationState FindState(string name)
		{
			foreach (AnimationState state in _states) {
				if (state.name == name) return state;
			}
			return null;
		}

		AnimationState GetState(string name)
		{
			if (name == null) name = string.Empty;
			AnimationState state = FindState(name);
			if (state == null) {
				AnimationClip c = _clip != null && _clip.name == name ? _clip : null;
				if (c == null) {
					c = new AnimationClip();
					c.name = name;
				}
				state = new AnimationState(this, c, name);
				_states.Add(state);
			}
			return state;
		}
	}
}
