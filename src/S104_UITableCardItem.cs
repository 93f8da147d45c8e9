/*
 * Binds one card's data to a draggable deck slot and lets slots swap cards by drag and drop.
 * Setting card fills the level, attack type, atk, hp, rarity and skill widgets and loads the card
 * texture sized to the collider. For a leader card it also writes the leader skill into the deck
 * builder's label; null hides the status and unloads the texture. OnDragItem moves the slot under
 * DragDropRoot on the first drag event and follows the touch afterwards. OnDropItem restores the
 * parent, exchanges cards and roles with the slot it landed on through ChangeCardData, and asks
 * the parent table to reposition.
 */
using UnityEngine;

public class S104_UITableCardItem : MonoBehaviour
{
	public GameObject					settings;
	public GameObject					cardStatus;
	public GameObject					selectCard;
	public S104_UIAtkType			atkType;
	public S104_UIRarity			rarity;
	public UILabel						level;
	public UILabel						atk;
	public UILabel						hp;
	public UILabel						skill;
	public Card							cardscript;
	public UISprite						_levelBG;
	TDCardData							_card;

	public TDCardData card
	{
		set
		{
			_card = value;
			if (_card != null) {
				if (cardStatus != null) {
					cardStatus.SetActiveRecursively (true);
				}
				if (level != null) {
					if (_levelBG != null) {
						var scale = _levelBG.transform.localScale;
						// Single-digit levels get a narrower badge: level 9 uses width 48, and
						// level 10 and above use 68.
						if (_card.level < 10) 
						{
							scale.x = 48.0f;
						} 
						else 
						{
							scale.x = 68.0f;
						}
						_levelBG.transform.localScale = scale;
					}
					level.text = string.Format ("{0}", _card.level);
				}

				if (atkType != null) {
					atkType.atkType = (AtkType)_card.atkType;
				}
				if (atk != null) {
					atk.text = string.Format ("攻{0}", _card.atk);
				}
				if (hp != null) {
					hp.text = string.Format ("HP{0}", _card.hp);
				}
				if (rarity != null) {
					rarity.rarity = (Rarity)_card.rarity;
				}

				// スキル
				var skillData	= SkillMap.GetSkill (_card.normalSkId);
				if (skill != null) {
					if (skillData != null) {
						skill.text = skillData.skillName;
					} else {
						skill.text = "無";
					}
				}

				// A leader is detected by role 1, and the deck builder is found by a scene-wide
				// search.
				if (_card.role == 1) { // 1:Leader
					var _deckSelector = GameObject.FindObjectOfType (typeof(S104_CardBuildDeck)) as S104_CardBuildDeck;
					if (null != _deckSelector) {
						var leaderSkillData = SkillMap.GetSkill (_card.leaderSkillId);
						_deckSelector.skillLabel.text = leaderSkillData != null ? leaderSkillData.skillName : "無";
					}
				}

				if (cardscript != null) {
					// The texture is loaded only when this object has a BoxCollider, whose size
					// gives the texture dimensions.
					var bc = base.collider as BoxCollider;
					if (bc != null) {
						cardscript.LoadTexture (_card.cardId,
						new Vector2 (bc.size.x, bc.size.y), 
						Card.CardSize.L, 
						false);

						if (selectCard != null) {
							selectCard.SetActiveRecursively (false);
						}
					}
				}
			} else {
				if (cardStatus != null) {
					cardStatus.SetActiveRecursively (false);
				}
				if (cardscript != null) {
					cardscript.UnloadTexture ();
				}

				if (selectCard != null) {
					// An empty slot shows its selection marker only while its parent object is
					// active.
					selectCard.SetActiveRecursively (transform.parent.gameObject.active);
				}
			}
		}
		get
		{
			return _card;
		}
	}

	void UpdateTable ()
	{
		var table = NGUITools.FindInParents<UITable>(gameObject);

		if (table != null) {
			table.repositionNow = true;
		}
	}

