// Stand-in for Unity's coroutines: Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame and
// AsyncOperation, and the scheduler that resumes them each frame (null or any other value: next frame;
// WaitForSeconds: game time; a Coroutine: when it ends; WWW/AsyncOperation: when done). Plain.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;

		public WaitForSeconds(float seconds)
		{
			_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool _isDone;

		public bool isDone { get { return _isDone; } }
		public float progress { get { return _isDone ? 1f : 0f; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		static readonly List<Coroutine> _running = new List<Coroutine>();

		internal readonly MonoBehaviour _owner;
		internal readonly IEnumerator _routine;
		internal readonly string _name;
		internal bool _done;
		bool _stopped;
		object _wait;
		int _yieldFrame;
		float _waitUntil;
		readonly List<Coroutine> _waiters = new List<Coroutine>();

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			_owner = owner;
			_routine = routine;
			_name = name;
		}

		/// True while any coroutine can still resume.
		internal static bool anyRunning
		{
			get
			{
				foreach (Coroutine co in _running) {
					if (!co._done) {
						return true;
					}
				}
				return false;
			}
		}

		internal static void Begin(Coroutine co)
		{
			_running.Add(co);
			Step(co);
		}

		/// Stopped: ends without resuming the coroutines that wait on it; those can never resume (as in Unity) and are dropped.
		internal void Stop()
		{
			if (_done) {
				return;
			}
			_done = true;
			_stopped = true;
			_owner._coroutines.Remove(this);
			foreach (Coroutine w in _waiters.ToArray()) {
				if (!w._done && w._wait == this) {
					w.Stop();
				}
			}
			_waiters.Clear();
		}

		void Finish()
		{
			_done = true;
			_owner._coroutines.Remove(this);
			Coroutine[] waiters = _waiters.ToArray();
			_waiters.Clear();
			foreach (Coroutine w in waiters) {
				if (!w._done && w._wait == this) {
					Step(w);
				}
			}
		}

		static void Step(Coroutine co)
		{
			if (co._done) {
				return;
			}
			if (co._owner._destroyed || co._owner._gameObject == null || !co._owner._gameObject.activeInHierarchy) {
				co.Stop();
				return;
			}
			bool moved;
			try {
				moved = co._routine.MoveNext();
			} catch (Exception ex) {
				Debug.LogException(ex);
				moved = false;
			}
			if (co._done) {
				return;
			}
			if (!moved) {
				co.Finish();
				return;
			}
			object y = co._routine.Current;
			co._wait = y;
			co._yieldFrame = Time.frameCount;
			WaitForSeconds w = y as WaitForSeconds;
			if (w != null) {
				co._waitUntil = Time.time + w._seconds;
			}
			Coroutine child = y as Coroutine;
			if (child != null) {
				if (child._stopped) {
					co.Stop();
				} else if (!child._done) {
					child._waiters.Add(co);
				}
			}
		}

		bool ready
		{
			get
			{
				if (Time.frameCount <= _yieldFrame) {
					return false;
				}
				object y = _wait;
				if (y == null) {
					return true;
				}
				WaitForSeconds w = y as WaitForSeconds;
				if (w != null) {
					return Time.time >= _waitUntil - Time.epsilon;
				}
				Coroutine child = y as Coroutine;
				if (child != null) {
					return child._done;
				}
				WWW www = y as WWW;
				if (www != null) {
					return www.isDone;
				}
				AsyncOperation op = y as AsyncOperation;
				if (op != null) {
					return op.isDone;
				}
				if (y is WaitForEndOfFrame) {
					return false;
				}
				return true;
			}
		}

		/// The coroutine phase of a frame (after Update).
		internal static void RunFrame()
		{
			foreach (Coroutine co in _running.ToArray()) {
				if (!co._done && co.ready) {
					Step(co);
				}
			}
			_running.RemoveAll(c => c._done);
		}

		/// The end of a frame: resumes the ones waiting for WaitForEndOfFrame.
		internal static void RunEndOfFrame()
		{
			List<Coroutine> waiting = _running.FindAll(c => !c._done && c._wait is WaitForEndOfFrame);
			foreach (Coroutine co in waiting) {
				Step(co);
			}
		}

		internal static void ResetStatics()
		{
			_running.Clear();
		}
	}
}
