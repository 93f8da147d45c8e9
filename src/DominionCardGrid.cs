using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hand of cards at the foot of the dominion battle: keeps its cards (targets) in order and
/// slides each one along x to its slot, cellWidth apart; a card being dragged (autoReplaceX off)
/// is left where the finger has it. Cards keep their own y. Holds DominionBattleUICard or, in the
/// tutorial, Tutorial_DominionBattle_UICard.
/// </summary>
public class DominionCardGrid : MonoBehaviour
{
	public float cellWidth = 120f;
	public float cellHeight = 160f;

	/// <summary>
	/// Share of the way to its slot a card covers each frame.
	/// </summary>
	public float replaceRate = 0.2f;

	private List<MonoBehaviour> _targets = new List<MonoBehaviour>();

	public MonoBehaviour[] targets { get { return _targets.ToArray(); } }

	public void AddTarget(MonoBehaviour card)
	{
		if (card == null || _targets.Contains(card)) return;
		_targets.Add(card);
	}

	/// <summary>
	/// Puts the card back at the slot under it, so it goes between the cards on its left and right.
	/// </summary>
	public void InsertTarget(MonoBehaviour card)
	{
		if (card == null || _targets.Contains(card)) return;
		float x = transform.InverseTransformPoint(card.transform.position).x;
		int index = 0;
		while (index < _targets.Count && _targets[index].transform.localPosition.x < x)
		{
			index++;
		}
		_targets.Insert(index, card);
	}

	public void RemoveTarget(MonoBehaviour card)
	{
		_targets.Remove(card);
	}

	public bool ContainsTarget(MonoBehaviour card)
	{
		return _targets.Contains(card);
	}

	void Update()
	{
		for (int i = 0; i < _targets.Count; i++)
		{
			MonoBehaviour card = _targets[i];
			if (card == null || !IsAutoReplaceX(card) || card.transform.parent != transform) continue;
			Vector3 pos = card.transform.localPosition;
			pos.x += (i * cellWidth - pos.x) * replaceRate;
			card.transform.localPosition = pos;
		}
	}

	private static bool IsAutoReplaceX(MonoBehaviour card)
	{
		DominionBattleUICard gameCard = card as DominionBattleUICard;
		if (gameCard != null) return gameCard.autoReplaceX;
		Tutorial_DominionBattle_UICard tutorialCard = card as Tutorial_DominionBattle_UICard;
		if (tutorialCard != null) return tutorialCard.autoReplaceX;
		return true;
	}
}
