// Stand-in for Unity's Screen: a phone held landscape, 960 x 640 pixels (the size the game's
// fixed-aspect cameras are made for). The sleep setting is kept.
namespace UnityEngine
{
	public sealed class Screen
	{
		static int _sleepTimeout = -2;	// SleepTimeout.SystemSetting

		public static int width { get { return 960; } }
		public static int height { get { return 640; } }

		public static int sleepTimeout
		{
			get { return _sleepTimeout; }
			set { _sleepTimeout = value; }
		}

		internal static void ResetStatics()
		{
			_sleepTimeout = -2;
		}
	}
}
