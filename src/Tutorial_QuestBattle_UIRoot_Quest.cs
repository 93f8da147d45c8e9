/*
 * Runs the tutorial quest's HUD: life, red-trail and mana bars with their labels, the
 * win-condition display, drop counters, summon and area limits, and button enable states. One
 * instance is published through instance; Awake keeps the first one and destroys the GameObject of
 * any later copy. UpdateSliderToSetStatus moves each bar one tick per call toward the
 * S201_QuestUserData ratios and reports when both bars have settled. StartUpSliderToSetStatus
 * repeats that call as a coroutine for the opening fill. Update copies isPause onto the pause
 * sprite.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Tutorial_QuestBattle_UIRoot_Quest : MonoBehaviour {
	

	#region UI Component
	[SerializeField]
	UISlider _lifeBar;
	
	[SerializeField]
	UISprite _lifeBarSprite;

	[SerializeField]
	UISlider _lifeRedBar;

	[SerializeField]
	UILabel _lifeLabel;
	

	[SerializeField]
	UISlider _manaBar;
	
	[SerializeField]
	UILabel _manaLabel;

	[SerializeField]
	UISlider _winCondtimeBar;

	[SerializeField]
	GameObject _winCondEnemyCount;

	[SerializeField]
	UILabel _winCondEnemyCountLabel;

	[SerializeField]
	UILabel _winCondLabel;
	
	[SerializeField]
	UIButton _menuButton;

	[SerializeField]
	UIButton _pauseButton;

	[SerializeField]
	UISprite _pauseBackground;
	
	[SerializeField]
	UILabel _002_Card;
	
	[SerializeField]
	UILabel _003_Skill;
	
	[SerializeField]
	UILabel _004_Money;
	
	[SerializeField]
	UIButton _leaderSkill;
	/// <summary>
	/// SetLeaderSkillEnable combines this gate with the used-once flag; clearing it keeps the
	/// leader-skill button disabled.
	/// </summary>
	public bool isEnabledLeaderSkill = true;

	[SerializeField]
	CardContainer _cardContainer;
	
	[SerializeField]
	public GameObject _winTarget;

	[SerializeField]
	public UISprite _colorPanel;
	
	[SerializeField]
	UILabel _summonLimit;

	[SerializeField]
	UILabel _areaLimit;
	
	[SerializeField]
	UIButton _speedUpButton;
	
	[SerializeField]
	public UISprite _pause;
	
	#endregion  ////////////////////////////////////////////////////////
	
	float localLife;
	float localMana;
	
	/// <summary>
	/// Running totals since this HUD was created; the labels show them as text.
	/// </summary>
	int _dropItem;
	int _dropCard;
	int _dropSkill;
	int _dropVm;
	
	bool _isPause = false;
	
	/// <summary>
	/// singleton
	/// </summary>
	private static Tutorial_QuestBattle_UIRoot_Quest _instance = null;
	public static Tutorial_QuestBattle_UIRoot_Quest instance {
		get {
			return _instance;
		}
	}
	

	public UIButton menuButton{
		get{ return _menuButton;}
	}

	public UIButton pauseButton{
		get {return _pauseButton;}
	}
	
	public UISprite pauseBackground {
		get {return _pauseBackground;}
	}

	public CardContainer cardContainer{
		get{ return _cardContainer;}
	}

	public UIButton speedUpButton{
		get{return _speedUpButton;}
	}
	
	public bool isPause{
		get{ return _isPause;}
		set{
			_isPause = value;
		}
	}

    void Start()
    {
		// Start empties every bar and label, so the opening coroutine fills them up from zero.
		_lifeBar.sliderValue = 0.0f;
		_lifeRedBar.sliderValue = 0.0f;
		_manaBar.sliderValue = 0.0f;
		_winCondtimeBar.sliderValue = 0.0f;
		
		_winCondLabel.text = string.Empty;
		_menuButton.isEnabled = false;
	
		_manaLabel.text = string.Empty;
		_lifeLabel.text = string.Empty;
		
		_002_Card.text = "0";
		_003_Skill.text = "0";
		_004_Money.text = "0";

		_lifeBarSprite.color = new Color(0f, 1f, 0f, 1f);
    }
	
    void Update()
    {
		// Toggles the sprite only when its state differs from isPause, instead of reactivating it
		// every frame.
		if(isPause != _pause.gameObject.active){
			_pause.gameObject.SetActiveRecursively(isPause);
		}
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            // A second copy destroys its whole GameObject and returns, leaving the first instance
            // registered.
            Destroy(gameObject);
			return;
        }
    }

    void OnDestroy()
    {
        // Only the registered instance clears the static, so destroying a rejected duplicate does
        // not clear it.
        if (_instance == this)
        {
            _instance = null;
        }
    }
	
	public void SetSummonLimit(bool isShow, int restCount){
		
		_summonLimit.gameObject.SetActiveRecursively(isShow);
		
		// When hidden, the text is left unchanged. A restCount of 3 shows the remaining count in
		// white; 0 or less switches to the limit text in red.
		if( isShow ){
			if(restCount > 0){
				_summonLimit.text = restCount.ToString()+"體召喚可能";
				_summonLimit.color = Color.white;
			}
			else{
				_summonLimit.text = "召喚數限界";
				_summonLimit.color = Color.red;
			}
		}
	}
	
	public void SetAreaLimit(bool isLimit){
		_areaLimit.gameObject.SetActiveRecursively(isLimit);
	}
	
	public bool GetLeaderSkillEnable(){
		return _leaderSkill.isEnabled;
	}
	
	#region Readonly Variable
	
	public void SetLeaderSkillEnable(bool value){
		if(value){
			// Turning the button on works only when isEnabledLeaderSkill is set and the quest user
			// data says the leader skill has not been used.
			_leaderSkill.isEnabled = isEnabledLeaderSkill && !TDQuestManager.instance.userData.isLeaderSkillUsed;
		}
		else{
			_leaderSkill.isEnabled = false;
		}
	}
	
	public void setButtonActive(bool value){
		SetLeaderSkillEnable(value);
		// Pause and speed-up are disabled whatever value is passed; only the leader skill follows
		// value.
		_pauseButton.isEnabled = false;
		_speedUpButton.isEnabled = false;
	}
	
	#endregion  ////////////////////////////////////////////////////////
	
	public void AddDropSol(S201_DropItemData drop){
		// A non-positive vm leaves the total unchanged, but the label is rewritten either way.
		if(drop.vm > 0)_dropVm += drop.vm;
		_004_Money.text = string.Empty + _dropVm.ToString();
	}

	public void AddDropItem(S201_DropItemData drop){
		// Each positive id counts once, so a drop that carries both a card and a skill raises both
		// counters.
		if(drop.itemId > 0)_dropItem++;
		if(drop.cardId > 0)_dropCard++;
		if(drop.skillId > 0)_dropSkill++;
		
		_002_Card.text = string.Empty+_dropCard.ToString();
		_003_Skill.text = string.Empty+_dropSkill.ToString();
	}
	
	public void setColorPanelActive(bool value){
		_colorPanel.gameObject.SetActiveRecursively(value);
	}
	
	
	public void setCardTouchEnable(bool value){
		// The colour panel is shown exactly when card touch is off.
		_colorPanel.gameObject.SetActiveRecursively(!value);
		_cardContainer.SetCardTouchEnable(value);
	}
	
	/// <summary>
	/// Calls UpdateSliderToSetStatus with tick 0.02 once per frame until both bars settle. A bar
	/// going from 0 to 1 takes 50 steps, plus one more call to report ready. The red bar is then
	/// snapped to the life bar.
	/// </summary>
	public IEnumerator StartUpSliderToSetStatus(S201_QuestUserData qud, float duration = 2f) {
		
		// 開始時のゲージ操作。徐々にHPを減らす、	
        while(!UpdateSliderToSetStatus(qud, false,0.02f)) {
            yield return 0;
        }
		
		_lifeRedBar.sliderValue = _lifeBar.sliderValue;	
	}
	
	/// <summary>
	/// Updates the slider to set status.
	/// </summary>
	/// <returns>true = Set complete</returns>
	public bool UpdateSliderToSetStatus(S201_QuestUserData qud, bool isSyncLifeRedBar = false, float tick=0.02f) {
		
		// A bar counts as ready only on a call where it already equals its target; the call that
		// lands on the target still returns false. For example, mana 50/100 with the bar at 0.47
		// goes to 0.49, then to 0.50 (clamped), and reports ready on the third call.
		bool manaReady = false;
		bool lifeReady = false;
		
		float value = 0f;
		
		//********************************************
		// Mana
		//********************************************
		if( qud.mana > qud.manaMax )
			qud.mana = qud.manaMax;
		
		// Mana is capped at its max just above, so this ratio never exceeds 1.
		value = qud.mana / qud.manaMax;
		_manaLabel.text = ((int)qud.mana).ToString() + "/"+((int)qud.manaMax).ToString();
		
		if(_manaBar.sliderValue > value){
			_manaBar.sliderValue -= tick;
			if(_manaBar.sliderValue < value)_manaBar.sliderValue = value;
		}
		else if(_manaBar.sliderValue < value){
			_manaBar.sliderValue += tick;
			if(_manaBar.sliderValue > value)_manaBar.sliderValue = value;
		}
		else{
			manaReady = true;
		}
		
		//********************************************
		// Life
		//********************************************
		if(qud.life < 0)
			qud.life = 0;
		
		// Life is raised to 0 just above if negative, and the ratio is also clamped to the range 0
		// to 1.
		value    = Mathf.Clamp01( qud.life / qud.lifeMax );
		
		
		// Below half life, the color shifts with the life ratio. Example: at 0.25, redVal = 0.2, so
		// the first channel is 0.8. Under 0.15, alpha pulses as sin^2 of 5 times the elapsed time.
		if(value < 0.5f){
			float redVal = value * 0.8f;
			float r = 0.8f - redVal + 0.2f;
			
			float g = 1.0f;
			float b = 0.2f;
			
			float alpha = 1.0f;
			if(value < 0.15f){
				alpha = Mathf.Sin(5.0f*Time.time) * Mathf.Sin(5.0f*Time.time);
			}
			
			_lifeBarSprite.color = new Color(r, g, b, alpha);
		}
		else{
			// At half life or above, the bar is a fixed green with full alpha.
			_lifeBarSprite.color = new Color(0.2f, 1f, 0.2f);
		}
		
		_lifeLabel.text = ((int)qud.life).ToString() + "/"+((int)qud.lifeMax).ToString();
		
		// The same one-tick step toward value as the mana bar, never overshooting.
		if(_lifeBar.sliderValue > value){
			_lifeBar.sliderValue -= tick;
			if(_lifeBar.sliderValue < value)_lifeBar.sliderValue = value;
		}
		else if(_lifeBar.sliderValue < value){
			_lifeBar.sliderValue += tick;
			if(_lifeBar.sliderValue > value)_lifeBar.sliderValue = value;
		}
		else if(_lifeBar.sliderValue == value  || isSyncLifeRedBar ==true) {
            
			// 即死攻撃で0になった時の。赤いゲージ	
            if(_lifeBar.sliderValue < _lifeRedBar.sliderValue){
                // The red bar trails the life bar by tick / 5 per call (0.004 at the default
                // tick), or by the full tick when syncing; from 0.5 down to 0.3 that takes 50
                // calls. It is never left below the life bar.
                _lifeRedBar.sliderValue -= (isSyncLifeRedBar==true ? tick : tick / 5.0f);
                if(_lifeBar.sliderValue > _lifeRedBar.sliderValue)_lifeRedBar.sliderValue = _lifeBar.sliderValue;
            }

            // Without syncing, life counts as ready once the life bar reaches value, even while
            // the red bar is still draining.
            if( isSyncLifeRedBar ) lifeReady = (_lifeBar.sliderValue == _lifeRedBar.sliderValue);
            else                  lifeReady = true;
		}
		
		return manaReady && lifeReady;
	}
	
	public void UpdateWinCond(float time, float maxTime) {
		
		// Turns the target marker on, here only when time is positive; this method never turns it
		// off.
		if(_winTarget != null && time > 0f) {
			_winTarget.SetActiveRecursively(true);
		}

		TDQuestManager quest = TDQuestManager.instance;
		S201_QuestUserData qud = TDQuestManager.instance.userData;
		
		// Enemies left = total minus killed.
		_winCondEnemyCountLabel.text = string.Format("{0}", (quest.totalEnemyCount-quest.killCount));

		// Hidden first, so the time bar shows only when a TimeOut win condition is found.
		_winCondtimeBar.gameObject.SetActiveRecursively(false);
		
		// Reads the end conditions listed for the current tutorial step and acts only on win
		// conditions.
		foreach(EndInfo endInfo in TDTutorialUtility.endInfoMap[TDDataManager.instance.userData.tutorialStep]) {
			if((EndType)endInfo.type == EndType.Win) {
				switch((EndTriggerType)endInfo.triggerType) {
					case EndTriggerType.EnemyAnnihilation:
						break;
					case EndTriggerType.AllyAnnihilation:
						// Allies left = the condition's value minus deaths, so 5 − 2 shows 3.
						_winCondLabel.text = string.Format ("我方剩餘{0}", endInfo.value - quest.deadCount);	
						break;
					case EndTriggerType.BossSubjugation:
						break;
					case EndTriggerType.PlayerLifeOut:
						break;
					case EndTriggerType.TimeOut:
						_winCondtimeBar.gameObject.SetActiveRecursively(true);
						// The fill is time / maxTime, so 30 of 120 gives 0.25.
						float progress = time / maxTime;
						_winCondtimeBar.sliderValue = progress;
						break;
				}
				
			}		
		}
	}
}
