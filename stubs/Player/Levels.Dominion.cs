// The dominion battle's (S202_DominionBattle) screen and stage as its scene data places them, for a card to be
// dragged from the hand onto the formation grid: the footer is an NGUI panel of the screen's height in front of the
// UI camera with the hand at the screen's foot, each hand card takes touches on its own box; the stage lies flat
// under its camera, which looks straight down on it (a stage unit is a pixel), the ally grid left of the centre
// and the enemy's right of it, each grid's box lying on the ground.
using UnityEngine;

public static partial class Levels
{
	static void DominionBattleStage(GameObject go, DominionBattlePlayer player)
	{
		DominionBattleStage(go, Prefab("S202_DominionBattle/UICard").GetComponent<DominionBattleUICard>(), "_commonTouch", player.uiAnchor,
			player.stageCamera, player.allyGrid, player.enemyGrid);
	}

	/// <summary>
	/// The dominion battle's stage, or the tutorial's: the hand card prefab with its touch (that field of the card),
	/// the UI's anchor, the stage camera and the two grids.
	/// </summary>
	static void DominionBattleStage(GameObject go, Component card, string touchField, GameObject uiAnchor, Camera stageCamera,
		Component allyGrid, Component enemyGrid)
	{
		// The hand's cards (of 100 by 140) answer touches on their own box, seen by the UI camera (which the card
		// gives its touch when the formation starts).
		BoxCollider box = card.GetComponent<BoxCollider>();
		box.size = new Vector3(100f, 140f, 1f);
		CommonTouch touch = Field<CommonTouch>(card, touchField);
		if (Field<Collider>(touch, "_targetCollider") != box)
		{
			Replace(touch, "_targetCollider", box);
			Replace(touch, "_viewCamera", null);
		}

		// The footer stands under the UI's anchor, an NGUI root of the screen's height in front of the UI camera. It
		// starts 400 below its place (DominionBattleFooter.Start) and its in-animation, whose curve is not here,
		// lifts it by that much: its hand stands that much higher within it, at the screen's foot.
		Transform ui = uiAnchor.transform;
		ui.localScale = Vector3.one * (2f / Screen.height);
		ui.localPosition = new Vector3(0f, 0f, 5f);
		Transform footer = go.transform.Find("_footer");
		footer.parent = ui;
		footer.localScale = Vector3.one;
		footer.localPosition = Vector3.zero;
		footer.Find("_grid_Card").localPosition = new Vector3(-240f, 400f - 250f, 0f);

		stageCamera.orthographicSize = Screen.height / 2f;
		stageCamera.transform.localPosition = new Vector3(0f, 1000f, 0f);
		stageCamera.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
		allyGrid.transform.localPosition = new Vector3(-160f, 0f, 0f);
		enemyGrid.transform.localPosition = new Vector3(160f, 0f, 0f);
		foreach (Component grid in new[] { allyGrid, enemyGrid })
		{
			grid.transform.Find("_gridCollider").localRotation = Quaternion.Euler(90f, 0f, 0f);
		}
	}
}
