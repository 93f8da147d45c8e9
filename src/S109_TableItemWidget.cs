/*
 * Draws one row of the present grid. The container passes a PresentInfo through SetItemContent,
 * and the setter marks the row dirty when the value changes. Update redraws once per change while
 * the row is active. The redraw picks one of three visuals by reward type: a card texture, a skill
 * icon, or an atlas sprite scaled per type. A tap forwards the row to the parent S109_PresentList
 * as "OnSelect".
 */
using UnityEngine;

public class S109_TableItemWidget : TDUITableItemWidget
{
	public UILabel itemname;
	public UILabel message;
	public UILabel num;
	public UISprite icon;
	public SkillDetailIcon skillIcon;
	public UIAtlas atlasIcon;
	public UITextureCard card;
	private ProtocolService.PresentInfo _present;
	/// <summary>
	/// Starts as true so the first Update after creation draws the row.
	/// </summary>
	private bool _isDirty = true;

	public ProtocolService.PresentInfo present
	{
		get
		{
			return this._present;
		}
		set
		{
			// Assigning an equal value does not trigger a redraw.
			if (this._present != value)
			{
				this._present = value;
				this._isDirty = true;
			}
		}
	}

	public override void SetItemContent(object content)
	{
		// Content that is not a PresentInfo becomes null, which Update draws as an empty row.
		this.present = (content as ProtocolService.PresentInfo);
	}

	private void OnEnable()
	{
		// Reactivation forces a redraw, even if the present did not change while the row was
		// inactive.
		this._isDirty = true;
	}

	private void OnDisable()
	{
		this._isDirty = false;
	}

	private void Update()
	{
		if (!this._isDirty)
		{
			return;
		}
		// The flag is cleared before drawing, so each change produces exactly one redraw.
		this._isDirty = false;
		if (this.present != null)
		{
			RewardType type = (RewardType)this.present.itemType;
			this.num.text = this.present.itemNum.ToString();
			this.message.text = this.present.reason;
			if (type == RewardType.Card)
			{
				this.icon.gameObject.SetActiveRecursively(false);
				this.skillIcon.gameObject.SetActiveRecursively(false);
				// The previous card's texture is unloaded before the row is shown and the new card
				// is loaded.
				this.card.UnloadTexture();
				this.card.gameObject.SetActiveRecursively(true);
				this.itemname.text = CardMap.GetCard(this.present.itemId).cardName;
				this.card.LoadTexture(this.present.itemId, Card.CardSize.S, false);
			}
			else if (type == RewardType.Item || type == RewardType.Skill)
			{
				this.icon.gameObject.SetActiveRecursively(false);
				this.card.UnloadTexture();
				this.card.gameObject.SetActiveRecursively(false);
				this.skillIcon.gameObject.SetActiveRecursively(true);
				// Item and Skill presents both show the skill whose id is the item's value.
				ItemMap item = ItemMap.GetItem(this.present.itemId);
				SkillMap skill = SkillMap.GetSkill(new int?(item.value));
				this.skillIcon.skillId = skill.skillId;
				this.itemname.text = type.Name(this.present);
			}
			else
			{
				this.icon.gameObject.SetActiveRecursively(true);
				this.card.UnloadTexture();
				this.card.gameObject.SetActiveRecursively(false);
				this.skillIcon.gameObject.SetActiveRecursively(false);
				this.itemname.text = type.Name(this.present);
				// Only types that are not skills switch to atlasIcon; skill sprites keep the atlas
				// the icon already has.
				if (!type.IsSkill(this.present))
				{
					this.icon.atlas = this.atlasIcon;
				}
				this.icon.spriteName = type.IconName(this.present);
				Vector3 vector = type.IconSize(this.present);
				// Only x and y come from IconSize; the current z scale is kept.
				vector.z = this.icon.transform.localScale.z;
				this.icon.transform.localScale = vector;
			}
		}
		else
		{
			this.skillIcon.gameObject.SetActiveRecursively(false);
			this.icon.gameObject.SetActiveRecursively(false);
			this.card.UnloadTexture();
			this.card.gameObject.SetActiveRecursively(false);
			// A null present hides all three visuals and empties all three labels.
			this.itemname.text = (this.message.text = (this.num.text = string.Empty));
		}
	}

	private void OnSelect()
	{
		S109_PresentList s109_PresentList = NGUITools.FindInParents<S109_PresentList>(base.gameObject);
		if (s109_PresentList != null)
		{
			s109_PresentList.SendMessage("OnSelect", this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
