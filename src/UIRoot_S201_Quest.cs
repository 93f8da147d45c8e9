/*
 * Runs the quest HUD: life and mana bars with labels, the win-condition display, drop counters,
 * summon and area limit notices, button enabling and the pause overlay. It is a single static
 * instance set in Awake and cleared in OnDestroy. The status bars move toward their targets one
 * tick per call of UpdateSliderToSetStatus, which StartUpSliderToSetStatus repeats once per frame
 * until both bars settle, while drops build running totals shown in the labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIRoot_S201_Quest : MonoBehaviour
{
    private static UIRoot_S201_Quest _instance = null;
    public static UIRoot_S201_Quest instance
    {
        get
        {
            return UIRoot_S201_Quest._instance;
        }
    }
    [SerializeField]
    private UISlider _lifeBar;
    [SerializeField]
    private UISprite _lifeBarSprite;
    [SerializeField]
    private UISlider _lifeRedBar;
    [SerializeField]
    private UILabel _lifeLabel;
    [SerializeField]
    private UISlider _manaBar;
    [SerializeField]
    private UILabel _manaLabel;
    [SerializeField]
    private UISlider _winCondtimeBar;
    [SerializeField]
    private GameObject _winCondEnemyCount;
    [SerializeField]
    private UILabel _winCondEnemyCountLabel;
    [SerializeField]
    private UILabel _winCondLabel;
    [SerializeField]
    private UIButton _menuButton;
    [SerializeField]
    private UIButton _pauseButton;
    [SerializeField]
    private UISprite _pauseBackground;
    [SerializeField]
    private UILabel _002_Card;
    [SerializeField]
    private UILabel _003_Skill;
    [SerializeField]
    private UILabel _004_Money;
    [SerializeField]
    private UIButton _leaderSkill;
    [SerializeField]
    private CardContainer _cardContainer;
    [SerializeField]
    public GameObject _winTarget;
    [SerializeField]
    public UISprite _colorPanel;
    [SerializeField]
    private UILabel _summonLimit;
    [SerializeField]
    private UILabel _areaLimit;
    [SerializeField]
    private UIButton _speedUpButton;
    [SerializeField]
    public UISprite _pause;
    private float localLife;
    private float localMana;
    private int _dropItem;
    private int _dropCard;
    private int _dropSkill;
    private int _dropVm;
    private int _dropEp;
    private int _dropLp;
    private int _dropFp;
    private bool _isPause;
    
    public UIButton menuButton
    {
        get
        {
            return this._menuButton;
        }
    }
    public UIButton pauseButton
    {
        get
        {
            return this._pauseButton;
        }
    }
    public UISprite pauseBackground
    {
        get
        {
            return this._pauseBackground;
        }
    }
    public CardContainer cardContainer
    {
        get
        {
            return this._cardContainer;
        }
    }
    public UIButton speedUpButton
    {
        get
        {
            return this._speedUpButton;
        }
    }
    public bool isPause
    {
        get
        {
            return this._isPause;
        }
        set
        {
            this._isPause = value;
        }
    }
    
    /// <summary>
    /// Resets every bar and counter label so the HUD starts empty, with the life bar green.
    /// </summary>
    private void Start()
    {
        this._lifeBar.sliderValue = 0f;
        this._lifeRedBar.sliderValue = 0f;
        this._manaBar.sliderValue = 0f;
        this._winCondtimeBar.sliderValue = 0f;
        this._winCondLabel.text = string.Empty;
        this._menuButton.isEnabled = false;
        this._manaLabel.text = string.Empty;
        this._lifeLabel.text = string.Empty;
        this._002_Card.text = "0";
        this._003_Skill.text = "0";
        this._004_Money.text = "0";
        this._leaderSkill.isEnabled = false;
        this._lifeBarSprite.color = new Color(0f, 1f, 0f, 1f);
    }
    
    private void Update()
    {
        // The overlay is toggled only when its active state differs from isPause, so setting the
        // flag alone shows or hides it on the next frame.
        if (this.isPause != this._pause.gameObject.active) {
            this._pause.gameObject.SetActiveRecursively(this.isPause);
        }
    }
    
    private void Awake()
    {
        if (UIRoot_S201_Quest._instance == null) {
            UIRoot_S201_Quest._instance = this;
        } else {
            // A second copy destroys its own object and leaves the first in place.
            UnityEngine.Object.Destroy(base.gameObject);
            return;
        }
    }
    
    private void OnDestroy()
    {
        // Only the registered copy clears the static, so destroying a duplicate leaves the
        // instance intact.
        if (UIRoot_S201_Quest._instance == this) {
            UIRoot_S201_Quest._instance = null;
        }
    }
    
    public void SetSummonLimit(bool isShow, int restCount)
    {
        this._summonLimit.gameObject.SetActiveRecursively(isShow);
        if (isShow) {
            // A positive count shows in white how many more units may be summoned; zero or less
            // shows the limit-reached text in red.
            if (restCount > 0) {
                this._summonLimit.text = restCount.ToString() + "体召喚可能";
                this._summonLimit.color = Color.white;
            } else {
                this._summonLimit.text = "召喚数限界";
                this._summonLimit.color = Color.red;
            }
        }
    }
    
    public void SetAreaLimit(bool isLimit)
    {
        this._areaLimit.gameObject.SetActiveRecursively(isLimit);
    }
    
    public void SetLeaderSkillEnable(bool value)
    {
        if (value) {
            // Enabling still keeps the leader skill off once it has been used.
            this._leaderSkill.isEnabled = !TDQuestManager.instance.userData.isLeaderSkillUsed;
        } else {
            this._leaderSkill.isEnabled = false;
        }
    }
    
    public void setButtonActive(bool value)
    {
        this.SetLeaderSkillEnable(value);
        this._menuButton.isEnabled = value;
        this._pauseButton.isEnabled = value;
        this._speedUpButton.isEnabled = value;
    }
    
    public void AddDropSol(S201_DropItemData drop)
    {
        // Only positive amounts are added; of the four totals only vm is shown, in the money
        // label.
        if (drop.vm > 0) {
            this._dropVm += drop.vm;
        }
        if (drop.ep > 0) {
            this._dropEp += drop.ep;
        }
        if (drop.lp > 0) {
            this._dropLp += drop.lp;
        }
        if (drop.fp > 0) {
            this._dropFp += drop.fp;
        }
        this._004_Money.text = string.Empty + this._dropVm.ToString();
    }
    
    public void AddDropItem(S201_DropItemData drop)
    {
        // Each drop adds at most one to each counter, whatever its ids; the item count is not
        // shown here.
        if (drop.itemId > 0) {
            this._dropItem++;
        }
        if (drop.cardId > 0) {
            this._dropCard++;
        }
        if (drop.skillId > 0) {
            this._dropSkill++;
        }
        this._002_Card.text = string.Empty + this._dropCard.ToString();
        this._003_Skill.text = string.Empty + this._dropSkill.ToString();
    }
    
    public void setColorPanelActive(bool value)
    {
        this._colorPanel.gameObject.SetActiveRecursively(value);
    }
    
    public void setCardTouchEnable(bool value, bool isBlackout)
    {
        if (isBlackout) {
            // With blackout on, the colour panel is shown while card touch is off and hidden while
            // it is on.
            this._colorPanel.gameObject.SetActiveRecursively(!value);
        }
        this._cardContainer.SetCardTouchEnable(value);
    }
    
    public IEnumerator StartUpSliderToSetStatus(S201_QuestUserData qud, float duration = 2f)
    {
        // Each frame moves the bars by 0.02 until both settle, so a bar going from 0 to 1 needs
        // about 50 frames; the red bar then jumps to the life bar.
        while (!this.UpdateSliderToSetStatus(qud, 0.02f)) {
            yield return 0;
        }
        this._lifeRedBar.sliderValue = this._lifeBar.sliderValue;
        yield break;
    }
    
    public bool UpdateSliderToSetStatus(S201_QuestUserData qud, float tick = 0.02f)
    {
        bool manaReady = false;
        bool lifeReady = false;
        float value = 0f;
        // The passed data is changed: mana is capped at its maximum and life below zero is raised
        // to zero.
        if (qud.mana > qud.manaMax) {
            qud.mana = qud.manaMax;
        }
        value = qud.mana / qud.manaMax;
        this._manaLabel.text = ((int)qud.mana).ToString() + "/" + ((int)qud.manaMax).ToString();
        // Each call steps a bar by tick toward its target and clamps it so it lands exactly on the
        // target, which lets a later call reach the equal branch; e.g. 0.50 toward 0.45 goes 0.48,
        // 0.46, 0.45, then reports ready on the next call.
        if (this._manaBar.sliderValue > value) {
            this._manaBar.sliderValue -= tick;
            if (this._manaBar.sliderValue < value) {
                this._manaBar.sliderValue = value;
            }
        } else if (this._manaBar.sliderValue < value) {
            this._manaBar.sliderValue += tick;
            if (this._manaBar.sliderValue > value) {
                this._manaBar.sliderValue = value;
            }
        } else {
            manaReady = true;
        }
        if (qud.life < 0f) {
            qud.life = 0f;
        }
        value = Mathf.Clamp01(qud.life / qud.lifeMax);
        // Below half life r is 1 - 0.8 × value with g 1 and b 0.2, so 0.25 gives r 0.8 and the bar
        // turns yellower as life drops; from half up it is a fixed green.
        if (value < 0.5f) {
            float redVal = value * 0.8f;
            float r = 0.8f - redVal + 0.2f;
            float g = 1f;
            float b = 0.2f;
            float alpha = 1f;
            if (value < 0.15f) {
                // Below 15 percent, alpha is sin² of 5 × time, blinking between 0 and 1 about
                // every 0.63 seconds.
                alpha = Mathf.Sin(5f * Time.time) * Mathf.Sin(5f * Time.time);
            }
            this._lifeBarSprite.color = new Color(r, g, b, alpha);
        } else {
            this._lifeBarSprite.color = new Color(0.2f, 1f, 0.2f);
        }
        this._lifeLabel.text = ((int)qud.life).ToString() + "/" + ((int)qud.lifeMax).ToString();
        if (this._lifeBar.sliderValue > value) {
            this._lifeBar.sliderValue -= tick;
            if (this._lifeBar.sliderValue < value) {
                this._lifeBar.sliderValue = value;
            }
        } else if (this._lifeBar.sliderValue < value) {
            this._lifeBar.sliderValue += tick;
            if (this._lifeBar.sliderValue > value) {
                this._lifeBar.sliderValue = value;
            }
        } else {
            // The red bar only falls, at a fifth of the tick per call and only while the life bar
            // is settled below it, so it trails a drop; the life bar counts as ready even while
            // the red bar is still falling.
            if (this._lifeBar.sliderValue < this._lifeRedBar.sliderValue) {
                this._lifeRedBar.sliderValue -= tick / 5f;
            }
            lifeReady = true;
        }
        // True only when neither bar moved in this call.
        return manaReady && lifeReady;
    }
    
    public void UpdateWinCond(float time, float maxTime)
    {
        // The win target is shown once time is positive and is not hidden again here.
        if (time > 0f && this._winTarget != null) {
            this._winTarget.SetActiveRecursively(true);
        }
        TDQuestManager questMng = TDQuestManager.instance;
        S201_QuestUserData ud = TDQuestManager.instance.userData;
        // Remaining enemies are the total minus kills.
        this._winCondEnemyCountLabel.text = string.Format("{0}", questMng.totalEnemyCount - questMng.killCount);
        // The time bar is hidden first and shown again only when a win condition is a time-out,
        // filled with time over maxTime, e.g. 30 of 120 gives 0.25.
        this._winCondtimeBar.gameObject.SetActiveRecursively(false);
        foreach (EndInfo info in questMng.endInfo) {
            EndType t = (EndType)info.type;
            if (t == EndType.Win) {
                EndTriggerType triggerType = (EndTriggerType)info.triggerType;
                switch (triggerType) {
                case EndTriggerType.EnemyAnnihilation:
                    break;
                case EndTriggerType.AllyAnnihilation:
                    // Shows the allies still left as the condition's value minus the dead count;
                    // enemy annihilation, boss, life-out and unlisted triggers change nothing
                    // here.
                    this._winCondLabel.text = string.Format("味方残り{0}", info.value - questMng.deadCount);
                    break;
                case EndTriggerType.BossSubjugation:
                    break;
                case EndTriggerType.PlayerLifeOut:
                    break;
                case EndTriggerType.TimeOut:
                    this._winCondtimeBar.gameObject.SetActiveRecursively(true);
                    float value = time / maxTime;
                    this._winCondtimeBar.sliderValue = value;
                    break;
                }
            }
        }
    }
}
