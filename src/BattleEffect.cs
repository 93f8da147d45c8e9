/*
 * Drives the battle's visual effects: each Effect method starts a coroutine that switches one
 * effect object on, plays it and waits for it to end, and returns the Coroutine so a caller can
 * yield on it. Every child is switched off whenever the component is enabled, so effects stay
 * hidden until asked for. The filter and the white overlay are shown and hidden separately, the
 * filter through a half-second alpha tween.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class BattleEffect : MonoBehaviour {
	
	[SerializeField] private Animation			_effectWarStart;
	[SerializeField] private SmoothMoves.BoneAnimation			_effectWin;
	[SerializeField] private GameObject					_effectLose;
	[SerializeField] private Animation					_effectBreak;
	[SerializeField] private DominionBattleIconVS		_iconVS;
	[SerializeField] private GameObject					_filter;
	[SerializeField] private GameObject					_white;
	[SerializeField] private Animation _effectPowerAttack;
	public Animation effectWarStart {
		get { return _effectWarStart; }
	}
	
	public SmoothMoves.BoneAnimation effectWin {
		get { return _effectWin; }
	}
	
	public GameObject effectLose {
		get { return _effectLose; }
	}
	
	public Animation effectBreak {
		get { return _effectBreak; }
	}
	
	public Animation effectPowerAttack {
		get {return _effectPowerAttack; }
	}
	
	public void Awake() {
		//filter
		if (_filter!=null) _filter.SetActive(true);
	}
	
	void OnEnable()
	{
		// Runs on every enable, and in the editor too because of ExecuteInEditMode, so each effect
		// child starts hidden.
		for (int i = 0, max = transform.childCount; i != max; ++i)
		{
			var child = transform.GetChild(i);
			child.gameObject.SetActiveRecursively(false);
		}
	}
	
	public void ShowWhite() {
		_white.gameObject.SetActiveRecursively(true);
	}
	
	public void HideWhite() {
		_white.gameObject.SetActiveRecursively(false);
	}
	
	public Coroutine EffectWarStart() {
		return this.StartCoroutine(CoPlayAnimation(_effectWarStart, true));
	}
	
	/// <summary>
	/// Passes false, so the win bone animation stays visible after it finishes instead of being
	/// switched off.
	/// </summary>
	public Coroutine EffectWin() {
		return this.StartCoroutine(CoPlayBoneAnimation(_effectWin, false));
	}
	
	public Coroutine EffectLose() {
		return this.StartCoroutine(CoPlayTwenAnimation(_effectLose));
	}
	
	public Coroutine EffectBreak() {
		return this.StartCoroutine(CoPlayAnimation(_effectBreak, true));
	}
	
	public Coroutine EffectPowerAttack() {
		return this.StartCoroutine(CoPlayAnimation(_effectPowerAttack, true));
	}
	
	public void HideFilter() {
		if (_filter!=null){
			var tweener = _filter.GetComponent<TweenAlpha>();
			tweener.from=1.0f;
			tweener.to=0.0f;
			tweener.duration= 0.5f;
			tweener.Reset();
			// The callback switches the filter object off once the fade to zero ends.
			tweener.onFinished= OnFinishedHideFilter;
			tweener.Play(true);
		}
	}
	
	private void OnFinishedHideFilter(UITweener tweener) {
		tweener.gameObject.SetActive(false);
	}
	
	public void ShowFilter() {
		if (_filter!=null){
			_filter.SetActive(true);
			var tweener = _filter.GetComponent<TweenAlpha>();
			tweener.from=0.0f;
			tweener.to=1.0f;
			tweener.duration= 0.5f;
			tweener.Reset();
			// Clears any callback left by HideFilter; otherwise the end of this fade-in would
			// switch the filter off again.
			tweener.onFinished= null;
			tweener.Play(true);
		}
	}
	
	public void ShowVSIcon(){
		if(_iconVS !=null){
			_iconVS.gameObject.SetActiveRecursively(true);
			_iconVS.animation.Play();
		}
	}
	
	public void HideVSIcon(){
		if(_iconVS !=null){
			_iconVS.FadeOut();
		}
	}
	
	IEnumerator CoPlayTwenAnimation(GameObject gameObject)
	{
		// Tweeners are gathered before activation; the loop then waits while any Once-style
		// tweener is still enabled, yielding a frame per check, so even with no running tweeners
		// the coroutine takes one frame.
		var tweeners = gameObject.GetComponentsInChildren<UITweener>();
		gameObject.SetActiveRecursively(true);
		var isRunnning = true;
		while (isRunnning)
		{
			isRunnning = false;
			foreach(var tweener in tweeners)
			{
				if (tweener.style == UITweener.Style.Once && tweener.enabled)
				{
					isRunnning = true;
					break;
				}
			}
			yield return 0;
		}		
	}
	
	IEnumerator CoPlayAnimation(Animation animation, bool disactivateOnFinish = false)
	{
		animation.gameObject.SetActiveRecursively(true);
		animation.Play();
		while (animation.isPlaying)
		{
			yield return 0;
		}
		// Once the clip stops playing, the object is switched off again.
		animation.gameObject.SetActiveRecursively(false);
	}
	
	IEnumerator CoPlayBoneAnimation(SmoothMoves.BoneAnimation bone, bool disactivateOnFinish = false)
	{
		bone.gameObject.SetActiveRecursively(true);
		bone.Play();
		while (bone.isPlaying)
		{
			yield return 0;
		}
		if(disactivateOnFinish) bone.gameObject.SetActiveRecursively(false);
	}
}
