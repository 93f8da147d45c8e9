/*
 * Shows the synthesis result. It puts the saved pre-synthesis base next to the updated card from
 * userData and shows the level-up sprite only if the level rose. It clears the synthesis slots,
 * slides the guide character up and back down, plays two voices, and finally points the arrow at
 * the back button and enables it.
 */
using UnityEngine;
using System.Collections;

public class Tutorial_CardSynthesis_Result : MonoBehaviour {


	public S104_CardDetail before;
	public S104_CardDetail after;
	public UISprite levelup;
	public int successLv;
	[SerializeField]
	private UIButton _btnBack;
	
	IEnumerator OnSynthesisFinished()
	{
		_btnBack.collider.enabled = false;

		TDSceneManager.instance.ShowBackground();
		
		Tutorial_CardSynthesis synthesis = FindObjectOfType(typeof(Tutorial_CardSynthesis)) as Tutorial_CardSynthesis;
		
		//合成後の表示処理
		before.SetCardData(synthesis.beforeBaseCard);
		// The updated card is found by the saved seqId in userData. If it is missing, the level
		// comparison below fails.
		TDCardData afterCrad = TDDataManager.instance.userData.cardData.Find( o => o.seqId == synthesis.beforeBaseCard.seqId);
		after.SetCardData(afterCrad);
		levelup.gameObject.SetActiveRecursively(synthesis.beforeBaseCard.level < afterCrad.level);

		synthesis.Release ();

		NaviCharacter naviCharacter = synthesis.naviCharacter;
		naviCharacter.characterNo = (int)TDCharacterNo.Fairy;

		// Waits two seconds, then keeps waiting until the character image has loaded before the
		// slide starts.
		yield return new WaitForSeconds (2f);
		while (naviCharacter.isLoadingImage)
		{
			yield return 0;
		}
		naviCharacter.transform.localPosition = new Vector3 (0f, -1000f, 0f);
		TweenPosition tweenPos = null;
		tweenPos = TweenPosition.Begin (naviCharacter.gameObject, 0.5f, new Vector3 (0f, 0f, 0f));
		while (tweenPos.enabled)
		{
			yield return 0;
		}

		tweenPos = TweenPosition.Begin (naviCharacter.gameObject, 0.5f, new Vector3 (0f, -320f, 0f));
		while (tweenPos.enabled)
		{
			yield return 0;
		}

		naviCharacter.PlayVoice(new int[]{10807, 10808},false);
		while (naviCharacter.isTalkingReservedVoide)
		{
			yield return 0;
		}

		TweenPosition.Begin (naviCharacter.gameObject, 0.5f, new Vector3 (0f, -1000f, 0f));
		naviCharacter.HideBalloon (true);

		NaviArrow naviArrow = synthesis.naviArrow;
		naviArrow.chaseTarget = _btnBack.transform;
		naviArrow.rotZ = 180f;
		naviArrow.ShowArrow ();
		_btnBack.collider.enabled = true;
	}
}
