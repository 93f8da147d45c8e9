/*
 * Runs queued coroutines one at a time on this component. Begin moves the state out of None and
 * starts the runner, and Chain appends only while the state is Begin or Chain. The runner waits
 * one frame, so coroutines chained in the same frame as Begin are queued before draining starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CommonMethodChain : MonoBehaviour {
	// Public Members
	public bool isRunning { get; private set; }

	// Private Members
	private CommonMethodChainState _state;
	private Queue<CommonMethodChainCoroutine> _methodQueue = new Queue<CommonMethodChainCoroutine>();
	// ------------------------------------------------------------------

	public CommonMethodChain Begin()
	{
		if (_state != CommonMethodChainState.None)
			return null;

		_state = CommonMethodChainState.Begin;
		StartCoroutine(CoRun());

		return this;
	}

	public CommonMethodChain Chain(CommonMethodChainCoroutine process)
	{
		if (_state == CommonMethodChainState.Begin || _state == CommonMethodChainState.Chain)
		{
			_state = CommonMethodChainState.Chain;
			_methodQueue.Enqueue(process);
			return this;
		}

		return null;
	}

	public void End()
	{
		_state = CommonMethodChainState.Chain;
	}

	IEnumerator CoRun()
	{
		yield return 0;

		while (_methodQueue.Count > 0)
		{
			var proces = _methodQueue.Dequeue();
			yield return StartCoroutine(proces(null));
		}

		// Resetting to None lets Begin start a new chain.
		_state = CommonMethodChainState.None;
	}

}
