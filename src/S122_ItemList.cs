/*
 * Sets up the item list scene by hiding the header and navigator, then routes the item selector's
 * return action back to the S120 menu.
 */
using UnityEngine;
using static ProtocolService.GetItemList;

public class S122_ItemList : MonoBehaviour {

    public S122_ItemSector itemSelector;

	// Event Methods

	private void OnStartScene() {
		if (TDSceneManager.instance != null) {
			TDSceneManager.instance.HideHeader();
		}
		if (NaviCharacter.main != null) {
			NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
		}

        itemSelector.onReturn = OnReturn;
	}

    private void OnReturn()
    {
        // Unhooked first, so a second OnReturn from the selector finds no handler and cannot start
        // another scene change.
        itemSelector.onReturn = null;

        TDSceneManager.instance.ChangeScene(TDSceneId.S120_Menu);
    }
}
