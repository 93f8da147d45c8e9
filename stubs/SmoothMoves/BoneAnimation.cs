// Stand-in for SmoothMoves' BoneAnimation: plays clips by name, keeps the mesh colour and raises user
// triggers; draws nothing. No clip data exists here, so every clip is blank. The units' art sets its
// stance clips (Idle, Walk) to loop: such a clip plays until another clip is played or it is stopped,
// and raises no trigger; a clip queued behind it starts when its pass (one Update here) ends. Any other
// clip plays once: until the component's next Update, then ends, and as it ends raises one user trigger
// named after the clip (the trigger frame the missing animation would hold), so callers waiting on a
// clip's trigger go on.
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
	public delegate void UserTriggerDelegate(UserTriggerEvent triggerEvent);

	public class BoneAnimation : MonoBehaviour
	{
		// The name of the default clip, which Play() with no name plays; blank data names none.
		private const string DefaultClipName = "";

		// The clips that the units' art loops.
		private static readonly HashSet<string> LoopClipNames = new HashSet<string> { "Idle", "Walk" };

		public BoneAnimationData animationData;
		public bool playAutomatically = true;
		public bool updateColors;
		public Color mMeshColor = Color.white;

		private UserTriggerDelegate _userTriggerDelegate;
		private string _clipName;
		private bool _isPlaying;
		private bool _hasPlayed;
		private readonly Queue<string> _queue = new Queue<string>();

		public bool isPlaying
		{
			get { return _isPlaying; }
		}

		void Start()
		{
			// The default clip starts by itself unless something was played already.
			if (playAutomatically && !_hasPlayed)
			{
				Play();
			}
		}

		void Update()
		{
			if (_isPlaying && LoopClipNames.Contains(_clipName))
			{
				// A looping clip goes on; only a clip queued behind it ends its pass.
				if (_queue.Count > 0)
				{
					_isPlaying = false;
				}
			}
			else if (_isPlaying)
			{
				// A blank clip has no frames: it ends on its first update.
				string name = _clipName;
				_isPlaying = false;
				RaiseUserTrigger(name);
			}
			if (!_isPlaying && _queue.Count > 0)
			{
				StartClip(_queue.Dequeue());
			}
		}

		public void Play()
		{
			Play(DefaultClipName);
		}

		public void Play(string clipName)
		{
			_queue.Clear();
			StartClip(clipName);
		}

		public void Play(string clipName, PlayMode mode)
		{
			// Clips play on one layer here, so every mode stops the clip before.
			Play(clipName);
		}

		public void CrossFade(string clipName)
		{
			// Nothing is drawn, so a cross-fade is a plain change of clip.
			Play(clipName);
		}

		public void PlayQueued(string clipName)
		{
			if (_isPlaying)
			{
				_queue.Enqueue(clipName);
			}
			else
			{
				StartClip(clipName);
			}
		}

		public void Stop()
		{
			_queue.Clear();
			_isPlaying = false;
		}

		public void Stop(string clipName)
		{
			if (_isPlaying && _clipName == clipName)
			{
				_isPlaying = false;
			}
		}

		public bool IsPlaying(string clipName)
		{
			return _isPlaying && _clipName == clipName;
		}

		public bool AnimationClipExists(string clipName)
		{
			// The blank data holds no clips.
			return false;
		}

		public void SetMeshColor(Color color)
		{
			mMeshColor = color;
		}

		public void RegisterUserTriggerDelegate(UserTriggerDelegate triggerDelegate)
		{
			_userTriggerDelegate += triggerDelegate;
		}

		private void StartClip(string clipName)
		{
			_clipName = clipName ?? DefaultClipName;
			_isPlaying = true;
			_hasPlayed = true;
		}

		private void RaiseUserTrigger(string clipName)
		{
			if (_userTriggerDelegate != null)
			{
				_userTriggerDelegate(new UserTriggerEvent(this, clipName));
			}
		}
	}
}
