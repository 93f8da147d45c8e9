/*
 * Forwards a card tap on a table item to the first UICard found in its children, if there is one.
 */
using UnityEngine;

/// <summary>
/// カードが並ぶテーブルのアイテム
/// </summary>
public class S104_UITableItem : TDUITableItem
{
		private void OnTapCard()
		{
				var uiCard = gameObject.GetComponentInChildren<UICard>();
				if (uiCard != null) {
						uiCard.OnTapCard();
				}
		}
}
