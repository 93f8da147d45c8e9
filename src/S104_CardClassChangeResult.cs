/*
 * Fills the class change result panel. A coroutine waits frame by frame until the application is
 * initialized, then shows the background. It finds the class change screen, shows its base card as
 * before and its resulting card as after, and refreshes the currency and card-count labels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class S104_CardClassChangeResult : MonoBehaviour {
	public S104_CardDetail beforeDetail;
	public S104_CardDetail afterDetail;
	public UILabel vmlabel;
	public UILabel cardCountlabel;

	private IEnumerator OnClassChangeFinished() {
		while (!TDApplication.isInitialized) {
			yield return 0;
		}

		TDSceneManager.instance.ShowBackground();
		S104_CardClassChange classchange = FindObjectOfType(typeof(S104_CardClassChange)) as S104_CardClassChange;

		beforeDetail.SetCardData(classchange.baseCardData);
		afterDetail.SetCardData(classchange.resultCardData);

		UpdateRightMenu();
	}

	public void UpdateRightMenu() {
		TDUserData userData = TDDataManager.instance.userData;
		
		if(userData != null) {
			cardCountlabel.text = string.Format("{0}/{1}張", userData.cardData.Count, userData.storageCnt);
			vmlabel.text = string.Format("{0}", userData.vm);
		}
	}
}
