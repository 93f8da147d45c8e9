/*
 * Handles a tap on a scene-change button. Once the tutorial is finished, or skipped in a debug
 * build with passTutorial set, the sell, synthesis and class screens first check the player's card
 * count and show an alert instead of changing scene. Synthesis also calls CheckClassFaily, which
 * rejects a collection whose non-fairy cards number exactly 10. Any other scene id, or any tap
 * before the tutorial is finished, goes straight to ChangeScene.
 */
using UnityEngine;

public class S104_Button : MonoBehaviour
{
		[SerializeField]
		public TDSceneId			_sceneId;

		private void OnTap ()
		{
				if ((UnityEngine.Debug.isDebugBuild && TDSystemSetting.instance.passTutorial) || TDDataManager.instance.userData.tutorialStep == TDTutorialStep.Finished) {
					// More than 10 cards are required. With 10 or fewer, checkCount is false and
					// each of the three guarded scenes is refused.
					bool checkCount = TDDataManager.instance.userData.cardData.Count > 10;
					switch (_sceneId) {
					case TDSceneId.S104_Card_Sell:
						if (!checkCount) {
							TDSceneManager.instance.ShowAlertDialog (
					DialogStyle.AlertDialog,
					null,
					null,
					"沒有可販售的卡片",
					"卡片不足",
					false);
							return;
						}
						break;
					case TDSceneId.S104_Card_Synthesis:
						if (!checkCount) {
							TDSceneManager.instance.ShowAlertDialog (
				DialogStyle.AlertDialog,
							null,
							null,
							"沒有可合成的卡片",
							"卡片不足",
							false);
							return;
						} else if (!CheckClassFaily ()) {
							TDSceneManager.instance.ShowAlertDialog (
				DialogStyle.AlertDialog,
					null,
					null,
					"沒有可合成的卡片",
					"卡片不足",
					false);
							return;
						}
						break;
					case TDSceneId.S104_Card_Class:
						if (!checkCount) {
							TDSceneManager.instance.ShowAlertDialog (
				DialogStyle.AlertDialog,
					null,
					null,
					"沒有可進化的卡片",
					"卡片不足",
					false);
							return;
						}
						break;
					}
				}
				TDSceneManager.instance.ChangeScene (_sceneId, null);
		}

		/// <summary>
		/// Returns false only when the owned-card count minus the cardType 2 count is exactly 10;
		/// any other difference, larger or smaller, returns true.
		/// </summary>
		private bool CheckClassFaily() {
			bool ret = true;

			var allData  = TDDataManager.instance.userData.cardData;

			var fairyData = TDDataManager.instance.userData.cardData.FindAll (c => c.cardType == 2); //cardType 2 = フェアリー

			CommonDebug.Log (string.Format ("*=*=*=*=*=*=*=*=*= 所持カードカウント:{0} フェアリーカウント:{1}", allData.Count, fairyData.Count));

			if (allData.Count - fairyData.Count == 10) {
				CommonDebug.Log ("フェアリーカードのみなので合成不可");
				ret = false;
			}
			return ret;
		}
}
