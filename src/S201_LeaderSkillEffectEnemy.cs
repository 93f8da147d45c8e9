/*
 * Plays the enemy leader skill cut-in for one registered unit and skill. Units are registered by
 * ID, and skill name labels are grouped by skill ID. StartLeaderSkillAnimation records both IDs,
 * shows only the chosen unit, then follows the same card, name reveal, disappear and callback
 * chain as the player version, using the Enemy-suffixed animations. Every later step reads the
 * recorded IDs, so starting again before the chain ends redirects its remaining steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S201_LeaderSkillEffectEnemy : MonoBehaviour 
{
	public delegate void LeaderSkillAnimationCallback();

	protected LeaderSkillAnimationCallback callback;

	[SerializeField] public GameObject leaderSkillNamePrefab;
	
	[SerializeField] protected SmoothMoves.BoneAnimation _backgroundAnimation;
	[SerializeField] protected Animation _leaderEffectAnimation;
	
	public GameObject unitRoot;
	
	private Dictionary<int, BaseUnit> _unitDictionary = new Dictionary<int, BaseUnit>();
	private Dictionary<int, List<TweenScale> > _skillNameDictionary = new Dictionary<int, List<TweenScale> >();	
	private int _currentSkillID;
	private int _currentUnitID;
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
	
	public void AddUnit(int unitID, BaseUnit unit)
	{
		// The first unit registered under an ID is kept and later ones are ignored.
		if (_unitDictionary.ContainsKey (unitID) == false)
		{
			_unitDictionary.Add(unitID, unit);
		}
	}
	
	public void AddSkillName(int skillID, TweenScale skillName)
	{
		if (_skillNameDictionary.ContainsKey(skillID) == false)
		{
			List<TweenScale> skills = new List<TweenScale> ();
			_skillNameDictionary.Add(skillID, skills);
		}
		
		// Labels are appended, so registering the same label twice makes it appear twice in each
		// loop over that skill.
		_skillNameDictionary [skillID].Add (skillName);
	}

	public void StartLeaderSkillAnimation(LeaderSkillAnimationCallback callback, int skillID, int unitID)
	{
		// Returns without starting anything or calling the callback when either ID was never
		// registered.
		if (_skillNameDictionary.ContainsKey(skillID) == false)
		{
			return;
		}
		
		if (_unitDictionary.ContainsKey (unitID) == false)
		{
			return;
		}
		
		_currentSkillID = skillID;
		_currentUnitID = unitID;
		
		this.callback = callback;

		string eNemyPrefix = "Enemy";

		ActiveAnimation anim = TDGameObjectUtility.PlayAnimation(_leaderEffectAnimation, "LeaderCard" + eNemyPrefix);
		anim.onFinished = onFinishedLeaderCard;

		_backgroundAnimation.Play("Loop");

		// Every other unit is hidden; the chosen one is shown with its UI root hidden.
		foreach (KeyValuePair<int, BaseUnit> pair in _unitDictionary)
		{
			if(pair.Key != _currentUnitID)
			{
				pair.Value.gameObject.SetActiveRecursively(false);
			}
			else
			{
				pair.Value.gameObject.SetActiveRecursively(true);
				pair.Value.UIRoot.gameObject.SetActiveRecursively(false);
			}
		}
		
		_unitDictionary [_currentUnitID].Play ("Idle", 0);
	}

	protected virtual void onFinishedLeaderCard(ActiveAnimation anim)
	{
		StartCoroutine(CoShowLeaderSkillName());
	}
	
	protected virtual IEnumerator CoShowLeaderSkillName()
	{
		if (_unitDictionary.ContainsKey (_currentUnitID))
		{
			// The skill motion begins only after the card animation finishes.
			_unitDictionary [_currentUnitID].Play ("Skill", 1);

		}
		foreach (TweenScale tw in _skillNameDictionary[_currentSkillID])
		{
			tw.Reset();
			tw.enabled = true;
			tw.gameObject.SetActiveRecursively(true);
			yield return new WaitForSeconds(0.2f);
		}
		
		foreach (TweenScale tw in _skillNameDictionary[_currentSkillID])
		{
			// Polls each frame until every label has reached its tween's end scale.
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
		string eNemyPrefix = "Enemy";

		ActiveAnimation anim = TDGameObjectUtility.PlayAnimation(_leaderEffectAnimation, "LeaderCardDisappear" + eNemyPrefix);
		anim.onFinished = onFinishLeaderCardDisappear;
		
		_backgroundAnimation.Play("Disappear");
		
		foreach (TweenScale tw in _skillNameDictionary[_currentSkillID])
		{
			TweenAlpha ta = tw.gameObject.GetComponent<TweenAlpha>();
			ta.Reset();
			ta.enabled = true;
		}
	}
	
	protected virtual void onFinishLeaderCardDisappear(ActiveAnimation anim)
	{
		// The callback runs before the labels are hidden and their colour and fade are reset.
		callback();
		foreach (TweenScale go in _skillNameDictionary[_currentSkillID])
		{
			go.gameObject.SetActiveRecursively(false);
			
			UILabel label = go.gameObject.GetComponent<UILabel>();
			label.color = Color.white;
			TweenAlpha ta = go.gameObject.GetComponent<TweenAlpha>();
			ta.enabled = false;
		}
	}
}
