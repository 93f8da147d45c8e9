/*
 * Drives one card slot on a deck screen that can be dragged and dropped onto other slots or
 * containers. The card property fills the slot's labels and texture whenever a card is assigned.
 * OnDragItem lifts the slot to DragDropRoot and moves it with the touch. OnDropItem swaps cards
 * with another slot it lands on and reparents the slot. mTrans is set in OnAwakeScene and must
 * exist before any drag.
 */
using System;
using UnityEngine;

public class S104_DragDropItem : MonoBehaviour
{
	public GameObject settings;

	private TDCardData _card;

	private Transform mTrans;

	private bool mIsDragging;

	private Transform mParent;

	/// <summary>
	/// Assigning a non-null card rewrites the level, attribute, stats and skill labels, showing a
	/// fixed text when no skill is found, and loads an L-size texture. Assigning null leaves the
	/// display as it was.
	/// </summary>
	public TDCardData card
	{
		get
		{
			return _card;
		}
		set
		{
			_card = value;
			if (_card != null)
			{
				base.transform.Find("Level").GetComponentInChildren<UILabel>().text = string.Format("LV.{0}", _card.level);
				base.transform.Find("Attribute").GetComponentInChildren<UILabel>().text = _card.atkTypeName;
				base.transform.Find("Status").GetComponentInChildren<UILabel>().text = string.Format("攻{0}/HP{1}", _card.atk, _card.hp);
				SkillMap skill = SkillMap.GetSkill(_card.normalSkId);
				if (skill != null)
				{
					base.transform.Find("Skill").GetComponentInChildren<UILabel>().text = skill.skillName;
				}
				else
				{
					base.transform.Find("Skill").GetComponentInChildren<UILabel>().text = "無";
				}
				// A role 1 card also updates the deck builder's skill label with its leader skill.
				if (_card.role == 1)
				{
					S104_CardBuildDeck buildDeck = UnityEngine.Object.FindObjectOfType(typeof(S104_CardBuildDeck)) as S104_CardBuildDeck;
					if (buildDeck != null)
					{
						SkillMap leaderSkill = SkillMap.GetSkill(_card.leaderSkillId);
						buildDeck.skillLabel.text = leaderSkill != null ? leaderSkill.skillName : "無";
					}
				}
				Card cardView = base.transform.GetComponentInChildren<Card>();
				if (cardView != null)
				{
					cardView.LoadTexture(_card.cardId, new Vector2(100f, 125f), Card.CardSize.L, false);
				}
			}
		}
	}

	private void UpdateTable()
	{
		UITable table = NGUITools.FindInParents<UITable>(base.gameObject);
		if (table != null)
		{
			table.repositionNow = true;
		}
	}

	/// <summary>
	/// Ends a drag. If the slot lands on another slot, the two cards swap. For example, A holds X
	/// with role 1 and B holds Y with role 0; dropping A on B gives B card X with role 0 and A card
	/// Y with role 1. The slot is then reparented to a hit container, or else back to its original
	/// parent.
	/// </summary>
	private void OnDropItem()
	{
		mIsDragging = false;
		Collider hitCollider = UICamera.lastHit.collider;
		DragDropContainer dragDropContainer = ((!(hitCollider != null)) ? null : hitCollider.gameObject.GetComponent<DragDropContainer>());
		if (base.collider != hitCollider)
		{
			S104_DragDropItem otherItem = ((!(hitCollider != null)) ? null : hitCollider.gameObject.GetComponent<S104_DragDropItem>());
			if (otherItem != null)
			{
				card = otherItem.ChangeCardData(card);
			}
		}
		// Z is zeroed and the collider re-enabled so the slot is hittable again, then the table is
		// asked to reposition.
		if (dragDropContainer != null)
		{
			mTrans.parent = dragDropContainer.transform;
		}
		else
		{
			mTrans.parent = mParent;
		}
		Vector3 localPosition = mTrans.localPosition;
		localPosition.z = 0f;
		mTrans.localPosition = localPosition;
		if (base.collider != null)
		{
			base.collider.enabled = true;
		}
		UpdateTable();
		BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
	}

	private void OnAwakeScene()
	{
		mTrans = base.transform;
	}

	/// <summary>
	/// The first call starts the drag: it disables the collider, remembers the parent, and moves
	/// the slot under DragDropRoot. Later calls move it to the touch's world point at its current
	/// depth.
	/// </summary>
	private void OnDragItem(CommonTouchEvent e)
	{
		if (!mIsDragging)
		{
			mIsDragging = true;
			// With its own collider off, UICamera.lastHit at drop time reports whatever lies
			// beneath the dragged slot.
			Collider collider = base.collider;
			if (collider != null)
			{
				collider.enabled = false;
			}
			mParent = mTrans.parent;
			mTrans.parent = DragDropRoot.root;
			if (mTrans.parent != null)
			{
				Vector3 localPosition = mTrans.localPosition;
				localPosition.z = mTrans.parent.localPosition.z;
				mTrans.localPosition = localPosition;
				mTrans.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			Vector3 position = e.commonTouch.viewCamera.ScreenToWorldPoint(e.touchPoint);
			position.z = mTrans.position.z;
			mTrans.position = position;
		}
	}

	private void OnTap()
	{
		settings.SendMessage("OnDeckChange", _card, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Shows cardData in this slot and returns the card it held before. When both are non-null,
	/// their role values are swapped first, so the role stays with the slot.
	/// </summary>
	public TDCardData ChangeCardData(TDCardData cardData)
	{
		TDCardData result = _card;
		if (cardData != null && result != null)
		{
			int role = cardData.role;
			cardData.role = result.role;
			result.role = role;
		}
		card = cardData;
		return result;
	}
}
