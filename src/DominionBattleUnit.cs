/*
 * Drives one creature of the dominion battle from setup onto the stage. InitializeResource must
 * run after unit is set, since it adds a camera-facing component to that model and mirrors it for
 * the enemy side. For allies, InitializeBattleAllyFormation subscribes to the formation manager's
 * register, unregister and finished events, and each handler acts only when the event's seqId
 * matches this unit's card. Pressing the unit takes it off the grid and hands the drag to its UI
 * card. SummonUnit and ShowElementBonus then play it on the stage. For allies, gridIndex follows
 * the formation: the registered cell, or -1 once unregistered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One placed creature in the dominion battle: owns its model under the bone root, its placement
/// and element bonus sprite, and the touch handlers used to drag it during formation editing.
/// The tutorial's Tutorial_DominionBattle_Unit is its twin.
/// </summary>
public class DominionBattleUnit : MonoBehaviour
{
	public DominionEventDelegates.CardDataHandler dragUnitStartEvent;

	public DominionEventDelegates.CardDataHandler dragUnitEndEvent;

	private DominionBattlePlayer _player;

	[SerializeField]
	private GameObject _boneRoot;

	[SerializeField]
	private UIPanel _billboardRoot;

	[SerializeField]
	private LookAtCamera[] _lookAtCameras;

	[SerializeField]
	private DistanceProjector[] _projectors;

	[SerializeField]
	private UISprite _spriteBonus;

	[SerializeField]
	private CommonTouch _commonTouch;

	private bool _isRegisted;

	private BaseUnit _unit;

	public DominionBattleStageCard stageCard
	{
		get;
		private set;
	}

	public TDCardData cardData
	{
		get;
		private set;
	}

	public DominionBattleSummoner summoner
	{
		get;
		private set;
	}

	public CommonTouch commonTouch
	{
		get
		{
			return _commonTouch;
		}
	}

	public SkillMap skillMap
	{
		get;
		private set;
	}

	public int attribute
	{
		get
		{
			// 0 when the card has no normal skill map, the same value ShowElementBonus treats as
			// having no attribute.
			return (!(this.skillMap != null)) ? 0 : this.skillMap.attribute;
		}
	}

	public int gridIndex
	{
		get;
		private set;
	}

	public DominionBattleUICard uiCard
	{
		get;
		private set;
	}

	public BaseUnit unit
	{
		get
		{
			return this._unit;
		}
		// Assigning a model reparents it under the bone root and resets its local scale and
		// rotation, so it takes the bone root's placement; its local position is kept.
		set
		{
			this._unit = value;
			this._unit.transform.parent = this._boneRoot.transform;
			this._unit.transform.localScale = Vector3.one;
			this._unit.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
	}

	private void Awake()
	{
		this.stageCard = base.GetComponent<DominionBattleStageCard>();
	}

	/// <summary>
	/// Requires unit to be set first. Enemy units get x scale -1 so the model faces the other way;
	/// the stage card is set up last with the same player and card.
	/// </summary>
	public void InitializeResource(DominionBattlePlayer player, DominionBattleSummoner summoner, TDCardData cardData)
	{
		this._player = player;
		this.summoner = summoner;
		LookAtCamera lookAtCamera = this.unit.gameObject.AddComponent<LookAtCamera>();
		lookAtCamera.target = this._player.stageCamera;
		this.cardData = cardData;
		this.skillMap = SkillMap.GetSkill(new int?(cardData.normalSkId));
		// Any other summoner type keeps the scale the unit setter gave.
		switch (summoner.summonerType)
		{
		case DominionBattleSummoner.Type.Ally:
			this.unit.transform.localScale = Vector3.one;
			break;
		case DominionBattleSummoner.Type.Enemy:
			this.unit.transform.localScale = new Vector3(-1f, 1f, 1f);
			break;
		}
		foreach (DistanceProjector distanceProjector in this._projectors)
		{
			distanceProjector.viewCamera = player.stageCamera;
			Debug.Log("is null camera? : " + (player.stageCamera == null));
		}
		foreach (LookAtCamera lookAtCamera2 in this._lookAtCameras)
		{
			lookAtCamera2.target = player.stageCamera;
		}
		this.stageCard.InitializeResouce(player, cardData);
	}

	/// <summary>
	/// Does nothing once the model is active, so a second call cannot replay the summon effect. The
	/// parent is activated before the model because an inactive parent keeps the child hidden; the
	/// unit's own UI root stays hidden.
	/// </summary>
	public void SummonUnit()
	{
		if (!this.unit.gameObject.active)
		{
			this.unit.gameObject.transform.parent.gameObject.SetActiveRecursively(true);
			this.unit.gameObject.SetActiveRecursively(true);
			this.unit.UIRoot.gameObject.SetActiveRecursively(false);
			this.ShowEffect(EffectId.E00001SummonUnit);
			this.stageCard.FadeOut(0.5f);
			this.unit.Play("Idle", 0);
		}
	}

	/// <summary>
	/// Returns true and shows the bonus when this unit's attribute wins against at least one
	/// target: Fire against attribute 2, Water against 3, Wind against 1. A unit with attribute 0
	/// or no skill map never gets a bonus.
	/// </summary>
	public bool ShowElementBonus(IEnumerable<DominionBattleUnit> targets)
	{
		if (this.skillMap == null || this.skillMap.attribute == 0)
		{
			return false;
		}
		bool flag = false;
		foreach (DominionBattleUnit targetUnit in targets)
		{
			if (targetUnit.skillMap != null)
			{
				switch ((TDSkillAttribute)this.skillMap.attribute)
				{
				case TDSkillAttribute.Fire:
					flag = (targetUnit.skillMap.attribute == 2);
					break;
				case TDSkillAttribute.Water:
					flag = (targetUnit.skillMap.attribute == 3);
					break;
				case TDSkillAttribute.Wind:
					flag = (targetUnit.skillMap.attribute == 1);
					break;
				}
				// flag is overwritten for each target, so leaving at the first match is what keeps
				// a true result.
				if (flag)
				{
					break;
				}
			}
		}
		if (!flag)
		{
			return false;
		}
		// The sprite sits left of the model for allies and right for enemies, matching the enemy
		// flip.
		if (this.summoner.summonerType == DominionBattleSummoner.Type.Ally)
		{
			this._spriteBonus.transform.localPosition = new Vector3(-10f, 90f, 0f);
		}
		else
		{
			this._spriteBonus.transform.localPosition = new Vector3(10f, 90f, 0f);
		}
		int num = (this.skillMap == null) ? 0 : this.skillMap.level;
		this._spriteBonus.enabled = true;
		// The sprite name carries the skill level as two digits: level 3 gives
		// lbl_bonus_element_03.
		this._spriteBonus.spriteName = string.Format("lbl_bonus_element_{0:D2}", num);
		TweenAlpha.Begin(this._spriteBonus.gameObject, 0.5f, 1f);
		this.ShowEffect(EffectId.E00021Skill);
		this.unit.Play("Skill", 1);
		return true;
	}

	/// <summary>
	/// Keeps the sprite enabled and fades it out over 0.5 seconds instead of switching it off at
	/// once.
	/// </summary>
	public void HideElementBonus()
	{
		this._spriteBonus.enabled = true;
		this._spriteBonus.spriteName = "lbl_bonus_element";
		TweenAlpha.Begin(this._spriteBonus.gameObject, 0.5f, 0f);
	}

	/// <summary>
	/// Links the unit to the ally UI card with the same seqId; uiCard stays null if none matches,
	/// and OnDownUnit needs it.
	/// </summary>
	public void InitializeBattleAllyFormation()
	{
		for (int i = 0; i < this._player.resource.allyUICards.Length; i++)
		{
			DominionBattleUICard uiCard = this._player.resource.allyUICards[i];
			if (uiCard.cardData.seqId == this.cardData.seqId)
			{
				this.uiCard = uiCard;
				break;
			}
		}
		this._player.formation.onRegistedFormationEvent += this.OnRegistedAllyFormation;
		this._player.formation.onUnregistedFormationEvent += this.OnUnregistedAllyFormation;
		this._player.formation.onFormationFinishedEvent += this.OnFormationFinished;
		CommonTouch component = base.GetComponent<CommonTouch>();
		component.viewCamera = this._player.stageCamera;
		component.enabled = true;
		component.onDownEvent += new CommonTouch.CommonTouchHandler(this.OnDownUnit);
		this.stageCard.InitializeAllyEditFormation();
	}

	public void InitializeBattleEnemyFormation(DominionBattleFormationManager formation)
	{
		for (int i = 0; i < this._player.resource.allyUICards.Length; i++)
		{
			DominionBattleUICard uiCard = this._player.resource.allyUICards[i];
			if (uiCard.cardData.seqId == this.cardData.seqId)
			{
				this.uiCard = uiCard;
				break;
			}
		}
		// The unit goes straight onto the stage layer, mirrored, with the model itself hidden
		// until SummonUnit.
		base.transform.parent = this._player.stageUnitLayer.transform;
		base.transform.localScale = new Vector3(-1f, 1f, 1f);
		base.gameObject.SetActiveRecursively(true);
		if (this.unit != null)
		{
			this.unit.gameObject.SetActiveRecursively(false);
		}
		// Elements 1 and 2 of the placement array give the cell on the enemy grid.
		int[] placement = DominionBattleResource.GetPlacement(this.cardData.seqId, this._player.resource.enemyFormationSepMap);
		this.gridIndex = this._player.enemyGrid.GetCellIndex(placement[1], placement[2]);
		this.stageCard.InitializeEnemyEditFormation();
	}

	/// <summary>
	/// Stops touch input for this unit and fades the placement bonus label; gridIndex is read back
	/// from the formation so it matches the final registration.
	/// </summary>
	private void OnFormationFinished(DominionBattleFormationManager formation)
	{
		formation.onFormationFinishedEvent -= this.OnFormationFinished;
		CommonTouch component = base.GetComponent<CommonTouch>();
		component.enabled = false;
		component.onDownEvent -= new CommonTouch.CommonTouchHandler(this.OnDownUnit);
		component.onDragEvent -= new CommonTouch.CommonTouchHandler(this.OnDragUnit);
		component.onUpEvent -= new CommonTouch.CommonTouchHandler(this.OnUpUnit);
		this._spriteBonus.spriteName = "lbl_bonus_placement";
		TweenAlpha.Begin(this._spriteBonus.gameObject, 0.5f, 0f);
		this.gridIndex = this._player.formation.GetRegistedIndex(this.cardData.seqId);
	}

	/// <summary>
	/// Reacts only to its own card. Each registration moves the unit to the registered cell's
	/// position and shows the placement bonus when that cell is a bonus cell for the card's attack
	/// type.
	/// </summary>
	private void OnRegistedAllyFormation(TDCardData cardData)
	{
		if (this.cardData.seqId != cardData.seqId)
		{
			return;
		}
		int registedIndex = this._player.formation.GetRegistedIndex(cardData.seqId);
		base.transform.parent = this._player.stageUnitLayer.transform;
		base.transform.localScale = Vector3.one;
		base.transform.localPosition = this._player.allyGrid.GetUnitPos(registedIndex);
		TDSoundManager.Instance.PlaySE(TDSoundManager.SE_CardSet, true);
		this._spriteBonus.enabled = this.summoner.grid.IsBonusCell(registedIndex, (AtkType)cardData.atkType);
		if (this._spriteBonus.enabled)
		{
			this._spriteBonus.gameObject.SetActive(true);
			this._spriteBonus.alpha = 0f;
			this._spriteBonus.spriteName = "lbl_bonus_placement";
			TweenAlpha.Begin(this._spriteBonus.gameObject, 0.5f, 1f);
		}
		// Activation happens only on the first registration after creation or after an unregister,
		// so moving between cells does not reactivate the billboard.
		if (!this._isRegisted)
		{
			this._isRegisted = true;
			base.gameObject.SetActive(true);
			this._billboardRoot.gameObject.SetActiveRecursively(true);
		}
		this.gridIndex = this._player.formation.GetRegistedIndex(cardData.seqId);
	}

	/// <summary>
	/// Deactivating the whole object hides it from the stage; gridIndex -1 marks the unit as off
	/// the grid.
	/// </summary>
	private void OnUnregistedAllyFormation(TDCardData cardData)
	{
		if (this.cardData.seqId != cardData.seqId)
		{
			return;
		}
		this._isRegisted = false;
		base.gameObject.SetActiveRecursively(false);
		this.gridIndex = -1;
	}

	public void ShowEffect(EffectId id)
	{
		// When setEffect returns null nothing else happens. Otherwise the effect is reparented to
		// the model with a zeroed local transform so it follows the unit, and is moved to the
		// QuestArea layer.
		GameObject gameObject = TDEffectManager.instance.setEffect(id, this.unit.transform.position, this.unit.transform);
		if (gameObject != null)
		{
			Effect component = gameObject.GetComponent<Effect>();
			component.animationRoot.transform.localEulerAngles = Vector3.zero;
			gameObject.transform.parent = this.unit.transform;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localEulerAngles = Vector3.zero;
			gameObject.transform.localPosition = Vector3.zero;
			TDGameObjectUtility.SetLayerRecursively(gameObject.gameObject, TDLayer.QuestArea);
		}
	}

	private void OnDownUnit(CommonTouchEvent ev)
	{
		// Taking the card off the grid first lets the UI card carry the drag from the finger's
		// current point.
		this._player.formation.RemoveCardFromGrid(this.cardData.seqId);
		this.uiCard.StartDragCard(ev.fingerId, ev.touchPoint);
	}

	private void OnDragUnit(CommonTouchEvent ev)
	{
		int num = -1;
		// num is used only when the touch point maps to an ally cell; otherwise the card stays
		// where it was.
		if (this._player.allyGrid.TryScreenToCellIndex(ev.touchPoint, ref num))
		{
			this._player.formation.SetCardToGrid(this.cardData, num);
		}
	}

	private void OnUpUnit(CommonTouchEvent ev)
	{
		if (this.dragUnitEndEvent != null)
		{
			this.dragUnitEndEvent(this.cardData);
		}
	}
}
