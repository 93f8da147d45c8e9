/*
 * Holds the bottom bar of the formation screen: its buttons, plus the card list panel, card grid
 * and drag panel, which other code reads through read-only properties. On Start the start button
 * is dimmed to half grey and its collider is turned off so it cannot be pressed, and the bar is
 * placed 400 units below its parent's origin. DealCards sorts the cards by card id and deals one
 * every 0.1 seconds into the grid, giving each card the panel and grid references it needs for
 * dragging.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DominionBattleFooter : MonoBehaviour
{
	[SerializeField] private UIButton _button_Start;
	[SerializeField] private UIButton _button_Auto;
	[SerializeField] private UIButton _button_Back;

	[SerializeField] private UIPanel _panel_CardDrag;
	[SerializeField] private DominionCardListPanel _panel_CardList;
	[SerializeField] private DominionCardGrid _grid_Card;

	public UIButton buttonStart { get { return _button_Start; } }
	public UIButton buttonAuto { get { return _button_Auto; } }
	public UIButton buttonBack { get { return _button_Back; } }

	public UIPanel panelDrag { get { return _panel_CardDrag; } }
	public DominionCardListPanel cardListPanel { get { return _panel_CardList; } }
	public DominionCardGrid cardListGrid { get { return _grid_Card; } }

	private void Start()
	{
		_button_Start.GetComponentInChildren<UISprite>().color = new Color(0.5f, 0.5f, 0.5f);
		_button_Start.collider.enabled = false;
		transform.localPosition = new Vector3(0, -400, 0);
	}

	public Coroutine DealCards(IEnumerable<DominionBattleUICard> cards)
	{
		// Started by method name, so it can also be stopped by that name; the returned Coroutine
		// lets a caller yield until the last card is dealt.
		return StartCoroutine("CoDealCards", cards);
	}

	private IEnumerator CoDealCards(IEnumerable<DominionBattleUICard> cards)
	{
		// The comparer returns a.cardId minus b.cardId, so cards are dealt in ascending card id.
		cards = TDAlgorithm.MergeSort(cards, (a, b) => a.cardData.cardId - b.cardData.cardId);

		// Waits one frame before the first card is placed.
		yield return 0;
		Vector3 pos = new Vector3(1000f, 0f, 0f);
		foreach (var card in cards)
		{
			card.gameObject.SetActiveRecursively(true);
			card.transform.parent = _grid_Card.transform;
			// Each card starts at x 1000 in grid space, well to the right, before the grid takes
			// it as a target.
			card.transform.localPosition = pos;
			card.transform.localScale = Vector3.one;
			_grid_Card.AddTarget(card);
			card.draggableListPanel = _panel_CardList;
			card.dragMovePanel = _panel_CardDrag;
			card.draggableGrid = _grid_Card;
			card.animation.Play("Anim_Dominion_Card_FormationStart");
			yield return new WaitForSeconds(0.1f);
		}
	}
}
