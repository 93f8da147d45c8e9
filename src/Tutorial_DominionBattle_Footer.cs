using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Footer of the tutorial dominion battle: the hand of cards with its start button. The twin of
/// the game's DominionBattleFooter; the tutorial drives the start button through
/// enabledStartButton.
/// </summary>
public class Tutorial_DominionBattle_Footer : MonoBehaviour
{
	[SerializeField] private UIButton _button_Start;

	[SerializeField] private UIPanel _panel_CardDrag;
	[SerializeField] private Tutorial_DominionBattle_CardListPanel _panel_CardList;
	[SerializeField] private Tutorial_DominionBattle_CardGrid _grid_Card;

	/// <summary>
	/// The start button answers taps only while enabled, and shows greyed out otherwise.
	/// </summary>
	public bool enabledStartButton
	{
		set
		{
			_button_Start.isEnabled = value;
			_button_Start.collider.enabled = value;
		}
	}

	private void Start()
	{
		enabledStartButton = false;
		transform.localPosition = new Vector3(0, -400, 0);
	}

	public Coroutine DealCards(IEnumerable<Tutorial_DominionBattle_UICard> cards)
	{
		return StartCoroutine("CoDealCards", cards);
	}

	/// <summary>
	/// Deals in ascending cardId order, one card each 0.1 s, each coming in from 1000 units to the
	/// right of the hand.
	/// </summary>
	private IEnumerator CoDealCards(IEnumerable<Tutorial_DominionBattle_UICard> cards)
	{
		cards = TDAlgorithm.MergeSort(cards, (a, b) => a.cardData.cardId - b.cardData.cardId);

		yield return 0;
		Vector3 pos = new Vector3(1000f, 0f, 0f);
		foreach (var card in cards)
		{
			card.gameObject.SetActiveRecursively(true);
			card.transform.parent = _grid_Card.transform;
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