	void OnDropItem ()
	{
		// Clears the child-drag flag that OnDragItem set on the settings object.
		var settings = this.settings.GetComponent<S104_CardSelectorSettings>();

		if (settings != null) {
			settings.isChildDragging = false;
		}

		mIsDragging	= false;
		var collider		= UICamera.lastHit.collider;
		var dropContainer = collider != null ? collider.gameObject.GetComponent<DragDropContainer>() : null;

		// 接触先と自身が違う場合処理をする
		if (base.collider != collider) {		// 画面外の場合もここ
			var hitItemCard = collider != null ? collider.gameObject.GetComponent<S104_UITableCardItem>() : null;
			if (hitItemCard != null) {
				// The target slot takes this slot's card and returns its own, which this slot then
				// shows, so the two slots exchange cards.
				card = hitItemCard.ChangeCardData (card);
			}
		}


		if (dropContainer != null)
		{
			// Dropping on a DragDropContainer reparents the slot there; otherwise it returns to
			// the parent saved when the drag began.
			mTrans.parent = dropContainer.transform;
		}
		else
		{
			mTrans.parent = mParent;
		}

		// 2Dなのでz座標は0に戻す
		var pos = mTrans.localPosition;
		pos.z = 0f;
		mTrans.localPosition = pos;
		

		if (base.collider != null) {
			// Re-enables the collider that was turned off when the drag began, so the slot can be
			// tapped and hit again.
			base.collider.enabled = true;
		}

		// Flags the enclosing table to reposition, then tells children to check their new parent.
		UpdateTable ();

		BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
	}
	
	Transform mTrans;
	bool			mIsDragging = false;

	void Awake()
	{
		mTrans = base.transform;
	}

	Transform mParent;

	void OnDragItem (CommonTouchEvent e)
	{
		// The first drag event only detaches the slot; later events move it.
		if (!mIsDragging) {

			var settings = this.settings.GetComponent<S104_CardSelectorSettings>();
			if (settings != null)
			{
				settings.isChildDragging = true;
			}

			mIsDragging = true;

			var collider = base.collider;

			// Turned off while dragging so the drop hit test in OnDropItem can report what lies
			// under the slot.
			if (collider != null)
				collider.enabled = false;

			// Remembers the current parent so OnDropItem can put the slot back if it is not
			// dropped on a container.
			mParent = mTrans.parent;		// 親を控えておく（ドラッグ終了後に親をセットしなおす）

			mTrans.parent = DragDropRoot.root;

			if (mTrans.parent != null) {
				Vector3 pos = mTrans.localPosition;
				pos.z = mTrans.parent.localPosition.z;
				mTrans.localPosition = pos;
				mTrans.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
			}
		}
		else {
			// Converts the touch point to world space but keeps the slot's current z.
			var wPos = e.commonTouch.viewCamera.ScreenToWorldPoint(e.touchPoint);
			wPos.z = mTrans.position.z;
			mTrans.position = wPos;
		}
	}

	void OnTap ()
	{
		TDSoundManager.Instance.PlaySE ( UISound.SE_TapSound, false );	// タップ音
		// Sends this slot's card, which may be null, to an OnDeckChange handler on the settings
		// object if it has one.
		settings.SendMessage ("OnDeckChange", _card, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Returns this slot's previous card. When both cards exist, their role values are swapped
	/// first so each role stays with its slot. For example, a leader moved out of slot A leaves
	/// role 1 with the card placed into A.
	/// </summary>
	public TDCardData ChangeCardData (TDCardData cardData)
	{
		TDCardData dropCardData = _card;

		// 役割を入れ替える
		if (cardData != null && dropCardData != null) {
			int studDropItemCardRole = cardData.role;
			cardData.role = dropCardData.role;
			dropCardData.role = studDropItemCardRole;
		}

		card = cardData;
		
		return dropCardData;
	}
}
