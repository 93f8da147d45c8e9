// Stand-in for Unity's Application: the player settings the game sets and reads, the data folders (under the
// user's home, or UnityHost.dataPath), and level loading through the level builder that the host registers
// (UnityHost.levelBuilder); a load happens at the start of the next frame.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static int _targetFrameRate = -1;
		static bool _runInBackground;
		static ThreadPriority _backgroundLoadingPriority = ThreadPriority.BelowNormal;

		public static int targetFrameRate
		{
			get { return _targetFrameRate; }
			set { _targetFrameRate = value; }
		}

		public static bool runInBackground
		{
			get { return _runInBackground; }
			set { _runInBackground = value; }
		}

		public static ThreadPriority backgroundLoadingPriority
		{
			get { return _backgroundLoadingPriority; }
			set { _backgroundLoadingPriority = value; }
		}

		/// UnityHost.dataPath if set, else ~/.unity-player/persistent; created if missing.
		public static string persistentDataPath
		{
			get
			{
				string path = UnityHost.dataPath;
				if (string.IsNullOrEmpty(path)) {
					string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
					if (string.IsNullOrEmpty(home)) {
						home = Path.GetTempPath();
					}
					path = Path.Combine(home, ".unity-player", "persistent");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// The StreamingAssets folder beside the program (the files shipped with the app).
		public static string streamingAssetsPath
		{
			get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
		}

		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		/// From the process's UI culture (Japanese, Chinese, else English).
		public static SystemLanguage systemLanguage
		{
			get
			{
				switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) {
				case "ja": return SystemLanguage.Japanese;
				case "zh": return SystemLanguage.Chinese;
				default: return SystemLanguage.English;
				}
			}
		}

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}

		public static void Quit()
		{
			UnityHost.quitRequested = true;
		}

		public static bool isLoadingLevel
		{
			get { return UnityHost.levelLoadPending; }
		}

		/// Replaces the scene: at the start of the next frame every root object not marked DontDestroyOnLoad is destroyed, then the level is built.
		public static void LoadLevel(string name)
		{
			UnityHost.QueueLevel(name, false);
		}

		/// Adds the level to the scene at the start of the next frame; the operation is done then.
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return UnityHost.QueueLevel(levelName, true);
		}

		internal static void ResetStatics()
		{
			_targetFrameRate = -1;
			_runInBackground = false;
			_backgroundLoadingPriority = ThreadPriority.BelowNormal;
		}
	}

	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4,
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2,
	}

	public enum SystemLanguage
	{
		Chinese = 6,
		English = 10,
		Japanese = 21,
	}
}
