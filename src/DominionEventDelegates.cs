/*
 * Delegate types for callbacks that pass a formation manager or card data.
 */
using UnityEngine;

public class DominionEventDelegates {
	public delegate void FormationHandler(DominionBattleFormationManager formation);
	
	public delegate void CardDataHandler(TDCardData cardData);
}
