// Stand-in for Unity's audio (AudioClip, AudioSource): plays no sound. A source keeps its settings
// and whether it is playing: a clip plays for its length in Time.time (a blank clip is 0 long, so
// it stops next frame); a looped clip plays until stopped.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public AudioClip()
		{
		}

		public float length { get; internal set; }

		// Every clip is loaded at once.
		public bool isReadyToPlay { get { return true; } }
	}

	public sealed class AudioSource : Behaviour
	{
		AudioClip _clip;
		float _volume = 1f;
		bool _loop;
		bool _playing;
		float _startTime;
		int _startFrame = -1;

		public AudioClip clip
		{
			get { return _clip; }
			set { _clip = value; }
		}

		public float volume
		{
			get { return _volume; }
			set { _volume = Mathf.Clamp01(value); }
		}

		public bool loop
		{
			get { return _loop; }
			set { _loop = value; }
		}

		// Playing position in seconds.
		public float time
		{
			get { return isPlaying ? Time.time - _startTime : 0f; }
			set { _startTime = Time.time - value; }
		}

		public bool isPlaying
		{
			get
			{
				if (!_playing || _clip == null) return false;
				if (_loop || Time.frameCount == _startFrame) return true;
				if (Time.time - _startTime < _clip.length) return true;
				_playing = false;
				return false;
			}
		}

		public void Play()
		{
			_playing = true;
			_startTime = Time.time;
			_startFrame = Time.frameCount;
		}

		public void Stop()
		{
			_playing = false;
		}

		// A one-shot sound does not change the source's own clip or state.
		public void PlayOneShot(AudioClip clip)
		{
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
		}
	}
}
