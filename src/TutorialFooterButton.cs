/*
 * Footer button that disables itself on tap, waits until the navigation character stops talking
 * and moving, and then changes to the configured scene unless that scene is already present.
 */
using UnityEngine;
using System.Collections;

public class TutorialFooterButton : MonoBehaviour{
	
	[SerializeField] TDSceneId _sceneId;
	public TDSceneId sceneId {
		get {
			return _sceneId;
		}
	}
	
	bool _isProcessing = false;
	
	void OnTap() {
		if (_isProcessing) {
			return;
		}
		_isProcessing = true;
		
		//タッチ後はボタンを反応させない.
		this.GetComponent<UIButton>().isEnabled = false;
		StartCoroutine(CoChangeSceneTutorial());
	}
	
	private IEnumerator CoChangeSceneTutorial() {
		// 王子の表示や移動が終わるまで待つ.
		while (NaviCharacter.main.isTalking || NaviCharacter.main.isMoving) {
			yield return 0;
		}
		if (TDSceneManager.instance.GetScene(_sceneId) == null) {
			TDSceneManager.instance.ChangeScene(_sceneId, null);
		}
		
		_isProcessing = false;
	}
}
