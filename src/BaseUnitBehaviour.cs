/*
 * Drives a unit's on-screen state from its S201_UnitData. Once data is assigned, Update lazily
 * runs Initilaize to set the badges, the attribute icon, the attack animation name and the effect
 * ids. After that, every frame syncs the HP and attack bars, the enchant icons and the skill
 * marker. Animation calls go to the BaseUnit that a subclass returns from unit, so it must be set
 * before Start runs here. Touch events are relayed to reciever with SendMessage, and the data
 * predicates return false while no data is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class BaseUnitBehaviour : MonoBehaviour {
	/// <summary>
	/// The base returns null, so subclasses override this with their concrete unit; every wrapper
	/// below depends on that.
	/// </summary>
	public virtual BaseUnit unit { get { return null; } }
	private int _index;
	public int index { get { return _index; } }
	public Card card;
	private S201_UnitData _unitData;

	public GameObject reciever {
		get;
		set;
	}

	public S201_UnitData unitData {
		get { return _unitData; }
		set { 
			_unitData = value;
			// Clearing the flag makes the next Update run Initilaize again, which also draws a
			// fresh index from unitIndex.
			_isInitialize = false;
		}
	}

	public bool isKnockback = false;
	public float knockback;
	public string attackAnimeName = "Attack0";
	public EffectId attackEffectId;
	public EffectId damagedEffectId;
	private Attribute attribute = Attribute.Normal;

	public bool IsDead() {
		if (_unitData == null) return false;
		return _unitData.hp <= 0f;
	}

	public bool IsPlayerSide() {
		if (_unitData == null) return false;
		return _unitData.side == Side.Player;
	}

	public bool IsAttackReady() {
		if (_unitData == null) return false;
		// A unit is ready once the count reaches the speed: with atkSpeed 3, an atkCount of 3
		// already counts.
		return _unitData.atkCount >= _unitData.atkSpeed;
	}	

	public bool IsSkillReady() {
		if (_unitData == null) return false;
		// A skill needs strictly more than its speed: skCount equal to skSpeed is not ready yet.
		return _unitData.skCount > _unitData.skSpeed;
	}

	public bool IsMaxHp() {
		if (_unitData == null) return false;
		return _unitData.hp >= _unitData.maxhp;
	}

	public CommonTouchEvent lastSendEvent {
		get;
		set;
	}

	public virtual bool IsAttacking()
	{
		return unit.IsPlaying(attackAnimeName);
	}

	public virtual void Play(string animation, int loop = 1) {
		unit.Play(animation, loop);
	}

	public virtual void Crossfade(string animation, int loop = 1) {
		
		unit.CrossFade(animation, loop);
	}

	public virtual void Stop(string animation) {
		unit.Stop(animation);
	}

	public virtual bool IsPlaying(string animation) {
		return unit.IsPlaying(animation);
	}

	public virtual bool isPlaying {
		get {
			return unit.isPlaying;
		}
	}

	public virtual Vector3 animationEulerAngles {
	    get
		{
			return unit.root.transform.localEulerAngles;
		}
		set
		{
			unit.root.transform.localEulerAngles = value; 
		}
	}


	public virtual bool hasAnimation(string name) {
		return unit.hasAnimation(name);
	}


	public Vector2 gridPosition { get { return Grid.WorldPositionToGridLocale(this.gameObject.transform .position); } }

	protected virtual void Awake() {
	}
	/// <summary>
	/// This counter is shared by all behaviours; Initilaize pre-increments it, so the first
	/// initialised unit gets index 1.
	/// </summary>
	public static int unitIndex = 0;
	/// <summary>
	/// Shows the HP slider and skill marker and hides both badges; Initilaize re-enables whichever
	/// badge the data calls for.
	/// </summary>
	protected virtual void Start() {
		this.unit.slider.gameObject.SetActiveRecursively(true);
		this.unit.skillReady.gameObject.SetActiveRecursively(true);
		this.unit.leader.enabled = false;
		this.unit.guest.enabled = false;
	}
		
	protected virtual void Initilaize() {
		if(_unitData != null) {
			_index = ++unitIndex;

			attribute = _unitData.attribute;

			// A guest shows only the guest badge; the leader badge is considered only for
			// non-guests.
			if(_unitData.IsGuest) {
				this.unit.guest.enabled = _unitData.IsGuest;
			}
			else {
				this.unit.leader.enabled  = _unitData.IsLeader;
			}

			this.unit.lifeBarForeground.spriteName = IsPlayerSide() ? "lifebar" : "lifebar_enemy";

			// Enemies show an attribute icon for two seconds unless the attribute is Heal or
			// Normal, in which case they use Normal and hide the icon.
			if(!IsPlayerSide()) {
				attribute = Attribute.Normal;
				if(_unitData.attribute != Attribute.Heal && _unitData.attribute != Attribute.Normal) {
					attribute = _unitData.attribute;
					this.unit.attribute.spriteName = "att_" + _unitData.attribute.ToString().ToLower();
					this.unit.attribute.MakePixelPerfect();
					this.unit.attribute.gameObject.SetActiveRecursively(true);
					_unitData.attributeShowTime = 2f;
				}
				else {
					this.unit.attribute.gameObject.SetActiveRecursively(false);
					_unitData.attributeShowTime = 0f;
				}
				_unitData.attributeShownTime = 0f;
			}
			else {
				// Players take the attribute from their skill, overriding the value read above,
				// and tint the skill marker with it.
				attribute = _unitData.unitSkill != null ? _unitData.unitSkill.attribute : Attribute.Normal;
				this.unit.skillReady.color = TDCardUtility.GetColorByAttribute(attribute);
			}

			AtkTypeDetail atd = TDCardUtility.GetAtkTypeDetail(_unitData.atkType);

			// The name uses the attribute's enum number, so an attribute whose value is 2 gives
			// Attack2. Healing attack types keep the previous name, Attack0 by default.
			if(!atd.isHeal) {
				attackAnimeName = string.Format("Attack{0}", (int)attribute);
			}

			attackEffectId = TDEffectData.GetAttackEffectIdFromAttribute(attribute);
			damagedEffectId = TDEffectData.GetDamageEffectIdFromAttribute(attribute);
		}
	}

	private bool _isInitialize;
	void Update() {
		if(_unitData != null) {
			// Initilaize runs on the first frame after data is set, not inside the setter.
			if(!_isInitialize) {
				_isInitialize = true;
				Initilaize();
			}

			// The bar values are fractions: 30 hp of 120 gives 0.25.
			this.unit.slider.sliderValue = _unitData.hp / _unitData.maxhp;
			if(this.unit.atbBar != null)  this.unit.atbBar.sliderValue = _unitData.atkCount / _unitData.atkSpeed;
			SkillReady();
			
			// Slots 0 to 5 are attack up, attack down, speed up, speed down, move up and move
			// down. repositionNow flags the container to lay the icons out again.
			this.unit.statusIcon[0].SetActiveRecursively(_unitData.isAtkUpEnchant());
			this.unit.statusIcon[1].SetActiveRecursively(_unitData.isAtkDownEnchant());
			this.unit.statusIcon[2].SetActiveRecursively(_unitData.isSpeedUpEnchant());
			this.unit.statusIcon[3].SetActiveRecursively(_unitData.isSpeedDownEnchant());
			this.unit.statusIcon[4].SetActiveRecursively(_unitData.isMoveUpEnchant());
			this.unit.statusIcon[5].SetActiveRecursively(_unitData.isMoveDownEnchant());
			this.unit.statusIcons.repositionNow = true;
	
			// Zeroing attributeShowTime keeps this condition false afterwards, so the fade starts
			// only once.
			if(_unitData.attributeShowTime > 0f && _unitData.attributeShownTime > _unitData.attributeShowTime) {
				StartCoroutine(CoFadeOutAttribute(0.5f));
				_unitData.attributeShowTime = 0f;
			}	
		}
	}

	/// <summary>
	/// Fades the icon linearly, reaching alpha 0.5 halfway, then hides it. Unlike CoSkillReady, it
	/// ignores S201_QuestUtil.Pause.
	/// </summary>
	public IEnumerator CoFadeOutAttribute(float duration) {
		float currentTime = 0f;
		while(currentTime < duration) {
			currentTime += Time.deltaTime;
			float s = 1f - Mathf.Clamp01(currentTime / duration);
			this.unit.attribute.alpha = s;
			yield return 0;
		}

		this.unit.attribute.alpha = 0f;
		this.unit.attribute.gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// Enemy units never show the marker. When the skill becomes ready while the marker is hidden,
	/// the pop animation starts. On later frames, once the rotation tween runs again, the star at
	/// scale 32 is reapplied.
	/// </summary>
	public void SkillReady() {
		if(this.unit.skillReady) {
			
			if (IsPlayerSide() == false) {
				this.unit.skillReady.enabled = false;
				return;
			}
			if(IsSkillReady()) {
				if(!this.unit.skillReady.enabled) {
					StartCoroutine(CoSkillReady());
					this.unit.skillReady.enabled = true;				
				}
				else {
					TweenRotation rotation = this.unit.skillReady.gameObject.GetComponent<TweenRotation> ();
					if (rotation != null && rotation.enabled) {
						unit.skillReady.spriteName = "star";
						unit.skillReady.transform.localScale = new Vector3(32, 32, 1);
					} 
					this.unit.skillReady.enabled = true;
				}
			}
			else {
				this.unit.skillReady.enabled = false;
			}
		}
	}

	/// <summary>
	/// A wave shrinks from 64 to 0, then a star grows from 0 to 32, each over 0.5 s on a cubic
	/// curve. Progress freezes while S201_QuestUtil.Pause is set, but the final half-second wait
	/// before the rotation resumes does not check it.
	/// </summary>
	public IEnumerator CoSkillReady() {
		TweenRotation rotation = this.unit.skillReady.gameObject.GetComponent<TweenRotation> ();

		if(rotation != null) {
			rotation.enabled = false;
		}

		unit.skillReady.spriteName = "wave";
		unit.skillReady.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
		unit.skillReady.transform.localScale = new Vector3(64, 64, 1);
		float duration = 0.5f;
		float currentTime = 0f;
		float startScale = 64f;
		float endScale = 32f;
		
		Vector3 scale = unit.skillReady.transform.localScale;
	
		while(currentTime < duration) {
			if(S201_QuestUtil.Pause) {
				yield return 0;
				continue;
			}
			currentTime += Time.deltaTime;
			float t = Mathf.Clamp01(currentTime / duration);
			// At t = 0.5, s = 0.875, so the wave is 56 wide.
			float s = 1f - (t * t * t);
			scale.x = startScale * s;
			scale.y = startScale * s;
			unit.skillReady.transform.localScale = scale;
			yield return 0;
		}

		scale.x = 0f;
		scale.y = 0f;
		unit.skillReady.transform.localScale = scale;
		unit.skillReady.spriteName = "star";
		currentTime = 0f;

		while(currentTime < duration) {
			if(S201_QuestUtil.Pause) {
				yield return 0;
				continue;
			}
			currentTime += Time.deltaTime;
			float t = Mathf.Clamp01(currentTime / duration);
			float s = t * t * t;
			scale.x = endScale * s;
			scale.y = endScale * s;
			unit.skillReady.transform.localScale = scale;
			yield return 0;
		}

		scale.x = endScale;
		scale.y = endScale;
		unit.skillReady.transform.localScale = scale;

		yield return new WaitForSeconds(0.5f);

		if(rotation != null) {
			rotation.enabled = true;
		}
	}

	public void MovePosition(Vector3 position) {
		gameObject.transform.position = position;
	}

	/// <summary>
	/// Events are forwarded only while this component is enabled. With default options, SendMessage
	/// logs an error if nothing on reciever has a matching method.
	/// </summary>
	public void OnUnitTap(CommonTouchEvent e) {
		if(enabled) {
			lastSendEvent = e;
			reciever.SendMessage ("OnUnitTap", e);
		}	
	}

	public void OnUnitDrag(CommonTouchEvent e) {
		if(enabled) {
			lastSendEvent = e;
			reciever.SendMessage ("OnUnitDrag", e);
		}
	}

	public void OnUnitDrop(CommonTouchEvent e) {
		if(enabled) {
			lastSendEvent = e;
			reciever.SendMessage ("OnUnitDrop", e);
		}
		
	}

	/// <summary>
	/// Applies the enchant stop to the data and halts the current animation at once.
	/// </summary>
	public void Stop(EnchantEffect type, float time, float rate) {
		_unitData.Stop (type, time, rate);
		this.unit.Stop();
	}

	public bool IsStop() {
		return _unitData.isStop;
	}

	void UpdateCount() {
		_unitData.Update();
	}

	public void ResetAttackCount() {
		_unitData.atkCount = 0;
	}

	public void ResetSkillCount() {
		_unitData.skCount = 0;
	}

	public virtual void RegisterUserTrigger(String animationName, AnimeCallback callback, object param){
		this.unit.RegisterUserTrigger(animationName, callback, param);
	}

	/// <summary>
	/// This is empty here; subclasses store a typed reference to the unit.
	/// </summary>
	public virtual void SetUnit(BaseUnit unit) {}
}
