/*
 * Runs one scenario actor through the states its subclasses share. InitializeScenario calls
 * OnInitializeScenario, which must end with FinishScenarioInitialize to reach Waiting.
 * PlayScenario picks this actor's acts from a 1-based step by relativeId and passes them one at a
 * time to OnPlayScenario, while StepScenario forwards skip requests to OnStepScenario. Subclasses
 * report each finished act through FinishScenarioAct. The manager is told of each transition by
 * method name through Unity's SendMessage.
 */
using UnityEngine;
using System;

public abstract class TDScenarioActor_Basis<T> :
	MonoBehaviour,
	IDisposable,
	TDScenarioIActor
	where T : class, TDScenarioElement.IAct
{
	public enum SteppingMode
	{
		None,
		Act,
		Step
	}

	/// <summary>
	/// Snapshot of the current step, this actor's acts in it and the act being played; a new one is
	/// built on every advance instead of being changed.
	/// </summary>
	protected class PlayData
	{
		public TDScenarioElement.Section_Step step
		{
			get;
			private set;
		}
		
		public T[] acts
		{
			get;
			private set;
		}

		public T act
		{
			get;
			private set;
		}

		public PlayData (TDScenarioElement.Section_Step step, T[] acts, T act)
		{
			this.step = step;
			this.acts = acts;
			this.act = act;
		}
	}

	public TDScenarioPlayer scenarioPlayer
	{
		get;
		private set;
	}

	public TDScenarioResource scenarioResouce
	{
		get
		{
			return scenarioPlayer.scenarioResouce;
		}
	}

	public TDScenarioManager scenarioManager
	{
		get
		{
			return scenarioPlayer.scenarioManager;
		}
	}

	public TDScenarioParam scenarioParam
	{
		get
		{
			return scenarioPlayer.scenarioParam;
		}
	}

	PlayData _currentPlayData = null;
	protected PlayData currentPlayData
	{
		get
		{
			return _currentPlayData;
		}
	}

	/// <summary>
	/// Position of the playing act in currentPlayData.acts; it is set to acts.Length once the list
	/// runs out.
	/// </summary>
	int _currentActIndex = 0;

	public string relativeId
	{
		get;
		protected set;
	}

	public bool isAutoFinishBlankAct
	{
		get;
		protected set;
	}

	public bool isAutoStepNextAct
	{
		get;
		protected set;
	}

	public ActorState actorState
	{
		get;
		private set;
	}

	public SteppingMode steppingMode
	{
		get;
		protected set;
	}

	public bool isPlaying
	{
		get
		{
			return (actorState & ActorState.Playing) != 0;
		}
	}

	public bool isStepping
	{
		get
		{
			return (actorState & ActorState.Stepping) != 0;
		}
		private set
		{
			SumActorState (ActorState.Stepping, value);
		}
	}

	public bool isWaiting
	{
		get
		{
			return (actorState & ActorState.Waiting) != 0;
		}
		private set
		{
			SumActorState (ActorState.Waiting, value);
		}
	}

	/// <summary>
	/// ActorState is treated as bit flags, so Stepping and Waiting can be added on top of Playing.
	/// </summary>
	private void SumActorState (ActorState state, bool value)
	{
		if (value)
			actorState |= state;
		else
			actorState &= ~state;
	}

	public void InitializeScenario (TDScenarioPlayer player)
	{
		scenarioPlayer = player;

		steppingMode = SteppingMode.Step;
		actorState = ActorState.Initializing;
		isAutoStepNextAct = true;
		isAutoFinishBlankAct = true;

		gameObject.SetActive (true);
		CommonDebug.Log ("アクターの初期化開始:" + name);
		OnInitializeScenario ();
	}

	public void PlayScenario (int step)
	{
		OnPrePlayScenario ();
		// This is an exact comparison, so an actor that is still Playing or carries any extra flag
		// ignores the request.
		if (scenarioPlayer != null && actorState == ActorState.Waiting) {
			// step is 1-based: for a script of 3 steps, step 3 reads steps[2], and step 4 yields
			// null and returns.
			var playStep = step <= scenarioPlayer.scenarioScript.steps.Length ?
				scenarioPlayer.scenarioScript.steps [step - 1] :
				null;
			if (playStep == null)
				return;

			actorState = ActorState.Playing;
			var acts = playStep.GetActs<T> (relativeId);
			// If there are no acts for this actor and auto-finish is on, the step ends at once and
			// the manager gets OnActorFinishedStep.
			if (!isAutoFinishBlankAct || (acts != null && acts.Length > 0)) {
				var userAct = (acts != null && acts.Length > 0) ? acts [_currentActIndex = 0] : null;
				_currentPlayData = new PlayData (playStep, acts, userAct);
				OnPlayScenario (_currentPlayData);
			} else
				FinishScenarioStep ();
		}
	}

	public void StepScenario ()
	{
		if (isPlaying) {
			if (isWaiting) {
				isWaiting = false;
				// FinishScenarioAct sets Waiting when isAutoStepNextAct is false, so this call
				// plays the next act it already stored.
				OnPlayScenario (_currentPlayData);
			} else {
				// The Stepping flag stays set so that FinishScenarioAct can carry the skip into
				// the acts that follow.
				actorState |= ActorState.Stepping;
				OnStepScenario (_currentPlayData);
			}
		}
	}

	protected void FinishScenarioInitialize ()
	{
		if (actorState == ActorState.Initializing) {
			CommonDebug.Log ("アクターの初期化完了:" + name);
			actorState = ActorState.Waiting;
			scenarioPlayer.scenarioManager.SendMessage ("OnActorFinishedInitialize", this);
		} else {
			CommonDebug.LogWarning ("初期化でないActorから終了指示を受けました：" + this);
		}
	}

	protected void FinishScenarioAct ()
	{
		if (_currentPlayData == null)
			return;

		if (_currentPlayData.acts != null) {
			// With two acts, play starts at index 0. The first finish moves to 1 and plays
			// acts[1]. The second gives index 2, a null act, and ends the step.
			var userAct = (++_currentActIndex) < _currentPlayData.acts.Length ?
				_currentPlayData.acts [_currentActIndex] :
				null;

			_currentPlayData = new PlayData (_currentPlayData.step, _currentPlayData.acts, userAct);
			if (_currentPlayData.act == null)
				_currentActIndex = _currentPlayData.acts.Length;
		} else {
			_currentPlayData = new PlayData (_currentPlayData.step, _currentPlayData.acts, null);
		}

		if (!isAutoFinishBlankAct || _currentPlayData.act != null) {
			if (isAutoStepNextAct) {
				OnPlayScenario (_currentPlayData);
			} else {
				actorState |= ActorState.Waiting;
				scenarioPlayer.scenarioManager.SendMessage ("OnActorWaitStep", this);
			}
			// In Step mode the skip carries on into the new act, but only when that act was
			// started right away. In Act mode stepping stops at the act boundary.
			if (isStepping) {
				switch (steppingMode) {
				case SteppingMode.Step:
				default:
					if (isAutoStepNextAct)
						OnStepScenario (_currentPlayData);
					break;
				case SteppingMode.Act:
					isStepping = false;
					break;
				}
			}
		} else {
			FinishScenarioStep ();
		}
	}

	protected void FinishScenarioStep ()
	{
		if (isPlaying) {
			_currentPlayData = null;
			// Assigning Waiting outright also clears the Playing and Stepping flags.
			actorState = ActorState.Waiting;
			scenarioPlayer.scenarioManager.SendMessage ("OnActorFinishedStep", this);
		} else {
			CommonDebug.LogWarning ("実行中でないActorから終了指示を受けました：" + this);
		}
	}

	public void Dispose ()
	{
		GameObject.Destroy (gameObject);
	}

	protected abstract void OnInitializeScenario ();
	protected abstract void OnPlayScenario (PlayData playData);
	protected abstract void OnStepScenario (PlayData playData);
	protected virtual void OnPrePlayScenario ()
	{
	}

	#region TDScenarioIActor
	public virtual float actorWidth {
		get {
			return 0;
		}
	}

	public virtual float actorHeight {
		get {
			return 0;
		}
	}

	GameObject TDScenarioIActor.gameObject {
		get {
			return gameObject;
		}
	}
	#endregion
}
