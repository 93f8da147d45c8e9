/*
 * Plays the player's leader skill cut-in as a chain of callbacks. StartLeaderSkillAnimation stores
 * the caller's callback and starts the card animation and background loop. When the card animation
 * ends, a coroutine reveals each skill name, waits for all to finish scaling plus a short grace
 * period, then plays the disappear animations and fades the names. When the disappear animation
 * ends, the stored callback runs and the names are reset for reuse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S201_LeaderSkillEffect : MonoBehaviour {

	public delegate void LeaderSkillAnimationCallback();

	LeaderSkillAnimationCallback callback;

	[SerializeField] public List<TweenScale> leaderSkillNames;
	[SerializeField] public GameObject leaderSkillNamePrefab;
	[SerializeField] public Transform leaderSkillNameParent;

	[SerializeField] SmoothMoves.BoneAnimation _backgroundAnimation;
	[SerializeField] Animation _leaderEffectAnimation;
	[SerializeField] public Card leaderCard; 

	// Use this for initialization
	void Start () {
		// Start replaces the list with an empty one, so names must be added after Start has run.
		leaderSkillNames = new List<TweenScale>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void StartLeaderSkillAnimation(LeaderSkillAnimationCallback callback)
	{
		this.callback = callback;

		ActiveAnimation anim = TDGameObjectUtility.PlayAnimation(_leaderEffectAnimation,"LeaderCard");
		anim.onFinished = onFinishedLeaderCard;

		_backgroundAnimation.Play("Loop");
	}

	protected virtual void onFinishedLeaderCard(ActiveAnimation anim)
	{
		StartCoroutine(CoShowLeaderSkillName());
	}

	protected virtual IEnumerator CoShowLeaderSkillName()
	{
		foreach (TweenScale tw in leaderSkillNames)
		{
			tw.Reset();
			tw.enabled = true;
			tw.gameObject.SetActiveRecursively(true);
			// Reveals start 0.2 s apart, so three names begin at 0, 0.2 and 0.4 s.
			yield return new WaitForSeconds(0.2f);
		}

		foreach (TweenScale tw in leaderSkillNames)
		{
			while(tw.transform.localScale != tw.to)
			{
				yield return 0;
			}
		}

		yield return new WaitForSeconds(0.5f);//猶予時間

		oFinishShowName();
	}

	protected virtual void oFinishShowName()
	{
		ActiveAnimation anim = TDGameObjectUtility.PlayAnimation(_leaderEffectAnimation,"LeaderCardDisappear");
		anim.onFinished = onFinishLeaderCardDisappear;

		_backgroundAnimation.Play("Disappear");

		foreach (TweenScale tw in leaderSkillNames)
		{
			TweenAlpha ta = tw.gameObject.GetComponent<TweenAlpha>();
			ta.Reset();
			ta.enabled = true;
		}
	}

	protected virtual void onFinishLeaderCardDisappear(ActiveAnimation anim)
	{
		callback();
		foreach (TweenScale go in leaderSkillNames)
		{
			go.gameObject.SetActiveRecursively(false);

			UILabel label = go.gameObject.GetComponent<UILabel>();
			// The colour is restored to white because the alpha tween faded it.
			label.color = Color.white;
			TweenAlpha ta = go.gameObject.GetComponent<TweenAlpha>();
			ta.enabled = false;
		}
	}
}
