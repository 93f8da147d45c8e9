// Not Unity API: the handle by which the Player (and tests) drive the engine stand-in. It plays the Unity
// player's frame loop: one call of Frame() is one frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class UnityHost
	{
		sealed class LevelLoad
		{
			internal string name;
			internal bool additive;
			internal AsyncOperation operation;
		}

		static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> _awakeQueue = new List<MonoBehaviour>();
		static readonly List<LevelLoad> _levelLoads = new List<LevelLoad>();
		static bool _isBuildingLevel;

		/// Builds the named level (Application.LoadLevel*); returns false if it does not know the level.
		public static Func<string, bool> levelBuilder;

		/// The folder used for persistentDataPath and PlayerPrefs instead of ~/.unity-player/persistent.
		public static string dataPath;

		/// Set by Application.Quit.
		public static bool quitRequested;

		/// True while a level is built: added components get placeholders, and Awake/OnEnable wait until it is set back to false.
		public static bool isBuildingLevel
		{
			get { return _isBuildingLevel; }
			set
			{
				if (_isBuildingLevel == value) {
					return;
				}
				_isBuildingLevel = value;
				if (!value) {
					MonoBehaviour[] queued = _awakeQueue.ToArray();
					_awakeQueue.Clear();
					foreach (MonoBehaviour mb in queued) {
						mb._awakeQueued = false;
						if (!mb._destroyed) {
							mb.SyncState();
						}
					}
				}
			}
		}

		/// True when nothing is pending: no coroutine, no request in flight, no Invoke, no level load, no clip playing.
		/// The clips are looked at first: a clip that ends there sends its events, which may start a coroutine.
		public static bool isIdle
		{
			get { return !Animation.anyPlaying && !Coroutine.anyRunning && !WWW.anyInFlight && !Invoker.pending && _levelLoads.Count == 0; }
		}

		/// The scene's root objects, in creation order.
		public static IEnumerable<GameObject> rootObjects
		{
			get
			{
				List<GameObject> roots = new List<GameObject>();
				foreach (GameObject go in GameObject.sceneObjects) {
					if (!go._destroyed && go.transform._parent == null) {
						roots.Add(go);
					}
				}
				return roots;
			}
		}

		/// One frame: requests in flight complete, time advances, queued level loads run, then Start, the given
		/// input (as a script's Update takes it: what it makes starts next frame), Update, coroutines, Invokes,
		/// the due destroys (after the Update loop), LateUpdate, OnGUI, end-of-frame coroutines and the
		/// destroys asked for since.
		public static void Frame(Action input = null)
		{
			WWW.CompleteInFlight();
			Time.Advance();
			RunLevelLoads();
			foreach (MonoBehaviour mb in _behaviours.ToArray()) {
				if (!mb._destroyed && mb._enableCalled && !mb._started) {
					mb.RunStart();
				}
			}
			if (input != null) {
				input();
			}
			foreach (MonoBehaviour mb in _behaviours.ToArray()) {
				if (!mb._destroyed && mb._enableCalled && mb._started) {
					SafeInvoke(mb.methods.update, mb, null);
				}
			}
			Coroutine.RunFrame();
			Invoker.Run();
			Object.RunPendingDestroys();
			foreach (MonoBehaviour mb in _behaviours.ToArray()) {
				if (!mb._destroyed && mb._enableCalled && mb._started) {
					SafeInvoke(mb.methods.lateUpdate, mb, null);
				}
			}
			// OnGUI once a frame (the frame's events: a held mouse button is Event.current's mouse event).
			foreach (MonoBehaviour mb in _behaviours.ToArray()) {
				if (!mb._destroyed && mb._enableCalled && mb._started) {
					SafeInvoke(mb.methods.onGUI, mb, null);
				}
			}
			Coroutine.RunEndOfFrame();
			Object.RunPendingDestroys();
			_behaviours.RemoveAll(mb => mb._destroyed);
		}

		/// Destroys everything and clears the engine's state (time back to 0); levelBuilder and dataPath stay.
		public static void Reset()
		{
			foreach (GameObject go in rootObjects) {
				go.DestroyNow();
			}
			_behaviours.Clear();
			_awakeQueue.Clear();
			_levelLoads.Clear();
			_isBuildingLevel = false;
			quitRequested = false;
			GameObject.ResetStatics();
			Object.ResetStatics();
			Coroutine.ResetStatics();
			Invoker.ResetStatics();
			WWW.ResetStatics();
			Time.ResetStatics();
			Application.ResetStatics();
			PlayerPrefs.ResetStatics();
			Resources.ResetStatics();
		}

		internal static void Register(MonoBehaviour mb)
		{
			_behaviours.Add(mb);
		}

		/// As in Unity, a script takes its place in the update order when it is enabled: one enabled again (a pooled
		/// object taken back into play) updates after the scripts already running.
		internal static void Enlist(MonoBehaviour mb)
		{
			_behaviours.Remove(mb);
			_behaviours.Add(mb);
		}

		internal static void QueueAwake(MonoBehaviour mb)
		{
			_awakeQueue.Add(mb);
		}

		internal static bool levelLoadPending { get { return _levelLoads.Count > 0; } }

		internal static AsyncOperation QueueLevel(string name, bool additive)
		{
			LevelLoad load = new LevelLoad { name = name, additive = additive, operation = new AsyncOperation() };
			_levelLoads.Add(load);
			return load.operation;
		}

		static void RunLevelLoads()
		{
			// Only the loads asked for before this frame; one asked for while building waits for the next frame.
			LevelLoad[] loads = _levelLoads.ToArray();
			_levelLoads.Clear();
			foreach (LevelLoad load in loads) {
				if (!load.additive) {
					foreach (GameObject go in rootObjects) {
						if (!go._dontDestroyOnLoad) {
							go.DestroyNow();
						}
					}
				}
				bool known = false;
				isBuildingLevel = true;
				try {
					known = levelBuilder != null && levelBuilder(load.name);
				} catch (Exception ex) {
					Debug.LogException(ex);
					known = true;
				} finally {
					isBuildingLevel = false;
				}
				if (!known) {
					Debug.LogError("Level '" + load.name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				}
				load.operation._isDone = true;
			}
		}

		/// Calls a script method; an exception is logged and does not stop the frame.
		internal static object SafeInvoke(MethodInfo method, object target, object[] args)
		{
			if (method == null) {
				return null;
			}
			try {
				return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			} catch (Exception ex) {
				Debug.LogException(ex);
				return null;
			}
		}
	}
}
