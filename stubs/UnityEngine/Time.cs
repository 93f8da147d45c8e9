// Stand-in for Unity's Time: game time advances by a fixed step each frame (0.02 s, scaled by timeScale),
// without sleeping, so runs are fast and repeat exactly.
namespace UnityEngine
{
	public static class Time
	{
		internal const float step = 0.02f;

		/// Slack for comparing accumulated times (so a wait of 0.1 s is exactly 5 frames).
		internal const float epsilon = 0.0001f;

		static double _time;
		static float _deltaTime;
		static float _timeScale = 1f;
		static int _frameCount;

		public static float time { get { return (float)_time; } }
		public static float deltaTime { get { return _deltaTime; } }
		internal static int frameCount { get { return _frameCount; } }

		public static float timeScale
		{
			get { return _timeScale; }
			set { _timeScale = value < 0f ? 0f : value; }
		}

		/// One frame's step.
		internal static void Advance()
		{
			_frameCount++;
			_deltaTime = step * _timeScale;
			_time += _deltaTime;
		}

		internal static void ResetStatics()
		{
			_time = 0;
			_deltaTime = 0f;
			_timeScale = 1f;
			_frameCount = 0;
		}
	}
}
