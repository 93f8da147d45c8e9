/*
 * Base for tutorial guidance scripts, which act through a controller because the class has no
 * MonoBehaviour base. The constructor hooks the card container's added-card callback. Initialize
 * stores the controller, loads the billboard shader, registers CoLateUpdate and then calls the
 * OnInitializeGuidance hook. touchableCard and SetTouchableAtkType gray out cards that cannot be
 * touched. Cards that have no texture sprite yet set _isDirty, so CoLateUpdate reapplies the
 * shader and tint on a later frame. The protected helpers read the controller, so Initialize must
 * have run first.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tutorial_QuestBattle_Guidance {

	#region プロパティ
	public Tutorial_QuestBattle_TutorialController controller { get; private set; }
	#endregion

	#region 変数

	private Shader _cardShader;
	private static readonly Color DisabledColor = new Color(0.5f, 0.5f, 0.5f, 1);
	/// <summary>
	/// Set when a card is added or when a card had no texture sprite while being tinted;
	/// CoLateUpdate consumes it.
	/// </summary>
	private bool _isDirty;
	/// <summary>
	/// Last value given to touchableCard; SetTouchableAtkType reads it to decide whether the listed
	/// types are the exceptions to an all-on or an all-off state.
	/// </summary>
	private bool _touchableCard = true;

	#endregion

	#region メソッド

	public Tutorial_QuestBattle_Guidance() {
		// カードを描く順番の影響により、カード画像が上から下に切り替えられる場合があるのを対応するためのコード
		Tutorial_QuestBattle_UIRoot_Quest.instance.cardContainer.onAddedCard = OnAddedCard;
	}

	public void Initialize(Tutorial_QuestBattle_TutorialController controller) {
		Debug.LogWarning("OnInitialize");
		this.controller = controller;

		_cardShader = Shader.Find("Custom/TDBillboardShader");
		UpdateManager.AddLateUpdate(controller, 0, CoLateUpdate);

		OnInitializeGuidance();
	}

	protected NaviMessage naviMessage { get { return controller.naviMessage; } }
	protected NaviArrow naviArrow { get { return controller.naviArrow; } }
	protected NaviCharacter naviCharacter { get { return controller.naviCharacter; } }
	protected Tutorial_QuestBattle_P001_LoadAsset questPhase001 { get {return controller.questPhase001; } }
	protected Tutorial_QuestBattle_P002_PreStart questPhase002 { get {return controller.questPhase002; } }
	protected Tutorial_QuestBattle_P003_Playing questPhase003 { get {return controller.questPhase003; } }

	/// <summary>
	/// Converts the grid cell to a world position through Grid, then into the battle area's local
	/// space.
	/// </summary>
	protected Vector3 GetGridLocalPosition(int x, int y) {
		return Tutorial_QuestBattle_Area.instance.gameObject.transform.InverseTransformPoint(Grid.GridLocaleToWorldPosition(new Vector2(x, y), 0));
	}
	/// <summary>
	/// tweenersがすべて終了したら終了するコルーチンを返す。
	/// </summary>
	/// <remarks>
	/// 使い方<br/>
	/// yield return controller.StartCoroutine(CoWaitTweenFinished(tweeners));
	/// </remarks>
	/// <param name="tweeners"></param>
	protected Coroutine WaitForTweenFinished(IEnumerable<UITweener> tweeners) {
		return controller.StartCoroutine(CoWaitTweenFinished(tweeners));
	}

	/// <summary>
	/// Checks every frame and stops once each tweener is null or disabled; it always yields at
	/// least one frame, even for an empty collection.
	/// </summary>
	private IEnumerator CoWaitTweenFinished(IEnumerable<UITweener> tweeners) {
		bool isContinue = true;
		while (isContinue) {
			isContinue = false;
			foreach (UITweener tweener in tweeners) {
				if (tweener != null && tweener.enabled) {
					isContinue = true;
					break;
				}
			}
			yield return 0;
		}
	}

	protected virtual void OnInitializeGuidance() {
	}
	#endregion

	#region 関数

	protected bool touchableCard {
		set {
			_touchableCard = value;
			Tutorial_QuestBattle_UIRoot_Quest.instance.cardContainer.SetCardTouchEnable(value);
			foreach (Card card in Tutorial_QuestBattle_UIRoot_Quest.instance.cardContainer.cardList) {
				card.touchEnabled = value;
				if (card.textureSprite != null) {
					if (value)
						card.textureSprite.renderer.material.color = Color.white;
					else
						card.textureSprite.renderer.material.color = DisabledColor;
				} else {
					// The card has no texture yet, so the tint is left for CoLateUpdate to apply
					// once the texture sprite exists.
					_isDirty = true;
				}
			}
		}
	}
	/// <summary>
	/// Returns the first guest card in the container, or null when no card is a guest; leaderCard
	/// below works the same way for the leader flag.
	/// </summary>
	protected Card guestCard {
		get {
			Card card = null;
			foreach (Card c in Tutorial_QuestBattle_UIRoot_Quest.instance.cardContainer.cardList) {
				if (c.unitData.IsGuest) {
					card = c;
					break;
				}
			}
			return card;
		}
	}
	protected Card leaderCard {
		get {
			Card card = null;
			foreach (Card c in Tutorial_QuestBattle_UIRoot_Quest.instance.cardContainer.cardList) {
				if (c.unitData.IsLeader) {
					card = c;
					break;
				}
			}
			return card;
		}
	}
	protected void SetTouchableAtkType(List<AtkType> types, bool touchable) {
		Debug.Log(Tutorial_QuestBattle_UIRoot_Quest.instance.cardContainer.cardList.Count);
		foreach (Card card in Tutorial_QuestBattle_UIRoot_Quest.instance.cardContainer.cardList) {
			// Four cases: saved on and touchable on enables every card; saved on and touchable off
			// disables only the listed types; saved off and touchable on enables only the listed
			// types; saved off and touchable off disables every card.
			if (_touchableCard) {
				card.touchEnabled = touchable ? true : !types.Contains(card.unitData.atkType);
			} else {
				card.touchEnabled = !touchable ? false : types.Contains(card.unitData.atkType);
			}

			if (card.textureSprite != null) {
				if (card.touchEnabled)
					card.textureSprite.renderer.material.color = Color.white;
				else
					card.textureSprite.renderer.material.color = DisabledColor;
				
			} else {
				_isDirty = true;
			}
		}
	}

	protected void OnAddedCard(Card card) {
		_isDirty = true;
	}

	private void CoLateUpdate(float delta) {
		if (!_isDirty)
			return;
		// Cleared before the loop, so any card still missing its texture sets it again and is
		// retried on the next late update.
		_isDirty = false;

		List<Card> cardList = Tutorial_QuestBattle_UIRoot_Quest.instance.cardContainer.cardList;
		foreach (Card card in cardList) {
			if (card.textureSprite != null) {
				// Compared by name, so the shader is assigned only when it differs.
				if (card.textureSprite.renderer.material.shader.name != _cardShader.name) {
					card.textureSprite.renderer.material.shader = _cardShader;
				}
	
				if (card.touchEnabled) {
					card.textureSprite.renderer.material.color = Color.white;
				} else {
					card.textureSprite.renderer.material.color = DisabledColor;
				}
			} else {
				_isDirty = true;
			}
		}
	}

	protected void DetachOnAddedCard() {
		Tutorial_QuestBattle_UIRoot_Quest.instance.cardContainer.onAddedCard = null;
	}

	void OnDisable() {
		Tutorial_QuestBattle_UIRoot_Quest.instance.cardContainer.onAddedCard = null;
	}

	protected Coroutine StartCoroutine(IEnumerator routine) {
		return controller.StartCoroutine(routine);
	}


	#endregion
}
