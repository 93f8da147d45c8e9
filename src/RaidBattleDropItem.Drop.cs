using UnityEngine;

/// <summary>
/// ドロップアイテムの表示: the drop icons at the end of a raid battle. Each kind of reward has
/// its own slot on a row centred on the prefab's place; the icon shows the count on its label,
/// slides to its slot and fades in colour.
/// </summary>
public partial class RaidBattleDropItem
{
	/// <summary>Horizontal distance between two slots of the row.</summary>
	private const float SlotWidth = 90f;
	/// <summary>Duration of the slide and jump to the slot.</summary>
	private const float MoveDuration = 0.3f;
	/// <summary>Each later icon of the drop starts its slide this much later.</summary>
	private const float OrderDelay = 0.05f;

	/// <summary>
	/// 報酬種別 of the icon.
	/// </summary>
	[System.NonSerialized]
	public RewardType itemId;

	/// <summary>
	/// 個数ラベル
	/// </summary>
	public UILabel text;

	/// <summary>
	/// The group an item kind is shown in; it depends only on the kind.
	/// </summary>
	public string GetBelongByItemId(RewardType kind)
	{
		switch (kind)
		{
			case RewardType.VM:		return "sol";
			case RewardType.Skill:	return "skill";
			case RewardType.Orb:	return "orb";
			case RewardType.Card:	return "card";
			case RewardType.Item:	return "item";
			default:				return "other";
		}
	}

	/// <summary>
	/// Local position of a group's slot: sol, skill, orb, card, item from left to right, the
	/// middle one at the prefab's own place; other groups at the prefab's place.
	/// </summary>
	public Vector3 getPosition(string belong)
	{
		int slot;
		switch (belong)
		{
			case "sol":		slot = -2; break;
			case "skill":	slot = -1; break;
			case "orb":		slot =  0; break;
			case "card":	slot =  1; break;
			case "item":	slot =  2; break;
			default:		slot =  0; break;
		}
		return transform.localPosition + new Vector3(slot * SlotWidth, 0f, 0f);
	}

	/// <summary>
	/// Local position of an item kind's slot.
	/// </summary>
	public Vector3 GetPositionByItemId(RewardType kind)
	{
		return getPosition(GetBelongByItemId(kind));
	}

	/// <summary>
	/// Slides x to the position's x; order is the icon's place in the drop (0 starts at once).
	/// </summary>
	public void TweenPositionX(int order, Vector3 position)
	{
		var tween = global::TweenPositionX.Begin(gameObject, MoveDuration, position.x);
		tween.delay = order * OrderDelay;
	}

	/// <summary>
	/// Moves y to the position's y; order is the icon's place in the drop (0 starts at once).
	/// </summary>
	public void TweenPositionY(int order, Vector3 position)
	{
		var tween = global::TweenPositionY.Begin(gameObject, MoveDuration, position.y);
		tween.delay = order * OrderDelay;
	}

	/// <summary>
	/// Changes the icon's colour from one colour to the other over the duration.
	/// </summary>
	public void TweenColor(float duration, Color from, Color to)
	{
		var tween = UITweener.Begin<global::TweenColor>(gameObject, duration);
		tween.from = from;
		tween.to = to;
	}
}
