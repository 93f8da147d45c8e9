/*
 * Shows a card's stats after an operation and marks in orange each stat that differs from the
 * card's earlier state. SetCardData fills the labels, cost, attack type, rarity, skill names,
 * particles and the large card image from the "after" card. It compares each field with the
 * "before" card, and a null "after" clears the whole view. Start prepares the card widget and
 * loads the image only if data arrived earlier and no load has started. OnRemoveScene frees the
 * image while scene changes are locked.
 */
using UnityEngine;

public class S104_CardDetailAfterSynth : MonoBehaviour
{
    public UILabel      nameLabel;
	public UILabel      levelLabel;
    public UILabel      expLabel;
    public UILabel      atkLabel;
    public UILabel      hpLabel;
    public UILabel      normalSkillLabel;
    public UILabel      leaderSkillLabel;
	public BitmapNumber	costNumber;
	public S104_UIAtkType atkType;
	public S104_UIRarity rarity;
    public UICard card;
	public UIButton selectButton;
	public UILabel selectButtonLabel;
    public GameObject[] particles;
    public Vector3 unitPosition = new Vector3(-180, -275, 0);
    /// <summary>
    /// Last card shown; its seqId lets SetCardData skip a repeat call for the same card.
    /// </summary>
    private TDCardData _afterData;
    public delegate void OnChangeCard(TDCardData card);
    public OnChangeCard onChangeCard;
    /// <summary>
    /// When true the level reads "level/maxLv", otherwise only the level.
    /// </summary>
    public bool isShowMaxLevel = false;
    /// <summary>
    /// Set once a texture load has started, so Start does not load the image a second time after
    /// SetCardData already did.
    /// </summary>
    private bool isLoad = false;

    void Start()
    {
        if (card != null)
        {
            card.setCardSize(Card.CardSize.L);

            if(card.selected != null)
                card.selected.enabled = false;
            if (card.used != null)
                card.used.enabled = false;

            // Covers SetCardData running before Start; the image is loaded here with the size that
            // was just set.
            if (!isLoad && _afterData != null)
			{
				isLoad = true;
				card.LoadTexture(_afterData, Card.CardSize.L);
            }
        }
    }
	
    public void OnStartScene()
    {
		if(card!=null)
	        card.gameObject.SetActiveRecursively(true);
    }
	
    public void OnRemoveScene()
    {
        // Unload runs between the scene manager's lock and unlock calls, so no scene change starts
        // while the texture is being released.
        TDSceneManager.instance.LockSceneChange();

        Unload();

        TDSceneManager.instance.UnlockSceneChange();
    }

    public void Unload()
    {
        if(card!=null)
            card.UnloadTexture();
    }

    public void SetCardData(TDCardData before, TDCardData after)
    {
        // Same seqId counts as the same card, and the call returns without touching the view.
        // Example: two calls with after.seqId 7 refresh only once. A null "after" always gets past
        // this check, and clearing _afterData lets the next real card through.
        if (after != null && _afterData != null && _afterData.seqId == after.seqId)
        {
            return;
        }

        _afterData = after;

		if (after != null)
		{
			nameLabel.text  = after.cardName;

			if (isShowMaxLevel)
			{
				// "before" is read without a null check, so it must be non-null whenever "after"
				// is. NGUI colour tags wrap a changed value, for example level 10 to 12 with maxLv
				// 50 gives "[FF8800]12/50[FFFFFF]", and an unchanged level stays "12/50".
				levelLabel.text = before.level != after.level ? string.Format("[FF8800]{0}/{1}[FFFFFF]", after.level, after.maxLv) : string.Format("{0}/{1}", after.level, after.maxLv);
			}
			else
			{
				levelLabel.text = before.level != after.level ? string.Format("[FF8800]{0}[FFFFFF]", after.level) : string.Format("{0}", after.level);
			}
			expLabel.text = before.exp != after.exp ? "[FF8800]" + after.exp + "[FFFFFF]" : after.exp.ToString();
			atkLabel.text = before.atk != after.atk ? "[FF8800]" + after.atk + "[FFFFFF]" : after.atk.ToString();
			hpLabel.text = before.hp != after.hp ? "[FF8800]" + after.hp + "[FFFFFF]" : after.hp.ToString() ;
			costNumber.SetValue(after.summonCost);
			atkType.atkType = (AtkType)after.atkType;
			rarity.rarity = (Rarity)after.rarity;
			// A skill id with no SkillMap entry leaves the matching label empty.
			SkillMap skill = SkillMap.GetSkill(after.leaderSkillId);
			if (skill != null)
			{
				leaderSkillLabel.text = skill.skillName;
			}
			else
			{
				leaderSkillLabel.text = string.Empty;
			}
            skill = SkillMap.GetSkill(after.normalSkId);
			if(skill!=null)
			{
				normalSkillLabel.text = skill.skillName;
			}
			else
			{
				normalSkillLabel.text = string.Empty;
			}

            // Particles are on only when the level changed.
            if (particles != null)
                foreach (GameObject am in particles)
                    am.SetActiveRecursively(before.level != after.level);

            if (card != null)
            {
                card.gameObject.SetActiveRecursively(true);
				// Marks the load as started so Start won't repeat it.
				isLoad = true;
                card.LoadTexture(after, Card.CardSize.L);
            }

            // Listeners are told about the change only for a non-null card.
            if (onChangeCard != null)
                onChangeCard(after);
		}
		else
		{
			// A null card empties every label, hides the particles, shows cost 0, and unloads and
			// hides the card image.
			nameLabel.text = normalSkillLabel.text = leaderSkillLabel.text = hpLabel.text = atkLabel.text = expLabel.text = levelLabel.text = string.Empty;

            if (particles != null)
                foreach (GameObject am in particles) am.SetActiveRecursively(false);
			
			costNumber.SetValue(0);

            if (card != null)
            {
                card.UnloadTexture();
                card.gameObject.SetActiveRecursively(false);
            }
		}
    }
}
